/*
 * Plays the opening logo animation; when the animator leaves the StartLogo state, this panel
 * closes itself and opens the loading screen.
 */
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// 公司Logo动画面板
    /// </summary>
    public class UIStartAni : UIMain
    {
        [SerializeField]
        private Animator Ani;

        protected override void Awake()
        {
            base.Awake();

            // The exit callback is registered in Awake, so it is in place before the animator can
            // leave its first state.
            AnimatorStateBehaviour.Regist(Ani, AnimatorStateBehaviour.StateType.OnStateExit, OnStateExit);
        }

        /// <summary>
        /// Intentionally empty: the panel's progress is driven entirely by the animator's
        /// state-exit callback.
        /// </summary>
        public void ShowUI()
        {
        }

        private void OnStateExit(AnimatorStateInfo stateInfo, int layer)
        {
            if (stateInfo.IsName("StartLogo"))
            {
                CloseUI();
                UIManager.Instance.ShowUIContent<UILoading>(nameof(UILoading), UILayerType.General).ShowUI();
            }
        }
    }
}
