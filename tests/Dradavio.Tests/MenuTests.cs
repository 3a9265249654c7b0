/*
 * Drives the title menu and its panels with keys, gamepad buttons and pointer clicks. Highlight
 * state is read from the animators' highlight flags. Active is internal so GameDataTests can reuse
 * it. Click waits 2 frames so the UI reacts before the asserts. Highlighted joins the names of
 * every animator under the title, inactive ones included, whose flag is set, so a single name
 * means a single highlighted button.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Localization.Settings;
using Xunit;

namespace Dradavio.Tests
{
    public class MenuTests
    {
        const string Title = "General/UIStartGame/";

        internal static bool Active(string path) => EngineHost.Find(path)?.activeInHierarchy ?? false;

        internal static void Click(string path)
        {
            PointerHost.Click(EngineHost.Find(path));
            Game.Frames(2);
        }

        static void Keys(params string[] keys) => System.Array.ForEach(keys, Game.Key);

        /// <summary>
        /// Gamepad controls go through the same key call, with a pad. prefix.
        /// </summary>
        static void Pad(string button) => Game.Key("pad." + button);

        static string Highlighted() =>
            string.Join(",", Object.FindObjectOfType<UIStartGame>().GetComponentsInChildren<Animator>(true).Where(a => a.GetBool("highlight")).Select(a => a.name));

        [Fact]
        public void TitleRingUpDownHoverEmptySpaceAndExit()
        {
            Game.Title();
            Game.Key("LeftArrow");
            // LeftArrow from the default selection lands on the gallery button.
            Assert.Equal("CollectionBtn", Highlighted());
            // No run to continue (Start New hidden), daily challenge locked: both stay.
            Keys("DownArrow", "UpArrow");
            Assert.Equal("CollectionBtn", Highlighted());
            Game.Key("RightArrow");
            Assert.Equal("StartOrContinueBtn", Highlighted());
            PointerHost.Hover(EngineHost.Find(Title + "ExitBtn"));
            Assert.Equal("ExitBtn", Highlighted());
            Click("General/UIStartGame");
            // A click on empty space keeps the last selection instead of clearing it.
            Assert.Equal("ExitBtn", EventSystem.current.currentSelectedGameObject.name);
            // Daily challenge unlocked: up from Tutorial only.
            GameData.GetData().UnlockDailyChallenge();
            // ShowUI rebuilds the ring so the newly unlocked button joins it.
            Object.FindObjectOfType<UIStartGame>().ShowUI();
            Keys("LeftArrow", "LeftArrow", "UpArrow");
            Assert.Equal("DailyChallengeBtn", Highlighted());
            Keys("DownArrow", "LeftArrow", "UpArrow");
            Assert.Equal("ContactUsBtn", Highlighted());
            Keys("LeftArrow", "Enter"); // Exit: quits, which saves
            Assert.True(EngineHost.QuitRequested && File.Exists(GameDataManager.path));
        }

        [Fact]
        public void TitleButtonsOpenPanelsThatEscapeCloses()
        {
            Game.Title();
            foreach (var (btn, panel) in new[] { ("MenuBtn", "UISetting"), ("CollectionBtn", "UIGallery"), ("TutorialBtn", "UITutorial"), ("ContactUsBtn", "UIContactUs") })
            {
                Click(Title + btn);
                Assert.True(Active("General/" + panel));
                // The gallery must list the Warrior entry.
                Assert.True(panel != "UIGallery" || Game.Screen.Contains("Warrior"));
                Game.Key("Escape");
                Assert.False(Active("General/" + panel));
            }
            Assert.Contains("bgm_start", Game.Screen);
            // Hiding the title stops its music.
            UIManager.Instance.HideUIContent<UIStartGame>();
            Assert.DoesNotContain("bgm_start", Game.Screen);
        }

        [Fact]
        public void SettingsRowsReachSoundScreenAndLocale()
        {
            Game.Title();
            Click(Title + "MenuBtn");
            var gd = GameData.GetData();
            // Step 10 is full volume, 1.
            Click("General/UISetting/Music/MusicBar/Steps/10");
            Game.Key("RightArrow"); // at the last step already
            Assert.Equal(1f, gd.MusicVolume);
            Keys("DownArrow", "LeftArrow");
            Assert.Equal(0.4f, EngineHost.Find("SoundManager/SE").GetComponent<AudioSource>().volume, 3);
            Keys("DownArrow", "LeftArrow"); // effect alpha is locked while auto is on
            Assert.Equal(1f, gd.EffectAlpha);
            // Enter turns auto off. The LeftArrow that follows lowers effect alpha by one step of
            // 0.1.
            Keys("DownArrow", "Enter", "UpArrow", "LeftArrow");
            Assert.Equal(0.9f, gd.EffectAlpha, 3);
            Keys("DownArrow", "DownArrow", "RightArrow");
            Assert.Equal("de", LocalizationSettings.SelectedLocale.Identifier.Code);
            Assert.Contains("\"Vollbild\"", Game.Screen);
            // These rows end at 960 wide and windowed, vsync off and 30 fps.
            Keys("DownArrow", "RightArrow", "DownArrow", "RightArrow");
            Assert.Equal((960, false, 0, 30), (Screen.width, Screen.fullScreen, QualitySettings.vSyncCount, Application.targetFrameRate));
            // Mouse move is keyboard only: the pad leaves it for Music, then Up wraps to Label first.
            Keys("DownArrow", "Enter");
            Assert.True(gd.MouseMove);
            // The pad press hides the mouse-move row; buttonSouth then toggles the row reached by
            // Up.
            Pad("dpad.up");
            Assert.False(Active("General/UISetting/MouseMove"));
            Pad("buttonSouth");
            Assert.True(gd.LabelFirst);
        }

        [Fact]
        public void ContactUsLinksFollowTheLanguage()
        {
            Game.Title();
            foreach (var lang in new[] { GameLanguage.English, GameLanguage.Chinese_Simplified, GameLanguage.Germany })
            {
                // Enter on each language's contact panel opens a link. English and German share
                // one link and Chinese gets another.
                GameDataManager.Instance.SetLanguage(lang);
                Click(Title + "ContactUsBtn");
                Keys("Enter", "Escape");
            }
            const string discord = "https://discord-invite.example/join";
            Assert.Equal(new[] { discord, "https://qq-group.example/join", discord }, EngineHost.OpenedUrls);
            Click(Title + "ContactUsBtn");
            // The row three steps down opens the last link. UpArrow then moves the selection to
            // the row above it.
            Keys("DownArrow", "DownArrow", "DownArrow", "Enter");
            Assert.Equal("https://ko-fi.example/dradavio", EngineHost.OpenedUrls.Last());
            Game.Key("UpArrow");
            Assert.True(Active("General/UIContactUs/GratitudeObj/Patreon/Selected"));
            Game.Key("Escape");
            Assert.False(Active("General/UIContactUs"));
        }

        [Fact]
        public void BottomBarFollowsShowAndInputMode()
        {
            Game.Title();
            Click(Title + "MenuBtn");
            const string bar = "General/UISetting/GeneralBottomBtns/";
            Assert.True(Active(bar + "Keyboard/Return"));
            // A pad press swaps the bottom bar from keyboard prompts to controller prompts.
            Pad("dpad.down");
            Assert.Equal((false, true), (Active(bar + "Keyboard"), Active(bar + "Controller/Return")));
            int confirmed = 0;
            // Show takes button and action pairs. Confirm replaces Return, and a key press
            // switches back to keyboard prompts, where one click on Confirm runs the action once.
            Object.FindObjectOfType<GeneralBottomBtns>().Show((BottomBtnType.Confirm, () => confirmed++));
            Assert.Equal((true, false), (Active(bar + "Controller/Confirm"), Active(bar + "Controller/Return")));
            Game.Key("LeftArrow");
            Click(bar + "Keyboard/Confirm");
            Assert.Equal(1, confirmed);
        }

        [Fact]
        public void ViewLabelsAndPanelTextsFollowTheLanguage()
        {
            Game.Title();
            Click(Title + "MenuBtn");
            // The fifth row is language, and RightArrow moves it from English to German.
            Keys("DownArrow", "DownArrow", "DownArrow", "DownArrow", "RightArrow"); // Language: English -> Deutsch
            Assert.True(new[] { "\"Einstellungen\"", "\"Musik\"", "\"An\"", "\"Zurück\"" }.All(Game.Screen.Contains));
            Keys("Escape");
            Click(Title + "TutorialBtn");
            Assert.Contains("Kampfbeginn", Game.Screen);
            // The language changes while the tutorial is open, and its text and the title's labels
            // update without reopening.
            GameDataManager.Instance.SetLanguage(GameLanguage.Chinese_Simplified); // while the panel is open
            Assert.True(new[] { "战斗开始", "\"设置\"" }.All(Game.Screen.Contains));
        }

        [Fact]
        public void ConfirmWindowTipAndTutorial()
        {
            var title = Game.Title();
            const string Window = "General/UIGeneralConfirmWindow";
            int confirmed = 0, returned = 0;
            title.ShowGeneralConfirmReturn("Sure?", () => confirmed++);
            Assert.Contains("\"Sure?\"", Game.Screen);
            Game.Key("Escape");
            title.ShowGeneralReturn("Wait", () => returned++);
            Game.Key("Enter"); // no Confirm button here
            Assert.True(Active(Window));
            Game.Key("Escape");
            Assert.False(Active(Window));
            title.ShowGeneralConfirmReturn("Sure?", () => confirmed++);
            Click(Window + "/ConfirmBtn");
            // The click on the confirm window ran only its confirm action. The Escape on the
            // return-only window ran its return action once.
            Assert.Equal((1, 1), (confirmed, returned));
            title.ShowGeneralTip("Saved");
            Assert.Contains("\"Saved\"", Game.Screen);
            // Asked to show at battle start, the tutorial appears the first time.
            UITutorial.AutoShowUI(UITutorial.ShowTime.BattleStart);
            Assert.True(Active("General/UITutorial"));
            Game.Key("Escape");
            UITutorial.AutoShowUI(UITutorial.ShowTime.BattleStart); // once a session
            Assert.False(Active("General/UITutorial"));
        }
    }
}
