/*
 * Shows or hides child tips by WorkshopOpTip.OpDefine bit flags, and starts or clears the fill
 * animation on tips that have one. The children are collected on first use, inactive ones
 * included, and then cached. Tips added after that first use are never seen.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    /// <summary>
    /// Shows the WorkshopOpTip children whose OpDefine bit is in the current set.
    /// </summary>
    public class WorkshopOpTipPanel : MonoBehaviour
    {
        /// <summary>
        /// Number texts on the recycle tips (cells gained).
        /// </summary>
        [SerializeField] private Text[] RecycleNumTexts;

        private WorkshopOpTip[] tips;

        /// <summary>
        /// The true argument includes inactive children; without it, tips hidden by an earlier Show
        /// would never be found again.
        /// </summary>
        private WorkshopOpTip[] Tips => tips ??= GetComponentsInChildren<WorkshopOpTip>(true);

        public WorkshopOpTip.OpDefine CurOps { get; private set; }

        public void Show(WorkshopOpTip.OpDefine ops)
        {
            CurOps = ops;
            foreach (var tip in Tips)
            {
                // A tip shows when any of its bits is in ops; ops of zero hides every tip.
                tip.gameObject.SetActive((ops & tip.GetOp) != 0);
            }
        }

        public void SetRecycleNum(int num)
        {
            foreach (var t in RecycleNumTexts)
            {
                // Every recycle tip shows the same number.
                t.text = num.ToString();
            }
        }

        public void StartFillAni(WorkshopOpTip.OpDefine op, float duration)
        {
            foreach (var tip in Tips)
            {
                // Only tips with a fill animation and at least one bit shared with op are
                // affected; the rest are skipped.
                if (tip is WorkshopOpTipWithFillAni f && (tip.GetOp & op) != 0)
                    f.StartFillAni(duration);
            }
        }

        public void ClearFillAni(WorkshopOpTip.OpDefine op)
        {
            foreach (var tip in Tips)
            {
                if (tip is WorkshopOpTipWithFillAni f && (tip.GetOp & op) != 0)
                    f.ClearFillAni();
            }
        }
    }
}
