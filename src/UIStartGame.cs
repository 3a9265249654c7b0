/*
 * Title screen. It wires the menu buttons, lights the selected button through its animator, and
 * moves the selection with keyboard, gamepad and pointer. Six top buttons form a left/right ring,
 * StartNew sits below them, and DailyChallenge sits above Tutorial and Collection. Every selection
 * change goes through the CurSelBtn setter, which keeps selIndex, lastBtn and all highlight flags
 * consistent; TopBtns must be built in Awake before ShowUI sets the selection. The start music
 * begins in ShowUI and stops in CloseUI.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Dradavio.DailyChallengeManager;

namespace Dradavio
{
    public class UIStartGame : UIMain, IPointerDownHandler
    {
        [SerializeField]
        private DradavioButton StartOrContinueBtn;
        [SerializeField]
        private DradavioButton MenuBtn;
        [SerializeField]
        private DradavioButton ExitBtn;
        [SerializeField]
        private DradavioButton CollectionBtn;
        [SerializeField]
        private DradavioButton StartNewBtn;
        [SerializeField]
        private DradavioButton TutorialBtn;
        [SerializeField]
        private DradavioButton ContactUsBtn;
        [SerializeField]
        private DradavioButton DailyChallengeBtn;

        [SerializeField]
        private Animator StartOrContinueAni;
        [SerializeField]
        private Animator MenuAni;
        [SerializeField]
        private Animator ExitAni;
        [SerializeField]
        private Animator CollectionAni;
        [SerializeField]
        private Animator StartNewAni;
        [SerializeField]
        private Animator TutorialAni;
        [SerializeField]
        private Animator ContactUsAni;
        [SerializeField]
        private Animator DailyChallengeAni;

        [SerializeField]
        private Text VersionText;

        [SerializeField]
        private GameObject StartObj;
        [SerializeField]
        private GameObject ContinueObj;
        [SerializeField]
        private GameObject StartNewObj;
        [SerializeField]
        private GameObject DailyChallengeObj;

        /// <summary>
        /// Daily challenge manager, fetched once in Awake and used to load challenge data on
        /// demand.
        /// </summary>
        DailyChallengeManager DM;

        /// <summary>
        /// Order defines the left/right ring. StartNewBtn and DailyChallengeBtn are outside it,
        /// which is why the move handlers treat them separately.
        /// </summary>
        private DradavioButton[] TopBtns;
        /// <summary>
        /// Cached in ShowUI from the save data; it gates both showing the daily challenge button
        /// and moving up to it.
        /// </summary>
        private bool DailyChallengeEnable;
        private int selIndex;
        /// <summary>
        /// The selection before the current one, used to return from StartNew or DailyChallenge to
        /// the top button the player came from.
        /// </summary>
        private DradavioButton lastBtn;

        protected override void Awake()
        {
            base.Awake();

            DM = GameCore.I.Get<DailyChallengeManager>();

            StartOrContinueBtn.AddClickOp(OnClickStartOrContinueBtn);
            MenuBtn.AddClickOp(OnClickMenuBtn);
            ExitBtn.AddClickOp(OnClickExitBtn);
            CollectionBtn.AddClickOp(OnClickCollectionBtn);
            StartNewBtn.AddClickOp(OnClickStartNewBtn);
            ContactUsBtn.AddClickOp(OnClickContactUsBtn);
            TutorialBtn.AddClickOp(OnClickTutorialBtn);
            DailyChallengeBtn.AddClickOp(ShowDailyChallenge);

            // Collection follows Tutorial so that wrapping left from StartOrContinue lands on
            // Collection.
            TopBtns = new DradavioButton[]
            {
                StartOrContinueBtn,
                MenuBtn,
                ExitBtn,
                ContactUsBtn,
                TutorialBtn,
                CollectionBtn,
            };

            UIUtils.SetButtonLinearNavigation(Navigation.Mode.Automatic, true, TopBtns);

            // Hovering moves the selection, so the mouse and the keys share one highlight.
            StartOrContinueBtn.Action_OnPointerEnter = OnPointerEnterBtn;
            MenuBtn.Action_OnPointerEnter = OnPointerEnterBtn;
            ExitBtn.Action_OnPointerEnter = OnPointerEnterBtn;
            CollectionBtn.Action_OnPointerEnter = OnPointerEnterBtn;
            StartNewBtn.Action_OnPointerEnter = OnPointerEnterBtn;
            ContactUsBtn.Action_OnPointerEnter = OnPointerEnterBtn;
            TutorialBtn.Action_OnPointerEnter = OnPointerEnterBtn;
            DailyChallengeBtn.Action_OnPointerEnter = OnPointerEnterBtn;

            // Analog direction input and the discrete move buttons both route to the same four
            // handlers.
            AddHotkeyDirctionInput(HotkeyDefine.DirectionMove, OnDirectionMove);
            AddHotkeyButtonOp(HotkeyDefine.MoveLeft, OnMoveLeftOp);
            AddHotkeyButtonOp(HotkeyDefine.MoveRight, OnMoveRightOp);
            AddHotkeyButtonOp(HotkeyDefine.MoveUp, OnMoveUpOp);
            AddHotkeyButtonOp(HotkeyDefine.MoveDown, OnMoveDownOp);
            AddHotkeyButtonOp(HotkeyDefine.Confirm, ExcuteCurSelBtn);

            VersionText.text = "Version " + GameVersion.BuildVer;
        }

        public void ShowUI()
        {
            AssetManager.UnloadManually();

            // Selection is reset on each show; on the first show, lastBtn becomes null because
            // nothing was selected before.
            CurSelBtn = StartOrContinueBtn;
            CurSelBtn.Select();

            // A continuable save shows the Continue label and the StartNew button; without one,
            // only the Start label appears.
            var continueValid = GameSaveData.ContinueValid();

            StartObj.SetActive(!continueValid);
            ContinueObj.SetActive(continueValid);
            StartNewObj.SetActive(continueValid);

            DailyChallengeEnable = GameData.GetData().IsDailyChallengeUnlocked();
            DailyChallengeObj.SetActive(DailyChallengeEnable);

            SoundManager.Instance.PlayStartBgm();
            SoundManager.Instance.SetBgmVolumeRecover();
        }

        private void OnPointerEnterBtn(DradavioButton btn, PointerEventData pointerEventData)
        {
            // The guard keeps lastBtn from being overwritten with the current button when the
            // pointer re-enters it, which would break the return paths of Up and Down.
            if (btn != CurSelBtn)
            {
                CurSelBtn = btn;
            }
        }

        private DradavioButton curSelBtn;
        private DradavioButton CurSelBtn
        {
            get => curSelBtn;
            set
            {
                // lastBtn must take the old value before the field changes.
                lastBtn = CurSelBtn;
                curSelBtn = value;
                // When the selected button is not in TopBtns, selIndex gets whatever IndexOf
                // returns for a missing item; the Left and Right handlers never use it in that
                // case.
                selIndex = Swift.FC.IndexOf(TopBtns, curSelBtn);
                StartOrContinueAni.SetBool("highlight", curSelBtn == StartOrContinueBtn);
                MenuAni.SetBool("highlight", curSelBtn == MenuBtn);
                ExitAni.SetBool("highlight", curSelBtn == ExitBtn);
                CollectionAni.SetBool("highlight", curSelBtn == CollectionBtn);
                StartNewAni.SetBool("highlight", curSelBtn == StartNewBtn);
                TutorialAni.SetBool("highlight", curSelBtn == TutorialBtn);
                ContactUsAni.SetBool("highlight", curSelBtn == ContactUsBtn);
                DailyChallengeAni.SetBool("highlight", curSelBtn == DailyChallengeBtn);
            }
        }

        private void OnDirectionMove(InputDirection dir)
        {
            switch (dir)
            {
                case InputDirection.Up:
                    OnMoveUpOp();
                    break;
                case InputDirection.Right:
                    OnMoveRightOp();
                    break;
                case InputDirection.Down:
                    OnMoveDownOp();
                    break;
                case InputDirection.Left:
                    OnMoveLeftOp();
                    break;
            }
        }

        void OnMoveLeftOp()
        {
            if (CurSelBtn == StartNewBtn)
            {
                CurSelBtn = CollectionBtn;
            }
            else if (CurSelBtn == DailyChallengeBtn)
            {
                CurSelBtn = ContactUsBtn;
            }
            else
            {
                // Wraps around the ring: with selIndex 0, (0 - 1 + 6) % 6 = 5 selects Collection.
                // From StartNew, Left goes to Collection and Right to Menu; from DailyChallenge,
                // Left goes to ContactUs and Right to StartOrContinue.
                CurSelBtn = TopBtns[(selIndex - 1 + TopBtns.Length) % TopBtns.Length];
            }
        }

        void OnMoveRightOp()
        {
            if (CurSelBtn == StartNewBtn)
            {
                CurSelBtn = MenuBtn;
            }
            else if (CurSelBtn == DailyChallengeBtn)
            {
                CurSelBtn = StartOrContinueBtn;
            }
            else
            {
                // With selIndex 5, (5 + 1) % 6 = 0 wraps back to StartOrContinue.
                CurSelBtn = TopBtns[(selIndex + 1) % TopBtns.Length];
            }
        }

        void OnMoveDownOp()
        {
            // Down from any top button goes to StartNew, but only while it is shown. Down from
            // DailyChallenge returns to the previous selection.
            if (Swift.FC.IndexOf(TopBtns, CurSelBtn) != -1 && StartNewObj.activeSelf)
            {
                CurSelBtn = StartNewBtn;
            }
            else if (CurSelBtn == DailyChallengeBtn && DailyChallengeObj.activeSelf)
            {
                CurSelBtn = lastBtn;
            }
        }

        void OnMoveUpOp()
        {
            // Up from StartNew returns to the previous selection. Up reaches DailyChallenge only
            // from Tutorial or Collection, and only when it is unlocked.
            if (CurSelBtn == StartNewBtn && StartNewObj.activeSelf)
            {
                CurSelBtn = lastBtn;
            }
            else
            {
                if (DailyChallengeEnable)
                {
                    if (CurSelBtn == TutorialBtn || CurSelBtn == CollectionBtn)
                    {
                        CurSelBtn = DailyChallengeBtn;
                    }
                }
            }
        }

        /// <summary>
        /// Confirm reuses the button's own click handler, so keyboard and pointer clicks behave the
        /// same.
        /// </summary>
        void ExcuteCurSelBtn()
        {
            CurSelBtn.onClick.Invoke();
        }

        #region OnClick
        /// <summary>
        /// Without a save, this opens character selection and returns early without closing the
        /// title screen. Otherwise the player is restored and the route depends on their state: the
        /// summary screen; straight back into battle for an unfinished first level; pending
        /// skill-node rewards; or the lobby. Game-start is announced only outside the summary
        /// phase.
        /// </summary>
        private void OnClickStartOrContinueBtn()
        {
            var gameSaveData = GameSaveData.GetData();
            if (gameSaveData == null)
            {
                UIManager.Instance.ShowUIContent<UISelectCharacter>(nameof(UISelectCharacter), UILayerType.General).ShowUI();
                return;
            }

            var player = GameSaveManager.Instance.RecoverPlayer();

            if (player.SummaryPhase)
            {
                UIManager.Instance.ShowUIContent<UISummary>(nameof(UISummary), UILayerType.General).ShowUI();
            }
            else
            {
                Difficulty diff = player.PlayerGameData.Difficulty;
                var curLevelCount = player.CurLevelCount;

                if (!player.CurLevelFinished && curLevelCount == 1)
                {
                    MapSceneManager.Instance.EnterMapSceneAndContinueBattle((int)diff);
                }
                else
                {
                    if (player.PassLevelSkillNodeSelectChance > 0 || player.LevelUpSkillNodeSelectChance > 0)
                    {
                        PlayerManager.I.ProvideSkillNodeRewardRemainds();
                    }
                    else
                    {
                        UIManager.Instance.ShowUIContent<UILobby>(nameof(UILobby), UILayerType.General).ShowUI();
                    }
                }
                EventHub.I.NotifyStartGame(player);
            }

            CloseUI();
        }

        private void OnClickMenuBtn()
        {
            UIManager.Instance.ShowUIContent<UISetting>(nameof(UISetting), UILayerType.General).ShowUI();
        }

        private void OnClickExitBtn()
        {
            Application.Quit();
        }

        private void OnClickCollectionBtn()
        {
            UIManager.Instance.ShowUIContent<UIGallery>(nameof(UIGallery), UILayerType.General).ShowUI();
        }

        private void OnClickStartNewBtn()
        {
            // Starting anew asks for confirmation first when a continuable save exists; otherwise
            // it goes straight to character selection.
            if (GameSaveData.ContinueValid())
            {
                this.ShowGeneralConfirmReturn("覆盖存档提示".Localize(), () => TryStartNew());
            }
            else
            {
                TryStartNew();
            }
        }

        void TryStartNew()
        {
            UIManager.Instance.ShowUIContent<UISelectCharacter>(nameof(UISelectCharacter), UILayerType.General).ShowUI();
        }

        private void OnClickContactUsBtn()
        {
            UIManager.Instance.ShowUIContent<UIContactUs>(nameof(UIContactUs), UILayerType.General).ShowUI();
        }
        #endregion

        /// <summary>
        /// A press on anything that is not a button puts the UI selection back on the highlighted
        /// button, so key and gamepad focus is not lost.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            if (UIExt.GetCurrentPointerObj().GetComponentInParent<DradavioButton>() == null)
            {
                EventSystem.current.SetSelectedGameObject(CurSelBtn.gameObject);
            }
        }

        void OnClickTutorialBtn()
        {
            UIManager.Instance.ShowUIContent<UITutorial>(nameof(UITutorial), UILayerType.General).ShowUI();
        }

        /// <summary>
        /// The stopped flag is shared by the waiting window's return action and both load
        /// callbacks. If the player backs out, a late success or failure is ignored, and it is
        /// checked again after the coroutine's wait.
        /// </summary>
        public void ShowDailyChallenge()
        {
            if (!DailyChallengeEnable)
            {
                return;
            }

            bool stopped = false;

            this.ShowGeneralReturn("获取每日挑战数据提示".Localize(), () => stopped = true);

            DM.LoadData(
                content =>
            {
                if (stopped)
                {
                    return;
                }
                this.StartCoroutine(WaitThenShowDailyChallenge(content, () => stopped)); //为了显示获取数据提示

            }, () =>
            {
                if (stopped)
                {
                    return;
                }
                this.ShowGeneralConfirm("连接失败提示".Localize());
            }
            );
        }

        /// <summary>
        /// After two seconds, the window is hidden and the challenge screen opens with the loaded
        /// content, unless the player has backed out by then.
        /// </summary>
        System.Collections.IEnumerator WaitThenShowDailyChallenge(DailyChallengeContent content, Func<bool> checkStop)
        {
            yield return new WaitForSeconds(2);
            if (!checkStop())
            {
                UIManager.Instance.HideUIContent<UIGeneralConfirmWindow>();
                UIManager.Instance.ShowUIContent<UIDailyChallenge>(nameof(UIDailyChallenge), UILayerType.General).ShowUI(content);
            }
        }

        /// <summary>
        /// Also stops the start music that ShowUI began.
        /// </summary>
        public override void CloseUI()
        {
            base.CloseUI();
            SoundManager.Instance.StopStartBgm();
        }
    }
}
