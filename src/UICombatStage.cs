/*
 * Drives the in-battle HUD. It mirrors player values onto text fields and plays overlay effects
 * when EventHub reports damage, boss formations, freezes and enemy freezes. It also maps hotkeys
 * and bottom buttons to pause, training and skill workshop screens. Awake subscribes to the events
 * and OnDestroy removes the same set. ShowUI resets the HUD and caches the training flag before
 * laying out the bottom buttons. OnUpdate counts the level timer down every frame unless the HUD
 * is inactive or training is on, and training also hides most counters.
 */
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class UICombatStage : UIMain, IUpdate
    {
        [SerializeField] private PlayerExpDisplay PlayerExpBar;
        [SerializeField] private PlayerHPDisplay PlayerHPDisplay;
        [SerializeField] private PlayerBuffsDisplay PlayerBuffsDisplay;
        [SerializeField] private Text TimeText;
        [SerializeField] private Animator BossWarningAni;
        [SerializeField] private Animator HurtAni;
        [SerializeField] private Text LevelCountText;
        [SerializeField] private Text CellNumText;
        [SerializeField] private Text StoredCellNumText;
        [SerializeField] private Text LootedNodeCountText;
        [SerializeField] private GameObject LevelObj;
        [SerializeField] private GameObject CellObj;
        [SerializeField] private GameObject StoredCellObj;
        [SerializeField] private GameObject ExpObj;
        [SerializeField] private GameObject TimeObj;
        [SerializeField] private GeneralBottomBtns GeneralBottomBtns;
        [SerializeField] private FPSMonitor FPSMonitor;
        [SerializeField] private BladderCounterGroup BladderCounterGroup;

        /// <summary>
        /// Effect object for the enemy-freeze event. ShowUI hides it, OnFreezeAllEnemy shows or
        /// replays it, and OnGameFreeze pauses and resumes it together with the two animators.
        /// </summary>
        [SerializeField] private ParticleSystem ParticleSystem;

        private LevelManager LM;
        /// <summary>
        /// Set only in ShowUI and read by ShowBottomBtnByInputMode. OnUpdate and the input handlers
        /// query LevelManager.I.OnTrainMode directly instead.
        /// </summary>
        private bool OnTrainMode;

        protected override void Awake()
        {
            base.Awake();
            // Each subscription here has a matching removal in OnDestroy. A new event needs both
            // lines, or EventHub keeps calling a handler on a destroyed HUD.
            SingletonObj<EventHub>.I.OnClearBattleEffect += OnClearBattleEffect;
            SingletonObj<EventHub>.I.OnBossFormation += OnBossFormation;
            SingletonObj<EventHub>.I.OnActorLoseHP += OnActorLoseHP;
            SingletonObj<EventHub>.I.OnPlayerLoseShell += OnPlayerLoseShell;
            SingletonObj<EventHub>.I.OnGameFreeze += OnGameFreeze;
            SingletonObj<EventHub>.I.OnPlayerCellNumUpdated += OnPlayerCellNumUpdated;
            SingletonObj<EventHub>.I.OnLootNewSkillNode += OnLootNewSkillNode;
            SingletonObj<EventHub>.I.OnPlayerStoredCellNumUpdated += OnPlayerStoredCellNumUpdated;
            SingletonObj<EventHub>.I.OnFreezeAllEnemy += OnFreezeAllEnemy;
            SingletonObj<EventHub>.I.OnInputModeChangeTo += ShowBottomBtnByInputMode;
            AddHotkeyButtonOp(HotkeyDefine.Escape, OnInputEscape);
            AddHotkeyButtonOp(HotkeyDefine.Inventory, OnInputTab);
            AddHotkeyButtonOp(HotkeyDefine.TrainOpenSetting, OnInputTrainSetting);
            UIExt.RegUpdate(this);

            // These exit callbacks hide each animator's object when its clip state ends. The next
            // hurt or boss event then goes through the activation path again.
            AnimatorStateBehaviour.Regist(HurtAni, AnimatorStateBehaviour.StateType.OnStateExit, OnHurtAniExit);
            AnimatorStateBehaviour.Regist(BossWarningAni, AnimatorStateBehaviour.StateType.OnStateExit,
                OnBossWarningAniExit);
            LM = GameCore.I.Get<LevelManager>();

            // The FPS counter is visible only when the client's command-line arguments contain
            // -fps.
            FPSMonitor.gameObject.SetActive(ClientCfg.CommandLineArgs.Contains("-fps"));
        }

        public void OnUpdate(float deltaTime)
        {
            // While hidden or in training the timer text is left as it was, and ShowUI hides it
            // during training anyway.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            if (LevelManager.I.OnTrainMode)
            {
                return;
            }

            var elapsed = LevelManager.I.Elapsed;
            CsvLevel curCsvLevel = Player.GetPlayer().CurCsvLevel;
            // Level duration is in milliseconds but elapsed is in seconds. For example, duration
            // 300000 with elapsed 75.5 gives 03:44. The "mm\:ss" format drops hours and shows no
            // sign, so an elapsed time past the duration does not show as a negative number.
            TimeText.text = (TimeSpan.FromMilliseconds(curCsvLevel.duration)- TimeSpan.FromSeconds(elapsed) ).ToString(@"mm\:ss");
        }

        /// <summary>
        /// Call this while the HUD is active in the hierarchy. Otherwise the
        /// ShowBottomBtnByInputMode call at the end returns early and leaves the bottom buttons
        /// unset.
        /// </summary>
        public void ShowUI()
        {
            PlayerExpBar.ShowData();
            PlayerHPDisplay.ShowData();
            PlayerBuffsDisplay.ShowData();
            // Hurt, boss warning and freeze effects from an earlier battle are switched off, so
            // the first event of this battle starts them by activation.
            BossWarningAni.gameObject.SetActive(false);
            HurtAni.gameObject.SetActive(false);

            ParticleSystem.gameObject.SetActive(false);

            CellNumText.text = Player.GetPlayer().Cell.ToString();
            StoredCellNumText.text = Player.GetPlayer().StoredCell.ToString();
            LevelCountText.text = Player.GetPlayer().CurLevelCount.ToString();
            LootedNodeCountText.text = Player.GetPlayer().LevelLooted.Count.ToString();
            SoundManager.Instance.PlayBattleBgm();
            // Restores the background music level that OnInputEscape lowers when it opens the
            // pause screen.
            SoundManager.Instance.SetBgmVolumeRecover();
            UITutorial.AutoShowUI(UITutorial.ShowTime.BattleStart);

            // This must run before ShowBottomBtnByInputMode below, which picks its button set from
            // this cached flag.
            OnTrainMode = GameCore.I.Get<LevelManager>().OnTrainMode;
            LevelObj.SetActive(!OnTrainMode);
            CellObj.SetActive(!OnTrainMode);
            StoredCellObj.SetActive(!OnTrainMode);
            ExpObj.SetActive(!OnTrainMode);
            TimeObj.SetActive(!OnTrainMode);
            LevelCountText.gameObject.SetActive(!OnTrainMode);
            TimeText.gameObject.SetActive(!OnTrainMode);
            ShowBottomBtnByInputMode(CustomInputManager.Instance.CurInputMode);
            BladderCounterGroup.Show();
        }

        /// <summary>
        /// Runs from ShowUI and whenever the input mode changes. With the HUD inactive it does
        /// nothing, so ShowUI repeats the call later with the current mode.
        /// </summary>
        private void ShowBottomBtnByInputMode(InputMode input)
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            
            if (OnTrainMode){
                // In training a keyboard gets skill node and training setting buttons, and a
                // gamepad also gets Return mapped to the escape handler.
                switch (input)
                {
                    case InputMode.Keyboard:
                        GeneralBottomBtns.Show((BottomBtnType.SkillNode, OnInputTab),(BottomBtnType.TrainSetting, OnInputTrainSetting));
                        break;
                    case InputMode.Gamepad:
                        GeneralBottomBtns.Show((BottomBtnType.Return, OnInputEscape),(BottomBtnType.SkillNode, OnInputTab),(BottomBtnType.TrainSetting, OnInputTrainSetting));
                        break;
                }
                return;
            }
            
            // Outside training a keyboard gets Show with no entries and a gamepad gets a single
            // Pause button. Input modes not listed leave the buttons as they were.
            switch (input)
            {
                case InputMode.Keyboard:
                    GeneralBottomBtns.Show();
                    break;
                case InputMode.Gamepad:
                    GeneralBottomBtns.Show((BottomBtnType.Pause, OnInputEscape));
                    break;
            }
        }

        private void OnPlayerCellNumUpdated()
        {
            CellNumText.text = Player.GetPlayer().Cell.ToString();
        }
        
        private void OnPlayerStoredCellNumUpdated()
        {
            StoredCellNumText.text = Player.GetPlayer().StoredCell.ToString();
        }
        /// <summary>
        /// The count is read back from the player's LevelLooted collection, and the node argument
        /// is not used.
        /// </summary>
        private void OnLootNewSkillNode(SkillNode obj)
        {
            LootedNodeCountText.text = Player.GetPlayer().LevelLooted.Count.ToString();
        }

        /// <summary>
        /// The HUD closes on this event only while it is active in the hierarchy.
        /// </summary>
        private void OnClearBattleEffect()
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            CloseUI();
        }
        /// <summary>
        /// On a Train map, escape ends the battle through EventHub with no level result. Otherwise
        /// it opens the pause screen and lowers the music until ShowUI restores it.
        /// </summary>
        private void OnInputEscape()
        {
            MapScene mapScene = MapSceneManager.CurMapScene;
            if (mapScene != null && mapScene.MapRoomData.MapMode  == MapMode.Train)
            {

                SingletonObj<EventHub>.I.NotifyBattleEndWithOutLevel();
                return;
            }
            UIManager.Instance.ShowUIContent<UIPause>("UIPause", UILayerType.General).ShowUI();
            SoundManager.Instance.SetBgmVolumeLow();
        }
        
        /// <summary>
        /// Bound to the Inventory hotkey, but it does nothing outside training.
        /// </summary>
        private void OnInputTab()
        {
            if (LevelManager.I.OnTrainMode)
            {
                UIManager.Instance.ShowUIContent<UISkillWorkshop>("UISkillWorkshop", UILayerType.General).ShowUI();
                return;
            }
        }
        private void OnInputTrainSetting()
        {
            if (LevelManager.I.OnTrainMode)
            {
                UIManager.Instance.ShowUIContent<UITrainingSetting>("UITrainingSetting", UILayerType.General).ShowUI();
                return;
            }
        }

        public override void CloseUI()
        {
            base.CloseUI();
        }

        /// <summary>
        /// On the first formation, activating the object starts the warning clip. If the object is
        /// still active from an earlier warning, the "show" trigger replays it instead.
        /// </summary>
        private void OnBossFormation()
        {
            if (!BossWarningAni.gameObject.activeSelf)
            {
                BossWarningAni.gameObject.SetActive(true);
                return;
            }

            BossWarningAni.SetTrigger("show");
        }

        /// <summary>
        /// Only the player's own HP loss plays the hurt effect, and the amount in dhp is ignored.
        /// </summary>
        private void OnActorLoseHP(Actor actor, int dhp)
        {
            if (actor != Player.GetPlayer())
            {
                return;
            }

            ShowHurtAni();
        }

        /// <summary>
        /// Any shell loss plays the hurt effect, whatever dshell is.
        /// </summary>
        private void OnPlayerLoseShell(int dshell)
        {
            ShowHurtAni();
        }

        /// <summary>
        /// Same activate-or-trigger pattern as the boss warning. Rapid hits while the clip runs set
        /// the "show" trigger again instead of reactivating the object.
        /// </summary>
        private void ShowHurtAni()
        {
            if (!HurtAni.gameObject.activeSelf)
            {
                HurtAni.gameObject.SetActive(true);
                return;
            }

            HurtAni.SetTrigger("show");
        }

        /// <summary>
        /// Hides the hurt overlay once its HurtHint state exits. Exits of other states are ignored.
        /// </summary>
        private void OnHurtAniExit(AnimatorStateInfo state, int layer)
        {
            if (state.IsName("HurtHint"))
            {
                HurtAni.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The warning object is hidden when its idle state exits.
        /// </summary>
        private void OnBossWarningAniExit(AnimatorStateInfo state, int layer)
        {
            if (state.IsName("idle"))
            {
                BossWarningAni.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Freezing sets both animators' speed to 0 and pauses the particles, and unfreezing sets
        /// the speed back to 1.
        /// </summary>
        private void OnGameFreeze(bool freeze)
        {
            BossWarningAni.speed = freeze ? 0 : 1;
            HurtAni.speed = freeze ? 0 : 1;

            if (freeze)
            {
                ParticleSystem.Pause();
                return;
            }
            else
            {
                // A paused system does not count as stopped, so an effect paused mid-play resumes
                // here. One that had already stopped stays stopped.
                if (!ParticleSystem.isStopped)
                {
                    ParticleSystem.Play();
                }
                
            }
            
        }

        /// <summary>
        /// The first enemy freeze after ShowUI only activates the effect object. Later ones call
        /// Play on the object that is already active.
        /// </summary>
        private void OnFreezeAllEnemy(Actor sender, SkillNode node)
        {
            if (ParticleSystem.gameObject.activeSelf)
            {
                ParticleSystem.Play();
                return;
            }
            ParticleSystem.gameObject.SetActive(true);
        }

        protected override void OnDestroy()
        {
            // Base OnDestroy removes the language handler, and the lines below remove every
            // subscription added in Awake.
            base.OnDestroy();
            SingletonObj<EventHub>.I.OnClearBattleEffect -= OnClearBattleEffect;
            SingletonObj<EventHub>.I.OnBossFormation -= OnBossFormation;
            SingletonObj<EventHub>.I.OnActorLoseHP -= OnActorLoseHP;
            SingletonObj<EventHub>.I.OnPlayerLoseShell -= OnPlayerLoseShell;
            SingletonObj<EventHub>.I.OnGameFreeze -= OnGameFreeze;
            SingletonObj<EventHub>.I.OnPlayerCellNumUpdated -= OnPlayerCellNumUpdated;
            SingletonObj<EventHub>.I.OnLootNewSkillNode -= OnLootNewSkillNode;
            SingletonObj<EventHub>.I.OnPlayerStoredCellNumUpdated -= OnPlayerStoredCellNumUpdated;
            SingletonObj<EventHub>.I.OnFreezeAllEnemy -= OnFreezeAllEnemy;
            SingletonObj<EventHub>.I.OnInputModeChangeTo -= ShowBottomBtnByInputMode;
        }
    }
}
