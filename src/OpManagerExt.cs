using System;
using UnityEngine.UI;

namespace Dradavio
{
    public static class OpManagerExt
    {
        /// <summary>
        /// Runs op on every click of the button. flag: kept for the callers' signature.
        /// </summary>
        public static void AddClickOp(this Button btn, Action op, bool flag = false)
        {
            btn.onClick.AddListener(() => op?.Invoke());
        }
    }
}
