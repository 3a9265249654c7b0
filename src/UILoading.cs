using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    /// <summary>
    /// Shown after the logo; the tables and the save are loaded at start, so it only waits a moment
    /// before the title menu comes up.
    /// </summary>
    public class UILoading : UIMain
    {
        [SerializeField] private Text LoadingText;
        [SerializeField] private float Duration = 0.5f;

        public void ShowUI()
        {
            LoadingText.text = "加载中".Localize();
            StartCoroutine(Load());
        }

        /// <summary>
        /// Re-reads the loading text in the current language.
        /// </summary>
        protected override void TranslatableTextContentDisplay()
        {
            base.TranslatableTextContentDisplay();
            LoadingText.text = "加载中".Localize();
        }

        private IEnumerator Load()
        {
            yield return null;
            yield return new WaitForSeconds(Duration);
            UIManager.Instance.ShowUIContent<UIStartGame>(nameof(UIStartGame), UILayerType.General).ShowUI();
            CloseUI();
        }
    }
}
