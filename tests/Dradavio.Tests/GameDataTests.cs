/*
 * Checks the save-file round trip. Settings and progress written through GameDataManager and
 * GameData must survive EngineHost.Quit and a fresh Game.Title on the same data path. A file that
 * is not a save, or whose version string differs, loads defaults and is left byte for byte as it
 * was. Writing a save over a longer file shrinks it to the new length.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Localization.Settings;
using Xunit;

namespace Dradavio.Tests
{
    public class GameDataTests
    {
        [Fact]
        public void SettingsAndProgressSurviveQuitAndRestartFpsArgumentWins()
        {
            Game.Title();
            var gd = GameData.GetData();
            GameDataManager.Instance.SetMusicVolume(6);
            GameDataManager.Instance.SetLanguage(GameLanguage.Germany);
            GameDataManager.Instance.SetResolution(GameResolution.W1280_H720);
            GameDataManager.Instance.SetFps(GameFps.FPS100);
            gd.UnlockDailyChallenge();
            gd.Clear(1, Difficulty.Normal);
            var reserve = gd.GetCharacterData(1).ReserveDic;
            reserve[1] = null;
            reserve[2] = new List<SkillNodeSaveData> { new SkillNodeSaveData { ID = 7, Children = new SkillNodeSaveData[] { null } } };
            // Quit writes the save. The screen and locale are then reset, so the restored values
            // below can only come from the file.
            EngineHost.Quit();
            Screen.SetResolution(1920, 1080, true);
            LocalizationSettings.SelectedLocale = null;

            Game.Title(Game.DataPath, "-fps 45"); // the argument overrides the saved rate
            gd = GameData.GetData();
            // A music volume set as 6 comes back as 0.6.
            Assert.Equal(0.6f, gd.MusicVolume, 3);
            Assert.Equal("de", LocalizationSettings.SelectedLocale.Identifier.Code);
            Assert.Equal((1280, false, GameFps.FPS100, 45), (Screen.width, Screen.fullScreen, gd.GameFps, Application.targetFrameRate));
            var cd = gd.GetCharacterData(1);
            // Null reserve entries, and a null child inside a saved node, round-trip as null.
            Assert.Equal((true, Difficulty.Normal, null, 7, null), (cd.Cleared, cd.ClearMax, cd.ReserveDic[1], cd.ReserveDic[2][0].ID, cd.ReserveDic[2][0].Children[0]));
            Assert.True(MenuTests.Active("General/UIStartGame/DailyChallengeObj"));
        }

        [Fact]
        public void NotASaveOrAnotherVersionGivesDefaultsAndKeepsTheFile()
        {
            Game.Title();
            GameDataManager.Instance.SetMusicVolume(8);
            EngineHost.Quit();
            var save = File.ReadAllBytes(GameDataManager.path);
            // Latin1 maps every byte to one character and back, so only the version string changes
            // and the rest of the save stays intact.
            var text = Encoding.Latin1.GetString(save).Replace(GameData.VERSION, "Archetta");
            foreach (var bytes in new[] { Encoding.UTF8.GetBytes("not a save"), Encoding.Latin1.GetBytes(text) })
            {
                File.WriteAllBytes(GameDataManager.path, bytes);
                Game.Title(Game.DataPath);
                // Both bad files give the default volume 0.5, and loading them leaves their bytes
                // unchanged.
                Assert.Equal(0.5f, GameData.GetData().MusicVolume);
                Assert.Equal(bytes, File.ReadAllBytes(GameDataManager.path));
            }
            // A valid save followed by 64 extra bytes still loads, and the next quit writes a file
            // of the original length.
            File.WriteAllBytes(GameDataManager.path, save.Concat(new byte[64]).ToArray());
            Game.Title(Game.DataPath);
            EngineHost.Quit();
            Assert.Equal(save.Length, new FileInfo(GameDataManager.path).Length); // a save truncates the old file
        }
    }
}
