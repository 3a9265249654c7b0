using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    /// <summary>
    /// Tutorial pages, one per moment of the game that has a guide. The title opens them all (left/right
    /// to page); AutoShowUI opens one moment's page the first time that moment comes in a session.
    /// </summary>
    public class UITutorial : UIMain
    {
        public enum ShowTime
        {
            BattleStart = 0,
            OpenWorkshop = 4,       // the workshop opened
            NodeAttenuation = 7,    // a connected node weakens its parent
        }

        [SerializeField] private Text PageText;
        [SerializeField] private Button LeftBtn;
        [SerializeField] private Button RightBtn;
        [SerializeField] private Button CloseBtn;

        /// <summary>
        /// Moments already shown, for the life of the current UIManager (one game session).
        /// </summary>
        private static readonly HashSet<ShowTime> autoShown = new HashSet<ShowTime>();
        private static UIManager shownIn;
        private static readonly ShowTime[] Pages = (ShowTime[])Enum.GetValues(typeof(ShowTime));
        private int page;
        private bool single;

        public static void AutoShowUI(ShowTime t)
        {
            if (shownIn != UIManager.Instance)
            {
                shownIn = UIManager.Instance;
                autoShown.Clear();
            }
            if (autoShown.Add(t))
            {
                UIManager.Instance.ShowUIContent<UITutorial>(nameof(UITutorial), UILayerType.General).ShowPage(t);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            LeftBtn.AddClickOp(() => Step(-1));
            RightBtn.AddClickOp(() => Step(1));
            CloseBtn.AddClickOp(CloseUI);
            AddHotkeyButtonOp(HotkeyDefine.MoveLeft, () => Step(-1));
            AddHotkeyButtonOp(HotkeyDefine.MoveRight, () => Step(1));
            AddHotkeyButtonOp(HotkeyDefine.Confirm, CloseUI);
            AddHotkeyButtonOp(HotkeyDefine.Escape, CloseUI);
        }

        public void ShowUI()
        {
            single = false;
            page = 0;
            Refresh();
        }

        private void ShowPage(ShowTime t)
        {
            single = true;
            page = Math.Max(0, Array.IndexOf(Pages, t));
            Refresh();
        }

        private void Step(int d)
        {
            if (!single)
            {
                page = (page + d + Pages.Length) % Pages.Length;
                Refresh();
            }
        }

        /// <summary>
        /// The page text follows the language.
        /// </summary>
        protected override void TranslatableTextContentDisplay()
        {
            base.TranslatableTextContentDisplay();
            Refresh();
        }

        private void Refresh()
        {
            // each page has a title and a line in the table: 教程<ShowTime>, 教程<ShowTime>说明
            PageText.text = $"{"教程".Localize()} {page + 1}/{Pages.Length}: {("教程" + Pages[page]).Localize()}\n{("教程" + Pages[page] + "说明").Localize()}";
            LeftBtn.gameObject.SetActive(!single);
            RightBtn.gameObject.SetActive(!single);
        }
    }
}
