using System;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    /// <summary>
    /// A 0..Total bar of the settings panel. The arrows report to the panel with the bar's own row; a
    /// click on step i sets i + 1 and reports it. SetValue only redraws.
    /// </summary>
    public class VolumeBar : MonoBehaviour
    {
        [SerializeField] private UISetting.SelState State;
        [SerializeField] private Button LeftBtn;
        [SerializeField] private Button RightBtn;
        [SerializeField] private Button[] StepBtns;
        [SerializeField] private Image FillImg;
        [SerializeField] private Text ValueText;
        [SerializeField] private GameObject HighlightObj;
        [SerializeField] private int total = 10;

        public Action<int> Action_OnSetValue;
        public Action<UISetting.SelState> Action_OnClickLeftBtn;
        public Action<UISetting.SelState> Action_OnClickRightBtn;

        public int Value { get; private set; }
        public int Total => total;

        private void Awake()
        {
            LeftBtn.AddClickOp(() => Action_OnClickLeftBtn?.Invoke(State));
            RightBtn.AddClickOp(() => Action_OnClickRightBtn?.Invoke(State));
            for (int i = 0; i < StepBtns.Length; i++)
            {
                int v = i + 1;
                StepBtns[i].AddClickOp(() =>
                {
                    SetValue(v);
                    Action_OnSetValue?.Invoke(Value);
                });
            }
        }

        public void SetHighlight(bool b)
        {
            HighlightObj.SetActive(b);
        }

        public void SetValue(int v)
        {
            Value = Mathf.Clamp(v, 0, Total);
            FillImg.fillAmount = Total == 0 ? 0 : (float)Value / Total;
            ValueText.text = Value.ToString();
        }
    }
}
