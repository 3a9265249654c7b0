/*
 * Runs a settings panel where one row is selected at a time, by keyboard or gamepad navigation or
 * by clicking its widgets. Each change is written through GameDataManager and then read back from
 * GameData to refresh the widgets. Awake wires the volume bars, switches, page buttons and hotkeys
 * once, and ShowUI must run afterwards to load stored values and reset the selection to the music
 * row. Every change of selection goes through the CurState setter, which repaints all row
 * highlights at once. Up and down walk the row list for the current input mode with wraparound,
 * while left, right and confirm act on the selected row.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using EnumExt;

namespace Dradavio
{
    public class UISetting : UIMain
    {
        /// <summary>
        /// Identifies the selectable rows. The values 0 to 9 follow the row order in KeyBoardSels,
        /// and None is in neither navigation list.
        /// </summary>
        public enum SelState
        {
            None = -1,
            Music = 0,
            SoundEffect = 1,
            EffectAlpha = 2,
            AutoEffectAlpha = 3,
            Language = 4,
            Resolution = 5,
            Fps = 6,
            MouseMove = 7,
            ShowDamage = 8,
            LabelFirst = 9,
        }

        /// <summary>
        /// Graphics recolored when the music row is selected. Each *Sels array belongs to the row
        /// of the same name and is painted by the CurState setter.
        /// </summary>
        [SerializeField]
        private Graphic[] MusicSels;

        [SerializeField]
        private Graphic[] SoundEffectSels;

        [SerializeField]
        private Graphic[] EffectAlphaSels;

        [SerializeField]
        private Graphic[] AutoAlphaSels;

        [SerializeField]
        private Graphic[] LanguageSels;

        [SerializeField]
        private Graphic[] ResolutionSels;

        [SerializeField]
        private Graphic[] FpsSels;

        [SerializeField]
        private Graphic[] MouseMoveSels;

        [SerializeField]
        private Graphic[] ShowDamageSels;

        [SerializeField]
        private Graphic[] LabelFirstSels;

        /// <summary>
        /// Music volume bar whose value runs from 0 to its Total. Its left and right buttons pass a
        /// SelState back to OnMoveLeftInBar and OnMoveRightInBar.
        /// </summary>
        [SerializeField]
        private VolumeBar MusicBar;

        [SerializeField]
        private VolumeBar SoundEffectBar;

        [SerializeField]
        private VolumeBar EffectAlphaBar;

        [SerializeField]
        private Text LanguageText;

        [SerializeField]
        private Button LangPageUpBtn;

        [SerializeField]
        private Button LangPageDownBtn;

        [SerializeField]
        private Text ResolutionText;

        [SerializeField]
        private Button ResPageUpBtn;

        [SerializeField]
        private Button ResPageDownBtn;

        [SerializeField]
        private Text FpsText;

        [SerializeField]
        private Button FpsPageUpBtn;

        [SerializeField]
        private Button FpsPageDownBtn;

        /// <summary>
        /// Parent object of the mouse-move row, active only while the input mode is Keyboard (see
        /// RefreshByInputMode).
        /// </summary>
        [SerializeField]
        private GameObject MouseMoveObj;

        [SerializeField]
        private SettingSwitch AutoAlphaSwitch;

        [SerializeField]
        private SettingSwitch MouseMoveSwitch;

        [SerializeField]
        private SettingSwitch ShowDamageSwitch;

        [SerializeField]
        private SettingSwitch LabelFirstSwitch;

        [SerializeField]
        private GeneralBottomBtns GeneralBottomBtns;

        /// <summary>
        /// Active while automatic effect alpha is on, with EnableEffectAlphaObj as its opposite.
        /// RefreshByAutoAlpha keeps exactly one of the two active.
        /// </summary>
        [SerializeField]
        private GameObject DisableEffectAlphaObj;

        [SerializeField]
        private GameObject EnableEffectAlphaObj;

        /// <summary>
        /// Only normalColor and highlightedColor are read from this block, to paint the row
        /// graphics.
        /// </summary>
        [SerializeField]
        private ColorBlock ColorBlock;

        /// <summary>
        /// Cycles through the GameLanguage values and hands each chosen value to OnSetLanguageBtn.
        /// It is built in Awake, starting from the stored language.
        /// </summary>
        private PageUpDown<GameLanguage> Language;

        private PageUpDown<GameResolution> Resolution;

        private PageUpDown<GameFps> Fps;

        /// <summary>
        /// Backing field for CurState. Write through the property so that the highlights stay in
        /// step.
        /// </summary>
        private SelState curState;

        /// <summary>
        /// Display strings for the fixed-size resolutions. FullScreen has no entry and is handled
        /// in ResolutionTextDisplay. Any other value absent here would make the indexer throw
        /// KeyNotFoundException.
        /// </summary>
        private static Dictionary<GameResolution, string> resolutionDisplay = new Dictionary<GameResolution, string>
        {
            {
                GameResolution.W960_H540,
                "960*540"
            },
            {
                GameResolution.W1280_H720,
                "1280*720"
            },
            {
                GameResolution.W1600_H900,
                "1600*900"
            },
            {
                GameResolution.W1920_H1080,
                "1920*1080"
            }
        };

        /// <summary>
        /// Display strings for the fixed frame rates. VSyncON has no entry and is handled in
        /// FpsTextDisplay.
        /// </summary>
        private static Dictionary<GameFps, string> fpsDisplay = new Dictionary<GameFps, string>
        {
            {
                GameFps.FPS30,
                "30"
            },
            {
                GameFps.FPS60,
                "60"
            },
            {
                GameFps.FPS100,
                "100"
            }
        };

        /// <summary>
        /// Row order used by up/down navigation. It is chosen afresh on every read from the current
        /// input mode, so switching devices changes the list without any reset.
        /// </summary>
        private SelState[] CurSels
        {
            get
            {
                if (CustomInputManager.Instance.CurInputMode == InputMode.Keyboard)
                {
                    return KeyBoardSels;
                }
                return PadSels;
            }
        }

        /// <summary>
        /// Runs once: binds the bar, switch and page-button callbacks, builds the three PageUpDown
        /// cyclers from the stored settings, registers hotkeys and subscribes to input-mode
        /// changes. The long-press registrations repeat the direction and left/right handlers at a
        /// 0.1 interval while held, so holding a direction keeps moving the selection or a bar.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            MusicBar.Action_OnSetValue = OnSetMusicValue;
            MusicBar.Action_OnClickLeftBtn = OnMoveLeftInBar;
            MusicBar.Action_OnClickRightBtn = OnMoveRightInBar;
            SoundEffectBar.Action_OnSetValue = OnSetSoundEffectValue;
            SoundEffectBar.Action_OnClickLeftBtn = OnMoveLeftInBar;
            SoundEffectBar.Action_OnClickRightBtn = OnMoveRightInBar;
            EffectAlphaBar.Action_OnSetValue = OnSetEffectAlphaValue;
            EffectAlphaBar.Action_OnClickLeftBtn = OnMoveLeftInBar;
            EffectAlphaBar.Action_OnClickRightBtn = OnMoveRightInBar;
            // Each cycler starts at the value stored in GameData at the time Awake runs. The
            // method passed as the second argument is the handler that applies a newly chosen
            // value.
            Language = new PageUpDown<GameLanguage>(Utils.EnumArray<GameLanguage>(), OnSetLanguageBtn, true, GameData.GetData().GameLanguage);
            Resolution = new PageUpDown<GameResolution>(Utils.EnumArray<GameResolution>(), OnSetResolutionBtn, true, GameData.GetData().Resolution);
            Fps = new PageUpDown<GameFps>(Utils.EnumArray<GameFps>(), OnSelFpsBtn, true, GameData.GetData().GameFps);
            LangPageUpBtn.AddClickOp(ClickLangPageUpBtn, true);
            LangPageDownBtn.AddClickOp(ClickLangPageDownBtn, true);
            ResPageUpBtn.AddClickOp(ClickResPageUpBtn, true);
            ResPageDownBtn.AddClickOp(ClickResPageDownBtn, true);
            FpsPageUpBtn.AddClickOp(ClickFPSPageUpBtn, true);
            FpsPageDownBtn.AddClickOp(ClickFPSPageDownBtn, true);
            AutoAlphaSwitch.Action_OnClickBtn = OnClickAutoAlphaSwitch;
            MouseMoveSwitch.Action_OnClickBtn = OnClickMouseMoveSwitch;
            ShowDamageSwitch.Action_OnClickBtn = OnClickShowDamageSwitch;
            LabelFirstSwitch.Action_OnClickBtn = OnClickLabelFirstSwitch;
            // Direction input arrives both as a discrete InputDirection here and as a Vector2 in
            // the long-press registration below. Both overloads funnel into the same four move
            // handlers.
            AddHotkeyDirctionInput(HotkeyDefine.DirectionMove, OnDirectionMove);
            AddHotkeyButtonOp(HotkeyDefine.MoveDown, OnMoveDown, true);
            AddHotkeyButtonOp(HotkeyDefine.MoveUp, OnMoveUp, true);
            AddHotkeyButtonOp(HotkeyDefine.MoveLeft, OnMoveLeft, true);
            AddHotkeyButtonOp(HotkeyDefine.MoveRight, OnMoveRight, true);
            AddHotkeyButtonOp(HotkeyDefine.Confirm, OnConfirm, true);
            AddHotkeyButtonOp(HotkeyDefine.Escape, OnClickCloseBtn, true);
            AddLongPressV2InputRepeatOp(HotkeyDefine.DirectionMove, 0.1f, OnDirectionMove);
            AddLongPressButtonRepeatOp(HotkeyDefine.MoveLeft, 0.1f, OnMoveLeft);
            AddLongPressButtonRepeatOp(HotkeyDefine.MoveRight, 0.1f, OnMoveRight);
            GeneralBottomBtns.Show((BottomBtnType.Return, OnClickCloseBtn));
            SingletonObj<EventHub>.I.OnInputModeChangeTo += OnInputModeChangeTo;
        }

        /// <summary>
        /// Setting this repaints every row: bars get SetHighlight, row graphics get the highlighted
        /// or normal color, and switches get SetSel, with true only for the new row. Assigning the
        /// current value again still repaints everything.
        /// </summary>
        private SelState CurState
        {
            get
            {
                return curState;
            }
            set
            {
                curState = value;
                MusicBar.SetHighlight(curState == SelState.Music);
                SoundEffectBar.SetHighlight(curState == SelState.SoundEffect);
                EffectAlphaBar.SetHighlight(curState == SelState.EffectAlpha);

                // Local helper that reads the curState field assigned just above, so it must run
                // after that assignment.
                void setHighlight(IEnumerable<Graphic> gs, SelState sel)
                {
                    foreach (Graphic b in gs)
                    {
                        b.color = curState == sel ? ColorBlock.highlightedColor : ColorBlock.normalColor;
                    }
                }
                setHighlight(MusicSels, SelState.Music);
                setHighlight(SoundEffectSels, SelState.SoundEffect);
                setHighlight(EffectAlphaSels, SelState.EffectAlpha);
                setHighlight(AutoAlphaSels, SelState.AutoEffectAlpha);
                setHighlight(LanguageSels, SelState.Language);
                setHighlight(ResolutionSels, SelState.Resolution);
                setHighlight(FpsSels, SelState.Fps);
                setHighlight(MouseMoveSels, SelState.MouseMove);
                setHighlight(ShowDamageSels, SelState.ShowDamage);
                setHighlight(LabelFirstSels, SelState.LabelFirst);
                AutoAlphaSwitch.SetSel(curState == SelState.AutoEffectAlpha);
                MouseMoveSwitch.SetSel(curState == SelState.MouseMove);
                ShowDamageSwitch.SetSel(curState == SelState.ShowDamage);
                LabelFirstSwitch.SetSel(curState == SelState.LabelFirst);
            }
        }

        /// <summary>
        /// Rewrites the resolution and fps labels whenever translatable text is redrawn, because
        /// FullScreen and VSyncON show localized text rather than fixed numbers.
        /// </summary>
        protected override void TranslatableTextContentDisplay()
        {
            base.TranslatableTextContentDisplay();
            ResolutionText.text = ResolutionTextDisplay(GameData.GetData().Resolution);
            FpsText.text = FpsTextDisplay(GameData.GetData().GameFps);
        }

        /// <summary>
        /// Resets the selection to the music row and reloads every widget from GameData. The
        /// refresh calls come last so that the mouse-move row visibility, the switch states and the
        /// effect-alpha objects match the stored data.
        /// </summary>
        public void ShowUI()
        {
            CurState = SelState.Music;
            MusicBar.SetValue(GameData.GetData().MusicVolume10);
            SoundEffectBar.SetValue(GameData.GetData().SEVolume10);
            EffectAlphaBar.SetValue(GameData.GetData().EAVolume10);
            LanguageText.text = "语言名".Localize();
            ResolutionText.text = ResolutionTextDisplay(GameData.GetData().Resolution);
            FpsText.text = FpsTextDisplay(GameData.GetData().GameFps);
            RefreshByInputMode();
            RefreshByGameData();
            RefreshByAutoAlpha();
        }

        /// <summary>
        /// With automatic effect alpha on, the disabled look is shown. OnMoveLeft and OnMoveRight
        /// also lock the bar itself on the same flag.
        /// </summary>
        private void RefreshByAutoAlpha()
        {
            DisableEffectAlphaObj.SetActive(GameData.GetData().AutoEffectAlpha);
            EnableEffectAlphaObj.SetActive(!GameData.GetData().AutoEffectAlpha);
        }

        /// <summary>
        /// Sets the switch visuals only and does not write to GameData.
        /// </summary>
        private void RefreshByGameData()
        {
            AutoAlphaSwitch.SetSwitch(GameData.GetData().AutoEffectAlpha);
            MouseMoveSwitch.SetSwitch(GameData.GetData().MouseMove);
            ShowDamageSwitch.SetSwitch(GameData.GetData().ShowDamage);
            LabelFirstSwitch.SetSwitch(GameData.GetData().LabelFirst);
        }

        private void RefreshByInputMode()
        {
            MouseMoveObj.SetActive(CustomInputManager.Instance.CurInputMode == InputMode.Keyboard);
        }

        /// <summary>
        /// Bar callback that selects the music row if needed and then stores the value. The check
        /// avoids repainting all highlights when the row is already selected.
        /// </summary>
        private void OnSetMusicValue(int value)
        {
            if (CurState != SelState.Music)
            {
                CurState = SelState.Music;
            }
            GameDataManager.Instance.SetMusicVolume(value);
        }

        private void OnSetSoundEffectValue(int value)
        {
            if (CurState != SelState.SoundEffect)
            {
                CurState = SelState.SoundEffect;
            }
            GameDataManager.Instance.SetSEVolume(value);
        }

        private void OnSetEffectAlphaValue(int value)
        {
            if (CurState != SelState.EffectAlpha)
            {
                CurState = SelState.EffectAlpha;
            }
            GameDataManager.Instance.SetEffectAlpha(value);
        }

        /// <summary>
        /// Shared by the left buttons of all three bars. The bar reports which row it belongs to,
        /// and that row is selected first because OnMoveLeft acts on CurState.
        /// </summary>
        private void OnMoveLeftInBar(SelState state)
        {
            if (CurState != state)
            {
                CurState = state;
            }
            OnMoveLeft();
        }

        private void OnMoveRightInBar(SelState state)
        {
            if (CurState != state)
            {
                CurState = state;
            }
            OnMoveRight();
        }

        /// <summary>
        /// Re-localizes the label key after the language is stored, so the label is produced in the
        /// newly chosen language.
        /// </summary>
        private void OnSetLanguageBtn(GameLanguage language)
        {
            GameDataManager.Instance.SetLanguage(language);
            LanguageText.text = "语言名".Localize();
        }

        /// <summary>
        /// Selects the language row before paging so that the highlight follows the pointer.
        /// </summary>
        private void ClickLangPageUpBtn()
        {
            CurState = SelState.Language;
            Language.PageUp();
        }

        private void ClickLangPageDownBtn()
        {
            CurState = SelState.Language;
            Language.PageDown();
        }

        /// <summary>
        /// Maps a resolution to its label. FullScreen gives localized text, and the others go
        /// through resolutionDisplay; for example, W1280_H720 gives "1280*720".
        /// </summary>
        private string ResolutionTextDisplay(GameResolution resolution)
        {
            if (resolution == GameResolution.FullScreen)
            {
                return "全屏提示".Localize();
            }
            return resolutionDisplay[resolution];
        }

        /// <summary>
        /// Updates the label and then stores the setting, both from the value passed in by the
        /// cycler.
        /// </summary>
        private void OnSetResolutionBtn(GameResolution resolution)
        {
            ResolutionText.text = ResolutionTextDisplay(resolution);
            GameDataManager.Instance.SetResolution(resolution);
        }

        private void ClickResPageUpBtn()
        {
            CurState = SelState.Resolution;
            Resolution.PageUp();
        }

        private void ClickResPageDownBtn()
        {
            CurState = SelState.Resolution;
            Resolution.PageDown();
        }

        /// <summary>
        /// Works like ResolutionTextDisplay: VSyncON gives localized text, and the others map
        /// through fpsDisplay; for example, FPS60 gives "60".
        /// </summary>
        private string FpsTextDisplay(GameFps fps)
        {
            if (fps == GameFps.VSyncON)
            {
                return "垂直同步提示".Localize();
            }
            return fpsDisplay[fps];
        }

        private void OnSelFpsBtn(GameFps fps)
        {
            FpsText.text = FpsTextDisplay(fps);
            GameDataManager.Instance.SetFps(fps);
        }

        private void ClickFPSPageUpBtn()
        {
            CurState = SelState.Fps;
            Fps.PageUp();
        }

        private void ClickFPSPageDownBtn()
        {
            CurState = SelState.Fps;
            Fps.PageDown();
        }

        /// <summary>
        /// Keyboard row order covering all ten rows. PadSels below is the same list without
        /// MouseMove, whose row is hidden under gamepad input.
        /// </summary>
        private SelState[] KeyBoardSels = new SelState[]
        {
            SelState.Music,
            SelState.SoundEffect,
            SelState.EffectAlpha,
            SelState.AutoEffectAlpha,
            SelState.Language,
            SelState.Resolution,
            SelState.Fps,
            SelState.MouseMove,
            SelState.ShowDamage,
            SelState.LabelFirst
        };

        private SelState[] PadSels = new SelState[]
        {
            SelState.Music,
            SelState.SoundEffect,
            SelState.EffectAlpha,
            SelState.AutoEffectAlpha,
            SelState.Language,
            SelState.Resolution,
            SelState.Fps,
            SelState.ShowDamage,
            SelState.LabelFirst
        };

        /// <summary>
        /// Discrete direction handler; any direction outside the four cases is ignored.
        /// </summary>
        private void OnDirectionMove(InputDirection dir)
        {
            switch (dir)
            {
                case InputDirection.Up:
                    OnMoveUp();
                    break;
                case InputDirection.Down:
                    OnMoveDown();
                    break;
                case InputDirection.Left:
                    OnMoveLeft();
                    break;
                case InputDirection.Right:
                    OnMoveRight();
                    break;
            }
        }

        /// <summary>
        /// Picks the dominant axis, and a zero vector does nothing. Ties go vertical: (0.5, -0.5)
        /// has equal magnitudes, so the y branch runs and, since y is not positive, moves down.
        /// </summary>
        private void OnDirectionMove(Vector2 v2)
        {
            if (v2 != Vector2.zero)
            {
                if (Mathf.Abs(v2.x) > Mathf.Abs(v2.y))
                {
                    if (v2.x < 0f)
                    {
                        OnMoveLeft();
                    }
                    else
                    {
                        OnMoveRight();
                    }
                }
                else if (v2.y > 0f)
                {
                    OnMoveUp();
                }
                else
                {
                    OnMoveDown();
                }
            }
        }

        /// <summary>
        /// Steps to the next row in the current list and wraps from the last row to the first. For
        /// example, LabelFirst at index 9 of 10 keyboard rows gives (9 + 1) % 10 = 0, which is
        /// Music. On gamepad, LabelFirst is index 8 of 9 and also wraps to 0.
        /// </summary>
        private void OnMoveDown()
        {
            int index = Swift.FC.IndexOf(CurSels, CurState);
            CurState = CurSels[(index + 1) % CurSels.Length];
        }

        private void OnMoveUp()
        {
            int index = Swift.FC.IndexOf(CurSels, CurState);
            // Adding Length before the modulo keeps the index non-negative when stepping up from
            // the first row. Example: index 0 with 10 keyboard rows gives (0 - 1 + 10) % 10 = 9,
            // which wraps to LabelFirst.
            CurState = CurSels[(index - 1 + CurSels.Length) % CurSels.Length];
        }

        /// <summary>
        /// Left lowers or turns off the selected row: bars drop by one and stop at 0, switches are
        /// set to false, and list rows page down. Rows with no case, such as None, are ignored.
        /// </summary>
        private void OnMoveLeft()
        {
            switch (CurState)
            {
                case SelState.Music:
                    // Sets the bar first and then stores the bar's resulting Value, so GameData
                    // receives the value the bar holds.
                    if (MusicBar.Value != 0)
                    {
                        MusicBar.SetValue(MusicBar.Value - 1);
                        GameDataManager.Instance.SetMusicVolume(MusicBar.Value);
                    }
                    break;
                case SelState.SoundEffect:
                    if (SoundEffectBar.Value != 0)
                    {
                        SoundEffectBar.SetValue(SoundEffectBar.Value - 1);
                        GameDataManager.Instance.SetSEVolume(SoundEffectBar.Value);
                    }
                    break;
                case SelState.AutoEffectAlpha:
                    SetAutoAlphaRefresh(false);
                    break;
                case SelState.EffectAlpha:
                    // The effect-alpha bar stays fixed while automatic effect alpha is on,
                    // matching the disabled look set by RefreshByAutoAlpha.
                    if (!GameData.GetData().AutoEffectAlpha && EffectAlphaBar.Value != 0)
                    {
                        EffectAlphaBar.SetValue(EffectAlphaBar.Value - 1);
                        GameDataManager.Instance.SetEffectAlpha(EffectAlphaBar.Value);
                    }
                    break;
                // For the three list rows, left raises the page-down button's onClick event
                // instead of calling the cycler directly, so it reaches the same listeners as a
                // pointer click.
                case SelState.Language:
                    LangPageDownBtn.onClick?.Invoke();
                    break;
                case SelState.Resolution:
                    ResPageDownBtn.onClick?.Invoke();
                    break;
                case SelState.Fps:
                    FpsPageDownBtn.onClick?.Invoke();
                    break;
                case SelState.MouseMove:
                    SetMouseMoveAndRefresh(false);
                    break;
                case SelState.ShowDamage:
                    SetShowDamageAndRefresh(false);
                    break;
                case SelState.LabelFirst:
                    SetLabelFirstAndRefresh(false);
                    break;
            }
        }

        /// <summary>
        /// Mirror of OnMoveLeft: bars rise by one and stop at their Total, switches are set to
        /// true, and list rows page up through the page-up buttons.
        /// </summary>
        private void OnMoveRight()
        {
            switch (CurState)
            {
                case SelState.Music:
                    if (MusicBar.Value != MusicBar.Total)
                    {
                        MusicBar.SetValue(MusicBar.Value + 1);
                        GameDataManager.Instance.SetMusicVolume(MusicBar.Value);
                    }
                    break;
                case SelState.SoundEffect:
                    if (SoundEffectBar.Value != SoundEffectBar.Total)
                    {
                        SoundEffectBar.SetValue(SoundEffectBar.Value + 1);
                        GameDataManager.Instance.SetSEVolume(SoundEffectBar.Value);
                    }
                    break;
                case SelState.AutoEffectAlpha:
                    SetAutoAlphaRefresh(true);
                    break;
                case SelState.EffectAlpha:
                    if (!GameData.GetData().AutoEffectAlpha && EffectAlphaBar.Value != EffectAlphaBar.Total)
                    {
                        EffectAlphaBar.SetValue(EffectAlphaBar.Value + 1);
                        GameDataManager.Instance.SetEffectAlpha(EffectAlphaBar.Value);
                    }
                    break;
                case SelState.Language:
                    LangPageUpBtn.onClick?.Invoke();
                    break;
                case SelState.Resolution:
                    ResPageUpBtn.onClick?.Invoke();
                    break;
                case SelState.Fps:
                    FpsPageUpBtn.onClick?.Invoke();
                    break;
                case SelState.MouseMove:
                    SetMouseMoveAndRefresh(true);
                    break;
                case SelState.ShowDamage:
                    SetShowDamageAndRefresh(true);
                    break;
                case SelState.LabelFirst:
                    SetLabelFirstAndRefresh(true);
                    break;
            }
        }

        /// <summary>
        /// Confirm toggles only the four switch rows by flipping the stored value. On bars or list
        /// rows it does nothing.
        /// </summary>
        private void OnConfirm()
        {
            if (CurState == SelState.MouseMove)
            {
                SetMouseMoveAndRefresh(!GameData.GetData().MouseMove);
            }
            else if (CurState == SelState.AutoEffectAlpha)
            {
                SetAutoAlphaRefresh(!GameData.GetData().AutoEffectAlpha);
            }
            else if (CurState == SelState.ShowDamage)
            {
                SetShowDamageAndRefresh(!GameData.GetData().ShowDamage);
            }
            else if (CurState == SelState.LabelFirst)
            {
                SetLabelFirstAndRefresh(!GameData.GetData().LabelFirst);
            }
        }

        private void OnClickCloseBtn()
        {
            CloseUI();
        }

        /// <summary>
        /// Under gamepad input the mouse-move row is hidden and absent from PadSels. A selection
        /// left on it is therefore moved to the music row, which keeps CurState inside the active
        /// navigation list.
        /// </summary>
        private void OnInputModeChangeTo(InputMode mode)
        {
            RefreshByInputMode();
            if (CurState == SelState.MouseMove && mode == InputMode.Gamepad)
            {
                CurState = SelState.Music;
            }
        }

        /// <summary>
        /// Pointer click on the switch selects its row first and then flips the stored value.
        /// </summary>
        private void OnClickAutoAlphaSwitch()
        {
            CurState = SelState.AutoEffectAlpha;
            SetAutoAlphaRefresh(!GameData.GetData().AutoEffectAlpha);
        }

        /// <summary>
        /// The switch is set from the value read back from GameData, not from b, so the visual
        /// shows what was actually stored. The effect-alpha objects are refreshed afterwards.
        /// </summary>
        private void SetAutoAlphaRefresh(bool b)
        {
            GameDataManager.Instance.SetAutoEffectAlpha(b);
            AutoAlphaSwitch.SetSwitch(GameData.GetData().AutoEffectAlpha);
            RefreshByAutoAlpha();
        }

        private void OnClickMouseMoveSwitch()
        {
            CurState = SelState.MouseMove;
            SetMouseMoveAndRefresh(!GameData.GetData().MouseMove);
        }

        /// <summary>
        /// Uses the same write-then-read-back pattern as SetAutoAlphaRefresh, with no extra objects
        /// to refresh.
        /// </summary>
        private void SetMouseMoveAndRefresh(bool b)
        {
            GameDataManager.Instance.SetMouseMove(b);
            MouseMoveSwitch.SetSwitch(GameData.GetData().MouseMove);
        }

        private void OnClickShowDamageSwitch()
        {
            CurState = SelState.ShowDamage;
            SetShowDamageAndRefresh(!GameData.GetData().ShowDamage);
        }

        /// <summary>
        /// Stores the flag and then shows the stored value on the switch, as the other switch
        /// setters do.
        /// </summary>
        private void SetShowDamageAndRefresh(bool b)
        {
            GameDataManager.Instance.SetShowDamage(b);
            ShowDamageSwitch.SetSwitch(GameData.GetData().ShowDamage);
        }

        private void OnClickLabelFirstSwitch()
        {
            CurState = SelState.LabelFirst;
            SetLabelFirstAndRefresh(!GameData.GetData().LabelFirst);
        }

        /// <summary>
        /// Stores the flag and then shows the stored value on the switch. OnMoveLeft, OnMoveRight,
        /// OnConfirm and the switch click all reach this method.
        /// </summary>
        private void SetLabelFirstAndRefresh(bool b)
        {
            GameDataManager.Instance.SetLabelFirst(b);
            LabelFirstSwitch.SetSwitch(GameData.GetData().LabelFirst);
        }
    }
}
