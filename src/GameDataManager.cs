/*
 * Loads and saves the shared GameData profile and applies its settings to the engine. Init
 * installs the profile through Load before anything reads it, then listens for game end: a
 * finished run may record a clear and is checked against every achievement, whose rewards go
 * through GameData's Unlock methods. Each settings setter stores a value in GameData and may apply
 * it to the engine (locale, screen mode, frame rate); most also raise an EventHub notification.
 * Save serializes the whole profile to one file under the persistent path, replacing the previous
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Swift;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

namespace Dradavio
{
    public class GameDataManager : Swift.Component
    {
        public static GameDataManager Instance;
        /// <summary>
        /// Reads the static instance on each access, so it follows whatever Load installed.
        /// </summary>
        private GameData GD => GameData.GetData();
        private CsvManager CM;
        private LevelManager LM;

        /// <summary>
        /// Load and Save both use this single file.
        /// </summary>
        public static readonly string path = ClientCfg.PERSISTENT_PATH + "/gamedata";

        /// <summary>
        /// Load must run before the subscription and before other code reads GD, because it
        /// installs the profile.
        /// </summary>
        public override void Init()
        {
            base.Init();
            Instance = this;
            Load();
            CM = GetCom<CsvManager>();
            LM = GetCom<LevelManager>();
            SingletonObj<EventHub>.I.OnGameEnd += OnGameEnd;
        }

        /// <summary>
        /// Fun-mode and daily runs neither record clears nor grant achievements.
        /// </summary>
        private void OnGameEnd(Player p)
        {
            if (p.FunMode) return;
            if (p.PlayerGameData.Difficulty == Difficulty.Daily) return;
            // An endless run counts as cleared once 15 levels are finished: 14 does not qualify,
            // 15 does.
            bool cleared = p.Cleared || (p.EndlessMode && p.CurFinishedLevelCount >= 15);
            if (cleared)
            {
                GameData.GetData().Clear(p.CharacterID, p.PlayerGameData.Difficulty);
            }
            GrantAchievements(p, cleared);
        }

        /// <summary>
        /// Grants every achievement whose condition the ended run met: its unlock goes through the GameData
        /// Unlock* call of its type (a repeat is refused there). The caller saves GameData afterwards.
        /// </summary>
        private void GrantAchievements(Player p, bool cleared)
        {
            foreach (var a in CM.GetCsvAchievements().Values)
            {
                // Clear needs a cleared run at the difficulty whose numeric value equals
                // cond_value. Boss and Kill thresholds are inclusive, so a cond_value of 10 is met
                // by 10 kills. Unknown conditions are never met.
                bool met = a.cond switch
                {
                    "Clear" => cleared && (int)p.PlayerGameData.Difficulty == a.cond_value,
                    "Boss" => p.BossKillCount >= a.cond_value,
                    "Kill" => p.KillCount >= a.cond_value,
                    _ => false,
                };
                if (!met)
                {
                    continue;
                }
                // Unknown unlock types do nothing, and the return values of the Unlock calls are
                // discarded.
                switch (a.unlock_type)
                {
                    case "Difficulty":
                        GD.UnlockDifficulty(a.unlock_id);
                        break;
                    case "Character":
                        GD.UnlockCharacter(a.unlock_id);
                        break;
                    case "Organ":
                        GD.UnlockOrgan(a.unlock_id);
                        break;
                    case "EndlessDifficulty":
                        GD.UnlockEndlessDifficulty(a.unlock_id);
                        break;
                    case "FunMode":
                        GD.UnlockFunMode();
                        break;
                    case "DailyChallenge":
                        GD.UnlockDailyChallenge();
                        break;
                    case "ReservePoint":
                        // Reserve points are keyed by the achievement's own id rather than
                        // unlock_id, so each achievement adds one point at most.
                        GD.AddEndlessReservePointByAchivement(a.id);
                        break;
                }
            }
        }

        /// <summary>
        /// A missing file and any failure while reading, including the version mismatch thrown by
        /// GameData.Sync, both lead to a fresh default profile that the next Save writes over the
        /// old file. The stored language, resolution and frame-rate settings are applied in either
        /// case.
        /// </summary>
        public void Load()
        {
            if (!File.Exists(path))
            {
                var newData = new GameData();
                newData.Init();
                GameData.SetData(newData);
            }
            else
            {
                try
                {
                    using (var loadBinaryReader = new BinaryReader(new FileStream(path, FileMode.Open)))
                    {
                        // Reads the whole file into memory and deserializes a GameData from it.
                        GameData.SetData(new RingBuffer(loadBinaryReader.ReadBytes((int)loadBinaryReader.BaseStream.Length)).Read<GameData>());
                    }
                }
                catch (Exception e)
                {
                    Debug.Log("Load game data error due to: " + e.Message);

                    var newData = new GameData();
                    newData.Init();
                    GameData.SetData(newData);
                }
            }

            SetLanguage(GD.GameLanguage);
            SetResolution(GD.Resolution);
            SetFps(GD.GameFps);
        }

        public void Save(GameData data)
        {
            if (data == null) return;

            // FileMode.Create truncates an existing file, so the previous save is overwritten with
            // the full serialized profile.
            using (var saveBinaryWriter = new BinaryWriter(new FileStream(path, FileMode.Create)))
            {
                var buffer = new WriteBuffer();
                buffer.Write(data);
                saveBinaryWriter.Write(buffer.Data);
            }
        }

        public void ResetTalent(int character)
        {
        }

        public bool LevelUpTalent(int character, int id, out string r)
        {
            r = default;
            return false;
        }

        private void CostCellEnsured(int character, int num)
        {
        }

        public void GainTotalCell(int num)
        {
        }

        public void GainCell(int character, int num)
        {
        }

        public int GameSummaryCell(int character)
        {
            return 0;
        }

        public void SetInfoDetail(bool b)
        {
            GD.InfoDetail = b;
            EventHub.I.NotifySetInfoDetail(b);
        }

        public bool GetInfoDetail()
        {
            return GD.InfoDetail;
        }

        public void SwitchExperiment(int i)
        {
        }

        public int GetCellGainScaleByExperiment()
        {
            return 0;
        }


        /// <summary>
        /// Maps each game language to the locale identifier used by Unity Localization; SetLanguage
        /// skips locale selection for a language missing here.
        /// </summary>
        public static Dictionary<GameLanguage, LocaleIdentifier> LanguageCode = new Dictionary<GameLanguage, LocaleIdentifier>
        {
            { GameLanguage.Chinese_Simplified, new LocaleIdentifier("zh-Hans")},
            { GameLanguage.Chinese_Traditional, new LocaleIdentifier("zh-Hant")},
            { GameLanguage.English, new LocaleIdentifier("en")},
            { GameLanguage.Germany, new LocaleIdentifier("de")},
            { GameLanguage.Japanese, new LocaleIdentifier("ja")},
            { GameLanguage.Russian, new LocaleIdentifier("ru")},
            { GameLanguage.Spanish, new LocaleIdentifier("es")},
            { GameLanguage.Portuguese, new LocaleIdentifier("pt")},

        };
        public static string CurrentLangCode => LanguageCode[Instance.GD.GameLanguage].Code;

        /// <summary>
        /// The language is stored and the event raised even when no locale mapping exists.
        /// </summary>
        public void SetLanguage(GameLanguage language)
        {
            GD.GameLanguage = language;
            if (LanguageCode.TryGetValue(language, out var code))
            {
                LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.GetLocale(code);
            }
            EventHub.I.NotifySetLanguage(language);
        }

        /// <summary>
        /// Takes a 0..10 slider step: 5 stores 0.5, which MusicVolume10 turns back into 5.
        /// </summary>
        public void SetMusicVolume(int i)
        {
            GD.MusicVolume = i / 10f;
            EventHub.I.NotifyMusicVolumeUpdated();
        }

        public void SetSEVolume(int i)
        {
            GD.SEVolume = i / 10f;
            EventHub.I.NotifySEVolumeUpdated();
        }

        private Dictionary<GameResolution, (int, int)> resolutionData = new Dictionary<GameResolution, (int, int)>
        {
            { GameResolution.W960_H540, (960,540)},
            { GameResolution.W1280_H720, (1280,720)},
            { GameResolution.W1600_H900, (1600,900)},
            { GameResolution.W1920_H1080, (1920,1080)},

        };
        /// <summary>
        /// FullScreen uses the native size of the first active display at 60 Hz and stops at that
        /// display; the four windowed presets look up their size in resolutionData. Any other value
        /// is only stored and announced.
        /// </summary>
        public void SetResolution(GameResolution resolution)
        {
            GD.Resolution = resolution;
            switch (resolution)
            {
                case GameResolution.FullScreen:
                    foreach (var d in Display.displays)
                    {
                        if (d.active)
                        {
                            Screen.SetResolution(d.systemWidth, d.systemHeight, true, 60);
                            break;
                        }
                    }
                    break;
                case GameResolution.W960_H540:
                case GameResolution.W1280_H720:
                case GameResolution.W1600_H900:
                case GameResolution.W1920_H1080:
                    var r = resolutionData[resolution];
                    Screen.SetResolution(r.Item1, r.Item2, false, 60);
                    break;
            }
            EventHub.I.NotifyScreenResolutionChanged();
        }

        /// <summary>
        /// A single command-line argument of the form "-fps N" overrides the saved option: "-fps
        /// 144" turns vsync off, targets 144 and returns before the saved option is applied or
        /// NotifyGameFpsChanged is raised. A malformed value such as "-fps abc" is ignored and the
        /// saved option applies. The chosen option is stored in GameData either way.
        /// </summary>
        public void SetFps(GameFps fps)
        {
            GD.GameFps = fps;
            var customSet = false;
            var fpsArgs = ClientCfg.CommandLineArgs.FirstOrDefault(c => c.StartsWith("-fps ", StringComparison.Ordinal));
            if (fpsArgs != null)
            {
                var splitFpsArgs = fpsArgs.Split(' ');
                if (splitFpsArgs.Length == 2 && int.TryParse(splitFpsArgs[1], out var n))
                {
                    customSet = true;
                    QualitySettings.vSyncCount = 0;
                    Application.targetFrameRate = n;
                }
            }
            if (customSet)
                return;
            switch (fps)
            {
                // VSyncON leaves targetFrameRate as it was; the other options turn vsync off so
                // that targetFrameRate takes effect.
                case GameFps.VSyncON:
                    QualitySettings.vSyncCount = 1;
                    break;
                case GameFps.FPS30:
                    QualitySettings.vSyncCount = 0; Application.targetFrameRate = 30;
                    break;
                case GameFps.FPS60:
                    QualitySettings.vSyncCount = 0; Application.targetFrameRate = 60;
                    break;
                case GameFps.FPS100:
                    QualitySettings.vSyncCount = 0; Application.targetFrameRate = 100;
                    break;
            }
            EventHub.I.NotifyGameFpsChanged();
        }

        /// <summary>
        /// Ignored while automatic alpha is on; otherwise the 0..10 step becomes 0.0..1.0 and the
        /// EffectAlpha setter clamps it.
        /// </summary>
        public void SetEffectAlpha(int i)
        {
            if (GD.AutoEffectAlpha)
                return;
            GD.EffectAlpha = i / 10f;
            EventHub.I.NotifyEffectAlphaUpdated();
        }
        /// <summary>
        /// Raises the same event as a manual change, since GetAlpha switches its colour source when
        /// this flag changes.
        /// </summary>
        public void SetAutoEffectAlpha(bool b)
        {
            GD.AutoEffectAlpha = b;
            EventHub.I.NotifyEffectAlphaUpdated();
        }
        /// <summary>
        /// No event is raised for these two settings.
        /// </summary>
        public void SetMouseMove(bool on) => GD.MouseMove = on;
        public void SetShowDamage(bool on) => GD.ShowDamage = on;

        public void SetLabelFirst(bool on)
        {
            GD.LabelFirst = on;
            EventHub.I.NotifyLabelFirstChanged();
        }
    }
}
