/*
 * A hint with a fill image that rises linearly to full over a given time, for long-press style
 * prompts; ClearFillAni stops it and empties the image.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class WorkshopOpTipWithFillAni : WorkshopOpTip
    {
        [SerializeField]
        private Image FillImg;

        private Tweener Tweener = null;

        public void StartFillAni(float duration)
        {
            // An earlier fill still running is stopped, so its completion cannot drop this one.
            Tweener?.Kill(false);
            // The fill starts partly filled: with a duration of 1, it starts at 0.5 / 1.5 ≈ 0.33;
            // with a duration of 0, it starts full.
            FillImg.fillAmount = 0.5f / (0.5f + duration);
            Tweener = FillImg.DOFillAmount(1, duration).SetEase(Ease.Linear);
            // Dropping the reference on completion lets ClearFillAni know there is nothing left to
            // kill.
            Tweener.onComplete = () => Tweener = null;
        }

        public void ClearFillAni()
        {
            if (Tweener != null)
            {
                Tweener.Kill(false);
                Tweener = null;
            }
            FillImg.fillAmount = 0;
        }
    }
}
