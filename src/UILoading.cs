using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    // Shown after the logo; the tables and the save are loaded at start, so it only waits a moment
    // before the title menu comes up.
    public class UILoading : UIMain
    {
        [SerializeField] private Text LoadingText;
        [SerializeField] private float Duration = 0.5f;

        public void ShowUI()
        {
            LoadingText.text = "Loading...";
            StartCoroutine(Load());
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
