/*
 * Holds the contact screen with a join button and a list of support link buttons that open a
 * configured URL. The support list is shown only for German. The screen can be driven by mouse or
 * by up, down and confirm hotkeys. A single Btns array orders the join button first and the
 * support links after it. The CurBtn property keeps highlights, click callbacks and the navigation
 * index in step.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class SupportLinkBtn : UIContent
    {
        [SerializeField] private Button Btn;
        [SerializeField] private string Link;
        [SerializeField] private GameObject SelObj;
        public Button GetBtn => Btn;

        private Highlightable Highlightable;
        /// <summary>
        /// Inactive children are collected by UIContactUs and may get UpdateHighlight before their
        /// own Awake runs. MakeSureHighlight therefore creates the highlight lazily from both
        /// places.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            Btn.AddClickOp(OnClickBtn);
            MakeSureHighlight();
        }

        public Action<SupportLinkBtn> Action_OnClick;
        public void OnClickBtn()
        {
            Application.OpenURL(Link);
            // After opening the link it tells the owning screen, which moves the selection to this
            // button.
            Action_OnClick?.Invoke(this);
        }

        void MakeSureHighlight()
        {
            if (Highlightable == null)
            {
                Highlightable = this.SetHighlightSignObj( SelObj);
            }
        }
        public void UpdateHighlight(bool v)
        {
            MakeSureHighlight();
            Highlightable.UpdateHighlight( v);
        }
    }
    public class UIContactUs : UIMain
    {
        [SerializeField] private Button JoinBtn;
        [SerializeField] private GameObject JoinBtnSelObj;
        [SerializeField] private GeneralBottomBtns GeneralBottomBtns;
        [SerializeField] private GameObject GratitudeObj;

        private SupportLinkBtn[] SupportLinkBtns;
        private Highlightable JoinBtnHighlightable;
        private Button[] Btns;

        protected override void Awake()
        {
            base.Awake();
            GeneralBottomBtns.Show((BottomBtnType.Confirm, OnClickJoinBtn),
                (BottomBtnType.Return, OnClickCloseBtn));
            JoinBtn.AddClickOp(OnClickJoinBtn);
            JoinBtnHighlightable = JoinBtn.SetHighlightSignObj(JoinBtnSelObj);
            AddHotkeyButtonOp(HotkeyDefine.Confirm,OnClickConfirm);
            AddHotkeyButtonOp(HotkeyDefine.Escape, OnClickCloseBtn);
            AddHotkeyButtonOp(HotkeyDefine.MoveUp, OnClickMoveUp);
            AddHotkeyButtonOp(HotkeyDefine.MoveDown, OnClickMoveDown);
            SupportLinkBtns = GratitudeObj.GetComponentsInChildren<SupportLinkBtn>(true);
            // Index 0 is JoinBtn and the support links follow in hierarchy order. For example,
            // three links give four entries, indices 0 to 3.
            Btns= new  Button[1 + SupportLinkBtns.Length];
            Btns[0] = JoinBtn;
            
            int c = SupportLinkBtns.Length;
            for (int i = 0; i < c; i++)
            {
                Btns[i+1] = SupportLinkBtns[i].GetBtn;
            }
        }
        private Button curBtn;

        Button CurBtn
        {
            get => curBtn;
            // Every assignment refreshes all highlights and reattaches the click callback.
            // btnIndex becomes the value's position in Btns, or -1 if the button is not in it.
            set
            {
                curBtn = value;
                JoinBtnHighlightable.UpdateHighlight(curBtn == JoinBtn);
                foreach ( SupportLinkBtn s in SupportLinkBtns)
                {
                    s.UpdateHighlight(s.GetBtn == curBtn);
                    s.Action_OnClick = OnClickSupportLinkBtn;
                }
                btnIndex = Array.IndexOf(Btns, curBtn);
            }
        }
    
        public void ShowUI()
        {
            CurBtn = JoinBtn;
            GratitudeObj.SetActive(GameData.GetData().GameLanguage == GameLanguage.Germany);
        }

        private int btnIndex;
        private void OnClickMoveUp()
        {
            // Navigation is locked to the join button when the support list is hidden, which is
            // every language but German. It also stops at the top.
            if (!GratitudeObj.activeInHierarchy || btnIndex == 0)
            {
                return;
            }

            CurBtn = Btns[btnIndex - 1];
        }

        private void OnClickMoveDown()
        {
            // Stops at the last support link, so for four entries index 3 ignores move down.
            if (!GratitudeObj.activeInHierarchy || btnIndex == Btns.Length - 1)
            {
                return;
            }
            
            CurBtn = Btns[btnIndex + 1];
        }

        private void OnClickConfirm()
        {
            // After opening the join link, JoinBtn is assigned again so the highlights are applied
            // afresh.
            if (CurBtn == JoinBtn)
            {
                OnClickJoinBtn();
                CurBtn = JoinBtn;
                return;
            }
            // Any other current button comes from SupportLinkBtns, so its SupportLinkBtn component
            // is taken from the same GameObject.
            CurBtn.GetComponent<SupportLinkBtn>().OnClickBtn();
        }
        private void OnClickJoinBtn()
        {
            // Simplified Chinese gets its own link. Every other language, including the listed
            // ones, falls through to the shared invite link.
            switch (GameData.GetData().GameLanguage)
            {
                case GameLanguage.Chinese_Simplified:
                    Application.OpenURL("https://qq-group.example/join");
                    break;
                case GameLanguage.English:
                case GameLanguage.Germany:
                case GameLanguage.Japanese:
                default:
                    Application.OpenURL("https://discord-invite.example/join");
                    break;
            }
        }
        private void OnClickSupportLinkBtn(SupportLinkBtn btn)
        {
            CurBtn= btn.GetBtn;
        }
        private void OnClickCloseBtn()
        {
            CloseUI();
        }
    }
}
