/*
 * A Unity screen that lets the player pick a difficulty for an already chosen character, toggle
 * endless and fun modes, and then start a new run. ShowUI stores the character id, builds the
 * difficulty units once from the selectable CSV rows, and refreshes lock states and widgets.
 * Keyboard input steps straight between difficulties and confirms entry. Gamepad input moves a
 * focus between an enter-game row and a row of mode toggles, tracked by CurOpMode and
 * CurModeTarget, whose setters redraw the focus markers. TryEnterGame passes the chosen unit and
 * the endlessMode and funMode flags to the static CreateNewGame, which seeds the random streams,
 * builds the player and enters the map scene.
 */
using System;
using Swift;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class UISelectDifficulty : UIMain
    {
        [SerializeField] private Text DifficultyNameText;
        [SerializeField] private Text DifficultyDescText;
        [SerializeField] private RectTransform MapListTrans;
        /// <summary>
        /// Awake shows both bottom buttons, but RefreshBottomBtn later replaces them with only
        /// Return while the input mode is keyboard.
        /// </summary>
        [SerializeField] private GeneralBottomBtns GeneralBottomBtns; // 底部确认 取消
        [SerializeField] private Button EnterGameBtn;
        [SerializeField] private ImageSwitch EnterGameSwitchImg;
        [SerializeField] private Button EndlessSwitchBtn;
        [SerializeField] private ImageSwitch EndlessSwitchImg;
        [SerializeField] private Button FunSwitchBtn;
        [SerializeField] private ImageSwitch FunSwitchImg;
        [SerializeField] private Button EditFunBtn;
        [SerializeField] private GameObject EndlessSwitchObj;
        [SerializeField] private GameObject EndlessLockedObj;
        [SerializeField] private GameObject EndlessNAObj;
        [SerializeField] private GameObject SelEndlessObj;
        [SerializeField] private GameObject FunModeObj;
        [SerializeField] private GameObject FunLockedObj;
        [SerializeField] private GameObject FunHintObj;
        [SerializeField] private GameObject SelFunObj;
        [SerializeField] private GameObject SelEditFunObj;
        [SerializeField] private GameObject LBTipObj;
        [SerializeField] private GameObject RBTipObj;

        /// <summary>
        /// Set by every ShowUI call and read only when a game is created.
        /// </summary>
        private int chararcterID;
        /// <summary>
        /// Guards Init so the difficulty prefabs are instantiated on the first ShowUI only; later
        /// calls reuse them.
        /// </summary>
        private bool inited;
        /// <summary>
        /// Kept in the order of the filtered CSV rows; wrap-around navigation and curIndex depend
        /// on this order.
        /// </summary>
        private SelDifficultyUnit[] selDifficultyUnits;
        private SelDifficultyUnit curDifficultyUnit;
        /// <summary>
        /// Recomputed by the CurDifficultyUnit setter on every assignment, so it always tracks the
        /// selected unit's position in selDifficultyUnits.
        /// </summary>
        private int curIndex;
        
        /// <summary>
        /// Both flags are only flipped by SetEndlessMode and SetFunMode, so they carry over between
        /// ShowUI calls.
        /// </summary>
        private bool endlessMode;
        private bool funMode;

        /// <summary>
        /// The declaration order matters: gamepad Left and Right cast the value to int and index
        /// ModeTargets at plus or minus one, so the values 0, 1 and 2 must match the array
        /// positions.
        /// </summary>
        enum ModeTarget
        {
            Endless,
            Fun,
            EditFun,
        }
        
        /// <summary>
        /// This is the gamepad focus row: ModeSwitch is the toggle row and EnterGame is the start
        /// button below it.
        /// </summary>
        enum OpMode
        {
            ModeSwitch,EnterGame
        }
        private OpMode curOpMode = OpMode.EnterGame;
        /// <summary>
        /// Every assignment redraws the focus markers, even when the value has not changed.
        /// </summary>
        private ModeTarget CurModeTarget { get => curModeTarget;
            set { curModeTarget = value; RefreshSelObj(); }
        }

        private ModeTarget[] ModeTargets = new ModeTarget[]
        {
            ModeTarget.Endless, ModeTarget.Fun, ModeTarget.EditFun
        };

        private OpMode CurOpMode
        {
            get => curOpMode;
            set { curOpMode = value; RefreshSelObj(); }
        }

        private ModeTarget curModeTarget;
        /// <summary>
        /// Registers input handlers and the input-mode subscription once per component lifetime,
        /// not on each ShowUI.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            GeneralBottomBtns.Show(
                (BottomBtnType.Confirm, OnClickConfirm),
                (BottomBtnType.Return, OnClickClose)
            );

            // Directional input and the separate Move hotkeys both end up in the same per-mode
            // handlers below.
            AddHotkeyDirctionInput(HotkeyDefine.DirectionMove, OnDirectionMove);
            
            AddHotkeyButtonOp(HotkeyDefine.Confirm, OnClickConfirm);
            AddHotkeyButtonOp(HotkeyDefine.Escape, OnClickClose);
            AddHotkeyButtonOp(HotkeyDefine.MoveLeft, OnClickMoveLeft);
            AddHotkeyButtonOp(HotkeyDefine.MoveRight, OnClickMoveRight);
            AddHotkeyButtonOp(HotkeyDefine.MoveUp, OnClickMoveUp);
            AddHotkeyButtonOp(HotkeyDefine.MoveDown, OnClickMoveDown);
            AddHotkeyButtonOp(HotkeyDefine.GeneralLB, OnClickLB);
            AddHotkeyButtonOp(HotkeyDefine.GeneralRB, OnClickRB);

            EnterGameBtn.AddClickOp(TryEnterGame);
            EndlessSwitchBtn.AddClickOp(SetEndlessMode);
            FunSwitchBtn.AddClickOp(SetFunMode);
            EditFunBtn.AddClickOp(EditFunMode);
            
            EventHub.I.OnInputModeChangeTo += OnInputModeChangeTo;
        }

        public void ShowUI(int cid)
        {
            chararcterID = cid;
            if (!inited)
            {
                Init();
            }
            else
            {
                // Assigning the property to itself reruns its setter, which refreshes the text,
                // focus markers and endless widgets, because unlock progress may have changed
                // since the screen was last shown.
                CurDifficultyUnit = CurDifficultyUnit;
            }

            foreach (var unit in selDifficultyUnits)
            {
                // Each unit's lock state is read again from save data on every show.
                unit.SetUnlocked(GameData.GetData().IsDifficultyUnlocked(unit.DID));
            }

            FunModeObj.SetActive(GameData.GetData().IsFunModeUnlocked());
            RefreshBottomBtn();
            RefreshHotkeyTip();
            RefreshFunModeObj();
            // A gamepad focus left on a mode toggle that is no longer available is moved elsewhere
            // or dropped back to EnterGame.
            if (CurInputMode == InputMode.Gamepad && CurOpMode == OpMode.ModeSwitch)
            {
                RefreshModeTargetOnPad();
            }
        }

        private InputMode CurInputMode => CustomInputManager.Instance.CurInputMode;

        private void Init()
        {
            // Only difficulty rows whose can_select is true become units.
            var difficultys = FC.Select(CsvManager.Instance.GetCsvDifficultys(), kv => kv.Value.can_select);
            selDifficultyUnits = new SelDifficultyUnit[difficultys.Count];
            int index = 0;
            foreach (var diff in difficultys)
            {
                var csv = diff.Value;
                // Each unit is created under MapListTrans and named map_0, map_1 and so on, in
                // iteration order.
                var unit = AssetManager.LoadUIPrefabs<SelDifficultyUnit>("SelDifficultyUnit", true, MapListTrans);
                unit.name = $"map_{index}";
                unit.SetMap(csv);

                unit.Action_OnClickUnitBtn = OnClickMapUnit;
                selDifficultyUnits[index] = unit;
                index++;
            }

            // Requires at least one selectable difficulty, because indexing [0] on an empty array
            // throws.
            CurDifficultyUnit = selDifficultyUnits[0];

            inited = true;
        }

        /// <summary>
        /// The setter is the single place where the selection changes: it syncs curIndex,
        /// highlights only the chosen unit and redraws the description and mode widgets.
        /// </summary>
        private SelDifficultyUnit CurDifficultyUnit
        {
            get => curDifficultyUnit;
            set
            {
                curDifficultyUnit = value;
                curIndex = FC.IndexOf(selDifficultyUnits, curDifficultyUnit, 0);
                foreach (var unit in selDifficultyUnits)
                {
                    unit.SetSelected(unit == curDifficultyUnit);
                }

                ShowDifficultyAttribute();
            }
        }

        /// <summary>
        /// The order is text, then focus markers, then endless widgets; all three read
        /// CurDifficultyUnit, which must already be set.
        /// </summary>
        private void ShowDifficultyAttribute()
        {
            ShowCharecterTextContent();
            RefreshSelObj();
            RefreshEndlessObj();
        }

        /// <summary>
        /// A locked difficulty hides its name and shows, instead of its description, a localized
        /// prefix plus the description of the achievement referenced by unlock_by.
        /// </summary>
        private void ShowCharecterTextContent()
        {
            var c = GameData.GetData();
            bool unlocked = c.IsDifficultyUnlocked(CurDifficultyUnit.DID);
            var diff = CurDifficultyUnit.CsvDifficulty;
            if (unlocked)
            {
                DifficultyNameText.text = diff.name;
                DifficultyDescText.text = diff.desc;
            }
            else
            {
                DifficultyNameText.text = "? ? ?";
                var csvachievement = CsvManager.Instance.GetCsvAchievement(diff.unlock_by);
                string desc = csvachievement.desc;
                DifficultyDescText.text = "解锁条件提示".Localize() + desc;
            }
        }

        /// <summary>
        /// Clicking the unit that is already selected does nothing, which avoids a redundant
        /// refresh.
        /// </summary>
        private void OnClickMapUnit(SelDifficultyUnit unit)
        {
            if (unit != CurDifficultyUnit)
            {
                CurDifficultyUnit = unit;
            }
        }
        
        /// <summary>
        /// On keyboard, confirm always tries to start the game. On gamepad, it acts on whatever the
        /// focus is on: a mode toggle or the start button.
        /// </summary>
        private void OnClickConfirm()
        {
            if (CustomInputManager.Instance.CurInputMode == InputMode.Keyboard)
            {
                TryEnterGame();
                return;
            }
            switch (CurOpMode)
            {
                case OpMode.ModeSwitch:
                    switch (CurModeTarget)
                    {
                        case ModeTarget.Endless:
                            SetEndlessMode();
                            break;
                        case ModeTarget.Fun:
                            SetFunMode();
                            break;
                        case ModeTarget.EditFun:
                            EditFunMode();
                            break;
                    }
                    break;
                case OpMode.EnterGame:
                    TryEnterGame();
                    break;
            }
        }

        /// <summary>
        /// A locked difficulty only shows a tip. Otherwise this screen closes, the start screen
        /// content is hidden, and the run is created with the current toggle flags.
        /// </summary>
        private void TryEnterGame()
        {
            if (!GameData.GetData().IsDifficultyUnlocked(CurDifficultyUnit.DID))
            {
                UIExt.ShowGeneralTip(this, "难度未解锁提示".Localize());
                return;
            }

            CloseUI();
            UIManager.Instance.HideUIContent<UIStartGame>();
            CreateNewGame(chararcterID, CurDifficultyUnit.CsvDifficulty.difficulty, endlessMode, funMode, false, null);
        }

        /// <summary>
        /// Also serves daily challenges. A master SRandom, seeded from the challenge seed or
        /// unseeded, feeds every sub-stream through random.Next() in a fixed order: player SRandom,
        /// BattleSRandom, BattleDebuffSeed, and then EndlessLevelSrand only in endless mode. The
        /// same seed therefore reproduces the same streams, and reordering these calls changes
        /// every derived seed.
        /// </summary>
        public static void CreateNewGame(int chararcterID, Difficulty difficulty, bool endlessMode, bool funmode,
            bool dailyChallenge, DailyChallengeContent challengeContent)
        {
            // When dailyChallenge is true, challengeContent must be non-null, because its Seed is
            // read here.
            var random = dailyChallenge ? new SRandom(challengeContent.Seed) : new SRandom();
            Debug.Log($"start game. seed {random.Seed}");

            var c = GameData.GetData();
            var csv = CsvManager.Instance.GetCsvCharacter(chararcterID);
            var player =
                (Player) ActorFactory.I.CreateActor(csv.actorid, int.MaxValue, int.MaxValue);
            player.CharacterID = chararcterID;
            player.SRandom = new SRandom(random.Next());
            player.BattleSRandom = new SRandom(random.Next());
            player.PlayerGameData.Difficulty = difficulty;
            player.PlayerGameData.BattleDebuffSeed = random.Next();
            player.DailyChallengeContent = challengeContent;
            
            // The endless request is checked again against save data, so a set endlessMode flag
            // only takes effect when endless is unlocked for this difficulty.
            if (endlessMode && c.IsEndlessDifficultyUnlocked((int) difficulty))
            {
                player.EndlessMode = true;
                player.EndlessLevelSrand = new SRandom(random.Next());
                // Saved skill nodes for this character and difficulty pair are used only in
                // endless mode; null means there are none to restore.
                var savedNodes = c.TakeReserve(chararcterID, (int) difficulty);
                if (savedNodes != null)
                {
                    // Each saved entry is rebuilt from its ID, Seed and LevelCount and added to
                    // both AllSkillNodes and SkillNodeInventory.
                    FC.Travel(savedNodes, data =>
                    {
                        var skillNode = SkillNodeFactory.I.CreateNode(data.ID, data.Seed, data.LevelCount);
                        player.AllSkillNodes.Add(skillNode);
                        player.SkillNodeInventory.Add(skillNode);
                    });
                }
            }

            if (funmode && c.IsFunModeUnlocked())
            {
                player.FunMode = true;
                // The banned organ list is copied into a new List rather than shared with the save
                // data's collection.
                player.FunModeBannedOrgans = new List<int>(c.GetFunModeAllBannedOrgans());
            }

            if (dailyChallenge)
            {
                player.DailyChallenge = dailyChallenge;
                player.DailyChallengeContent = challengeContent;
            }
            
            // Talent, daily skill and initial node setup run only after the mode flags and the
            // challenge content are on the player. After that the map scene is entered, and the
            // create event fires before the start event.
            player.SetTalent(); // 设置一次天赋
            player.SetDailySkill(); // 设置日常技能 
            player.SetInitSkillNodes();
            RandomManager.Instance.RandomGameType(player);
            MapSceneManager.Instance.EnterMapScene((int)difficulty);
            EventHub.I.NotifyCreateNewGame(player);
            EventHub.I.NotifyStartGame(player);
        }

        /// <summary>
        /// On keyboard, only Left and Right act, by changing difficulty; Up and Down are ignored
        /// here.
        /// </summary>
        void OnDirectionMove(InputDirection dir)
        {
            if (CustomInputManager.Instance.CurInputMode == InputMode.Keyboard)
            {
                switch (dir)
                {
                    case InputDirection.Left:
                        OnClickMoveLeft();
                        break;
                    case InputDirection.Right:
                        OnClickMoveRight();
                        break;
                }
            }
            else
            {
                OnDirectionMoveInGamepad(dir);
            }
            
        }
        
        /// <summary>
        /// Keyboard steps the difficulty, while gamepad treats the same key as moving the focus
        /// inside the toggle row.
        /// </summary>
        private void OnClickMoveLeft()
        {
            if (CurInputMode == InputMode.Keyboard)
            {
                SelLeftDifficulty();
                return;
            }
            OnDirectionMoveInGamepad(InputDirection.Left);
        }

        private void OnClickMoveRight()
        {
            if (CurInputMode == InputMode.Keyboard)
            {
                SelRightDifficulty();
                return;
            }
            OnDirectionMoveInGamepad(InputDirection.Right);
        }

        /// <summary>
        /// Up and Down have no keyboard meaning; on gamepad they switch between the toggle row and
        /// the start button.
        /// </summary>
        private void OnClickMoveUp()
        {
            if (CurInputMode != InputMode.Keyboard)
            {
                OnDirectionMoveInGamepad(InputDirection.Up);
            }
        }
        
        private void OnClickMoveDown()
        {
            if (CurInputMode != InputMode.Keyboard)
            {
                OnDirectionMoveInGamepad(InputDirection.Down);
            }
        }

        /// <summary>
        /// Wraps around. With 4 units and curIndex 0, (0 + 4 - 1) % 4 = 3, the last unit; adding
        /// Length keeps the operand non-negative, because the C# % operator keeps the sign of the
        /// dividend.
        /// </summary>
        private void SelLeftDifficulty()
        {
            CurDifficultyUnit = selDifficultyUnits[(curIndex + selDifficultyUnits.Length - 1) % selDifficultyUnits.Length];
        }
        
        private void SelRightDifficulty()
        {
            // Wraps forward. With 4 units and curIndex 3, (3 + 1) % 4 = 0.
            CurDifficultyUnit = selDifficultyUnits[(curIndex + 1) % selDifficultyUnits.Length];
        }
        
        /// <summary>
        /// Ignored when the current difficulty has endless locked. The flag is shared by all
        /// difficulties, but each unit shows the endless state only if its own endless is unlocked.
        /// </summary>
        private void SetEndlessMode()
        {
            var c = GameData.GetData();
            if (!c.IsEndlessDifficultyUnlocked(CurDifficultyUnit.DID))
            {
                return;
            }

            endlessMode = !endlessMode;
            foreach (var unit in selDifficultyUnits)
            {
                unit.SetEndless(endlessMode && c.IsEndlessDifficultyUnlocked(unit.DID));
            }
            
            RefreshEndlessObj();
        }

        /// <summary>
        /// Ignored while fun mode is locked; otherwise flips the shared flag and marks every unit.
        /// </summary>
        private void SetFunMode()
        {
            if (!GameData.GetData().IsFunModeUnlocked())
            {
                return;
            }

            funMode = !funMode;
            foreach (var unit in selDifficultyUnits)
            {
                unit.SetFun(funMode);
            }
            
            RefreshFunModeObj();
        }

        /// <summary>
        /// Opens the fun-mode editor on top of this screen, only once fun mode is unlocked.
        /// </summary>
        private void EditFunMode()
        {
            if (!GameData.GetData().IsFunModeUnlocked())
            {
                return;
            }
            
            var ui = UIManager.Instance.ShowUIContent<UIFunMode>("UIFunMode", UILayerType.General);
            ui.ShowUI();
        }

        /// <summary>
        /// Returns to character selection, whose ShowUI is called after it is shown.
        /// </summary>
        private void OnClickClose()
        {
            CloseUI();
            var ui = UIManager.Instance.ShowUIContent<UISelectCharacter>("UISelectCharacter", UILayerType.General);
            ui.ShowUI();
        }

        /// <summary>
        /// Switching between keyboard and gamepad swaps the hotkey tips, the bottom buttons and the
        /// focus markers, and re-validates a gamepad toggle focus.
        /// </summary>
        void OnInputModeChangeTo(InputMode mode)
        {
            RefreshHotkeyTip();
            RefreshBottomBtn();
            RefreshSelObj();
            if (mode == InputMode.Gamepad && CurOpMode == OpMode.ModeSwitch)
            {
                RefreshModeTargetOnPad();
            }
        }
        
        void RefreshHotkeyTip()
        {
            LBTipObj.SetActive(CustomInputManager.Instance.CurInputMode == InputMode.Gamepad);
            RBTipObj.SetActive(CustomInputManager.Instance.CurInputMode == InputMode.Gamepad);
        }
        
        /// <summary>
        /// Keyboard hides every focus marker. Gamepad shows at most one toggle marker, or lights
        /// the start button when the focus is on EnterGame. Other input modes leave the markers as
        /// they are.
        /// </summary>
        void RefreshSelObj()
        {
            switch (CustomInputManager.Instance.CurInputMode)
            {
                case InputMode.Keyboard:
                    SelEndlessObj.SetActive(false);
                    SelFunObj.SetActive(false);
                    SelEditFunObj.SetActive(false);
                    EnterGameSwitchImg.SetSwitch(false);
                    break;
                case InputMode.Gamepad:
                    SelEndlessObj.SetActive(CurOpMode == OpMode.ModeSwitch && CurModeTarget == ModeTarget.Endless);
                    SelFunObj.SetActive(CurOpMode == OpMode.ModeSwitch && CurModeTarget == ModeTarget.Fun);
                    SelEditFunObj.SetActive(CurOpMode == OpMode.ModeSwitch && CurModeTarget == ModeTarget.EditFun);
                    EnterGameSwitchImg.SetSwitch(CurOpMode == OpMode.EnterGame);
                    break;
            }
        }

        /// <summary>
        /// Relies on the enum order: only difficulties above Easy support endless. That gives three
        /// exclusive states: not available, locked, or a visible switch.
        /// </summary>
        void RefreshEndlessObj()
        {
            bool allowEndless = CurDifficultyUnit.CsvDifficulty.difficulty > Difficulty.Easy;
            bool unlockEndless = GameData.GetData().IsEndlessDifficultyUnlocked(CurDifficultyUnit.DID);
            EndlessLockedObj.SetActive(allowEndless && !unlockEndless);
            EndlessSwitchObj.SetActive(allowEndless && unlockEndless);
            EndlessNAObj.SetActive(!allowEndless);
            if (allowEndless && unlockEndless)
            {
                // The switch image is updated only while it is visible, so it shows the shared
                // flag again when it reappears.
                EndlessSwitchImg.SetSwitch(endlessMode);
            }
        }

        void RefreshFunModeObj()
        {
            bool unlocked = GameData.GetData().IsFunModeUnlocked();
            FunModeObj.SetActive(unlocked);
            FunHintObj.SetActive(unlocked);
            FunLockedObj.SetActive(!unlocked);
            if (unlocked)
            {
                FunSwitchImg.SetSwitch(funMode);
            }
        }

        /// <summary>
        /// The keyboard has its own confirm path, so it shows only Return; gamepad shows both
        /// buttons.
        /// </summary>
        void RefreshBottomBtn()
        {
            if (CustomInputManager.Instance.CurInputMode == InputMode.Keyboard)
            {
                GeneralBottomBtns.Show((BottomBtnType.Return, OnClickClose));
            }
            else
            {
                GeneralBottomBtns.Show((BottomBtnType.Confirm, OnClickConfirm), (BottomBtnType.Return, OnClickClose));
            }
        }

        /// <summary>
        /// Up enters the toggle row and re-validates the target, and Down returns to the start
        /// button. Left and Right step one toggle without wrapping, stopping at Endless and
        /// EditFun.
        /// </summary>
        void OnDirectionMoveInGamepad(InputDirection dir)
        {
            switch (dir)
            {
                case InputDirection.Up:
                    if (CurOpMode == OpMode.EnterGame)
                    {
                        CurOpMode = OpMode.ModeSwitch;
                        RefreshModeTargetOnPad();
                    }
                    break;
                case InputDirection.Down:
                    if (CurOpMode == OpMode.ModeSwitch)
                    {
                        CurOpMode = OpMode.EnterGame;
                    }
                    break;
                case InputDirection.Left:
                    if (CurOpMode == OpMode.ModeSwitch && CurModeTarget != ModeTarget.Endless)
                    {
                        // For example, from Fun (1) Left tries ModeTargets[0], which is Endless.
                        // If Endless is locked, TrySetModeTarget leaves the focus on Fun instead
                        // of skipping past it.
                        var target = ModeTargets[(int)CurModeTarget - 1];
                        TrySetModeTarget(target);
                    }
                    break;
                case InputDirection.Right:
                    if (CurOpMode == OpMode.ModeSwitch && CurModeTarget != ModeTarget.EditFun)
                    {
                        var target = ModeTargets[(int)CurModeTarget + 1];
                        TrySetModeTarget(target);
                    }
                    break;
            }
        }

        /// <summary>
        /// Moves the focus only when the target is available; otherwise the current target stays,
        /// so a locked toggle acts as a wall.
        /// </summary>
        void TrySetModeTarget(ModeTarget t)
        {
            switch (t)
            {
                case ModeTarget.Endless:
                    if (GameData.GetData().IsEndlessDifficultyUnlocked(CurDifficultyUnit.DID))
                    {
                        CurModeTarget = t;
                    }
                    break;
                case ModeTarget.Fun:
                case ModeTarget.EditFun:
                    if (GameData.GetData().IsFunModeUnlocked())
                    {
                        CurModeTarget = t;
                    }
                    break;
            }
        }
        
        /// <summary>
        /// LB and RB change difficulty in every input mode. Endless availability depends on the
        /// difficulty, so a gamepad toggle focus is re-checked afterward.
        /// </summary>
        void OnClickLB()
        {
            SelLeftDifficulty();
            if (CurOpMode == OpMode.ModeSwitch)
            {
                RefreshModeTargetOnPad();
            }
        }

        void OnClickRB()
        {
            SelRightDifficulty();
            if (CurOpMode == OpMode.ModeSwitch)
            {
                RefreshModeTargetOnPad();
            }
        }

        /// <summary>
        /// Keeps the gamepad focus on an available toggle.
        /// </summary>
        void RefreshModeTargetOnPad()
        {
            bool endlessAllow = GameData.GetData().IsEndlessDifficultyUnlocked(CurDifficultyUnit.DID);
            bool funAllow = GameData.GetData().IsFunModeUnlocked();
            // With Endless focused but locked, the focus moves to Fun if fun is unlocked. If
            // neither is available, the focus drops to EnterGame and CurModeTarget keeps its
            // value.
            if (CurModeTarget == ModeTarget.Endless)
            {
                if (!endlessAllow)
                {
                    if (funAllow)
                    {
                        CurModeTarget = ModeTarget.Fun;
                    }
                    else
                    {
                        CurOpMode = OpMode.EnterGame;
                    }
                }
                else
                {
                    return;
                }
            }
            // This also runs right after the switch from Endless to Fun above, and returns at once
            // because funAllow is true. A Fun or EditFun focus with fun locked falls back to
            // Endless, or to EnterGame.
            if (CurModeTarget == ModeTarget.Fun || CurModeTarget == ModeTarget.EditFun)
            {
                if (funAllow)
                {
                    return;
                }
                if (endlessAllow)
                {
                    CurModeTarget = ModeTarget.Endless;
                }
                else
                {
                    CurOpMode = OpMode.EnterGame;
                }
            }
        }
    }
}
