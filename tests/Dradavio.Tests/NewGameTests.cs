/*
 * Drives the title, character and difficulty screens, run creation, Continue and the daily start
 * end to end, mostly through clicks on scene paths and key presses. Each test then checks the
 * rendered screen text, which UI classes are shown, the player and the saved game data.
 * Game.Title, Game.NewRun and CreateNewGame each build fresh state, which the tests read back
 * through Player.GetPlayer and GameData.GetData, so every check follows the step that set that
 * state up. Tests that need what was actually written to disk go through CopyData and Continue,
 * which open a new title on a copy of the data folder instead of the in-memory state.
 */
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using Xunit;

namespace Dradavio.Tests
{
    public class NewGameTests
    {
        /// <summary>
        /// Paths run from the UI layer (General) down through the hierarchy to the object that
        /// receives the pointer click.
        /// </summary>
        private static void Click(string path) => PointerHost.Click(EngineHost.Find(path));

        /// <summary>
        /// CallerFilePath fills the default with the compile-time path of this source file, so
        /// Daily can find the stubs folder relative to the tests and not to the working directory.
        /// </summary>
        private static string Source([CallerFilePath] string file = "") => file;

        /// <summary>
        /// True only when an object of T is found and is both active and enabled; when no object is
        /// found at all the result is false, so a screen that was never opened counts as not shown.
        /// </summary>
        private static bool Shown<T>() where T : Behaviour => UnityEngine.Object.FindObjectOfType<T>()?.isActiveAndEnabled ?? false;

        /// <summary>
        /// Opens the difficulty screen directly on the General layer without going through
        /// character selection, so a test can rebuild it after changing unlocks.
        /// </summary>
        private static void ShowDifficulty() => UIManager.Instance.ShowUIContent<UISelectDifficulty>(nameof(UISelectDifficulty), UILayerType.General).ShowUI(1);

        /// <summary>
        /// Copies only the top-level files of Game.DataPath, not subfolders, into a new temporary
        /// directory and returns its path, so a title started there must load the run save from
        /// disk.
        /// </summary>
        private static string CopyData()
        {
            var dir = Directory.CreateTempSubdirectory("dradavio").FullName;
            foreach (var f in Directory.GetFiles(Game.DataPath)) File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
            return dir;
        }

        /// <summary>
        /// The second character shows as "? ? ?" while locked. RightArrow moves the focus onto it,
        /// and Enter there must not open the difficulty screen. A click on char_1 followed by Enter
        /// does open it, defaulting to Easy. Each Escape steps back one screen: from difficulty to
        /// character select, then from character select to the title.
        /// </summary>
        [Fact]
        public void StartListsCharacters_LockedOneStays_ConfirmGoesToDifficulty()
        {
            Game.Title();
            Click("General/UIStartGame/StartOrContinueBtn");
            Assert.Contains("char_1 [\"Warrior\"]", Game.Screen);
            Assert.Contains("char_2 [\"? ? ?\"]", Game.Screen);
            Game.Key("RightArrow");
            Game.Key("Enter");
            Assert.False(Shown<UISelectDifficulty>());
            Click("General/UISelectCharacter/ListTrans/char_1");
            Game.Key("Enter");
            Assert.True(Shown<UISelectDifficulty>());
            Assert.Contains("DifficultyNameText [\"Easy\"]", Game.Screen);
            Game.Key("Escape");
            Assert.True(Shown<UISelectCharacter>());
            Game.Key("Escape");
            Assert.True(Shown<UIStartGame>() && !Shown<UISelectCharacter>());
        }

        /// <summary>
        /// With a run already saved, StartNewBtn first shows the overwrite prompt, and only Enter
        /// on it leads on to character select. NewRun comes before the title so that the copied
        /// data folder already holds a run.
        /// </summary>
        [Fact]
        public void StartNewWithARunSaveAsksBeforeCharacterSelect()
        {
            Game.NewRun();
            Game.Title(CopyData());
            Click("General/UIStartGame/StartNewObj/StartNewBtn");
            Assert.Contains("覆盖存档提示".Localize(), Game.Screen);
            Game.Key("Enter");
            Assert.True(Shown<UISelectCharacter>());
        }

        /// <summary>
        /// RightArrow lands on a locked entry, shown as "? ? ?" with the unlock hint followed by
        /// achievement 1's description, and Enter there only brings up the not-unlocked prompt.
        /// After difficulty 2, its endless variant and fun mode are unlocked, ShowDifficulty is
        /// called again so the screen is rebuilt with those options.
        /// </summary>
        [Fact]
        public void LockedDifficultyRefused_UnlocksOpenEndlessAndFun()
        {
            Game.Title();
            ShowDifficulty();
            Game.Key("RightArrow");
            Assert.Contains("DifficultyNameText [\"? ? ?\"]", Game.Screen);
            Assert.Contains("解锁条件提示".Localize() + CsvManager.Instance.GetCsvAchievement(1).desc, Game.Screen);
            Game.Key("Enter");
            Assert.Contains("难度未解锁提示".Localize(), Game.Screen);

            var data = GameData.GetData();
            data.UnlockDifficulty(2);
            data.UnlockEndlessDifficulty(2);
            data.UnlockFunMode();
            ShowDifficulty();
            // Both switches are turned on while Easy is focused; the final assertion shows that
            // they carry over to the Normal run that Enter starts.
            Click("General/UISelectDifficulty/EndlessSwitchObj/EndlessSwitchBtn");
            Click("General/UISelectDifficulty/FunModeObj/FunSwitchBtn");
            // Easy offers no endless; LB (pad) steps there
            InputHost.Press("pad.leftShoulder");
            // Two frames let the input system deliver the shoulder press before the screen text is
            // read.
            Game.Frames(2);
            Assert.Contains("DifficultyNameText [\"Easy\"]", Game.Screen);
            Assert.Contains("Endless: not available", Game.Screen);
            // RightArrow moves from Easy to Normal, where endless is available, and Enter starts
            // that run with both switches still on.
            Game.Key("RightArrow");
            Game.Key("Enter");
            var p = Player.GetPlayer();
            Assert.True(p.EndlessMode && p.FunMode && p.PlayerGameData.Difficulty == Difficulty.Normal);
        }

        /// <summary>
        /// Fun mode keeps a banned-organ list. The first clicks on organ_300 and organ_200 ban
        /// both, and the lists report them by category: 200 as a trigger and 300 as an effector. A
        /// second click on organ_300 lifts its ban, so only 200 is left.
        /// </summary>
        [Fact]
        public void FunModeEditBansAndAllowsAnOrgan()
        {
            Game.Title();
            GameData.GetData().UnlockFunMode();
            ShowDifficulty();
            Click("General/UISelectDifficulty/FunModeObj/EditFunBtn");
            Click("General/UIFunMode/ListTrans/organ_300");
            Click("General/UIFunMode/ListTrans/organ_200");
            var data = GameData.GetData();
            Assert.Equal(new[] { 200 }, data.GetFunModeTriggers());
            Assert.Equal(new[] { 300 }, data.GetFunModeEffectors());
            Click("General/UIFunMode/ListTrans/organ_300");
            Assert.Equal(new[] { 200 }, data.GetFunModeAllBannedOrgans());
        }

        /// <summary>
        /// One non-brain node from a Normal run is reserved, backed by one achievement point. The
        /// next start with the same arguments gives a single brain matching actor 1's brain_id. It
        /// also puts a node with the kept node's ID and RandomSeed into the inventory and into
        /// AllSkillNodes. A second identical start finds no node with that seed, so the first start
        /// uses up the reserve.
        /// </summary>
        [Fact]
        public void CreateNewGameTakesTheEndlessReserveOnce()
        {
            var old = Game.NewRun(Difficulty.Normal);
            var data = GameData.GetData();
            data.UnlockEndlessDifficulty(2);
            data.AddEndlessReservePointByAchivement(1);
            var kept = old.AllSkillNodes.First(n => !(n is BrainNode));
            data.ReserveSkillNode(old, new() { kept });

            UISelectDifficulty.CreateNewGame(1, Difficulty.Normal, true, false, false, null);
            var p = Player.GetPlayer();
            Assert.Equal(CsvManager.Instance.GetCsvActor(1).brain_id, p.Brains.Single().ID);
            var reserved = p.SkillNodeInventory.Single(n => n.RandomSeed == kept.RandomSeed && n.ID == kept.ID);
            Assert.Contains(reserved, p.AllSkillNodes);
            // Creating the game also leaves the combat stage shown and a map scene loaded.
            Assert.True(Shown<UICombatStage>() && MapSceneManager.CurMapScene != null);

            UISelectDifficulty.CreateNewGame(1, Difficulty.Normal, true, false, false, null);
            Assert.DoesNotContain(Player.GetPlayer().SkillNodeInventory, n => n.RandomSeed == kept.RandomSeed);
        }

        /// <summary>
        /// Advances at most 600 frames, one at a time, until a T is shown. It returns quietly on
        /// timeout, so a missed screen only surfaces at the caller's next click or assertion.
        /// </summary>
        private static void WaitFor<T>() where T : Behaviour
        {
            for (int i = 0; i < 600 && !Shown<T>(); i++)
            {
                Game.Frames(1);
            }
        }

        /// <summary>
        /// The player kills one actor spawned from id 201 and wins the battle, then continues from
        /// the lobby and wins again to reach the summary. Game.Title(Game.DataPath) reloads from
        /// the data folder itself, so the checks read what was saved. Difficulty 2, its endless
        /// variant and character 2 are unlocked, while fun mode, organ 220 and the daily challenge
        /// stay locked, and no reserve points are granted.
        /// </summary>
        [Fact]
        public void ClearingEasyWithABossKilledGrantsTheirAchievementsSaved()
        {
            var p = Game.NewRun();
            ActorManager.I.Die(ActorManager.I.Spawn(201, Vector2.zero), p, null);
            MapSceneManager.Instance.EndBattle(true);
            WaitFor<UILobby>();
            Click("General/UILobby/ContinueBtn");
            MapSceneManager.Instance.EndBattle(true);
            WaitFor<UISummary>();

            Game.Title(Game.DataPath);
            var data = GameData.GetData();
            Assert.True(data.IsDifficultyUnlocked(2) && data.IsEndlessDifficultyUnlocked(2) && data.IsCharacterUnlocked(2));
            // one boss and one kill: the two-boss and kill-count rows wait, as does Normal's clear
            Assert.False(data.IsFunModeUnlocked() || data.IsOrganUnlocked(220) || data.IsDailyChallengeUnlocked());
            Assert.Equal(0, data.GetEndlessReservePoints());
        }

        /// <summary>
        /// Seven reserve points are granted, yet after two nodes are clicked the summary counter
        /// reads 1/1, so the second pick is refused. Escape leaves the summary, and the next
        /// endless start holds exactly one node matching kept by ID and seed.
        /// </summary>
        [Fact]
        public void EndlessSummaryReservesAPickWithinThePointsForTheNextEndlessStart()
        {
            Game.Title();
            var data = GameData.GetData();
            data.UnlockEndlessDifficulty(2);
            data.AddEndlessReservePointByAchivement(7);
            UISelectDifficulty.CreateNewGame(1, Difficulty.Normal, true, false, false, null);
            var kept = Player.GetPlayer().AllSkillNodes.First(n => !(n is BrainNode));
            MapSceneManager.Instance.EndBattle(false);
            WaitFor<UISummary>();
            Click("General/UISummary/ReserveListTrans/node_0");
            Click("General/UISummary/ReserveListTrans/node_1");
            Assert.Contains("保留节点提示".Localize() + "1/1", Game.Screen);
            Game.Key("Escape");

            UISelectDifficulty.CreateNewGame(1, Difficulty.Normal, true, false, false, null);
            Assert.Single(Player.GetPlayer().SkillNodeInventory, n => n.ID == kept.ID && n.RandomSeed == kept.RandomSeed);
        }

        // The next start (a copy of the data folder, so the run save is read from disk) and its Continue
        private static Player Continue()
        {
            // Each call builds a new title over a fresh copy, so the save recorded just before is
            // what gets loaded. The click continues that run, and the player returned is the
            // rebuilt one.
            Game.Title(CopyData());
            Click("General/UIStartGame/StartOrContinueBtn");
            return Player.GetPlayer();
        }

        /// <summary>
        /// The continued player is a new object whose first brain has the same number of filled
        /// child slots, and a run saved mid-level resumes in combat. A finished level with two
        /// picks owed resumes by granting them before the lobby shows. Inventory plus brains minus
        /// one must grow by 2: with 5 owned, for example, 6 nodes and 2 brains give 6 + 2 - 1 = 7.
        /// The owed counter then drops to 0. A saved summary phase resumes in the summary, with the
        /// title hidden.
        /// </summary>
        [Fact]
        public void ContinueRecoversTheRunFromDiskAndTakesItsBranch()
        {
            var run = Game.NewRun();
            var p = Continue();
            Assert.NotSame(run, p);
            Assert.Equal(run.Brains[0].GetChildNode.Count(n => !n.IsEmpty()), p.Brains[0].GetChildNode.Count(n => !n.IsEmpty()));
            Assert.True(Shown<UICombatStage>());

            // level finished with picks owed: the picks are granted, then the lobby
            p.CurLevelFinished = true;
            p.PassLevelSkillNodeSelectChance = 2;
            // RecordPlayer follows each field change so that the next Continue reads the changed
            // state from disk.
            GameSaveManager.Instance.RecordPlayer();
            int owned = p.SkillNodeInventory.Count;
            p = Continue();
            Assert.Equal(owned + 2, p.SkillNodeInventory.Count + p.Brains.Count - 1); // a pick may be a brain
            Assert.Equal(0, p.PassLevelSkillNodeSelectChance);
            Assert.True(Shown<UILobby>());

            p.SummaryPhase = true;
            GameSaveManager.Instance.RecordPlayer();
            Continue();
            Assert.True(Shown<UISummary>());
            Assert.False(Shown<UIStartGame>());
        }

        /// <summary>
        /// Each of the three random streams is drawn once after the save, so the tuple holds the
        /// first values that follow the saved state. The continued player must draw the same three,
        /// which also shows that resuming into the lobby consumes no draws from them.
        /// </summary>
        [Fact]
        public void ContinuedRunDrawsWhatTheRunningOneDrawsNext()
        {
            Game.Title();
            GameData.GetData().UnlockEndlessDifficulty(2);
            UISelectDifficulty.CreateNewGame(1, Difficulty.Normal, true, false, false, null);
            var run = Player.GetPlayer();
            run.CurLevelFinished = true;
            GameSaveManager.Instance.RecordPlayer();
            var next = (run.SRandom.Next(), run.BattleSRandom.Next(), run.EndlessLevelSrand.Next());
            var p = Continue();
            Assert.True(Shown<UILobby>());
            Assert.Equal(next, (p.SRandom.Next(), p.BattleSRandom.Next(), p.EndlessLevelSrand.Next()));
        }

        /// <summary>
        /// Fill packs a subtree of the first brain, and one more node is attached directly to child
        /// 2. After the save and Continue, the recovered brain reports BrainNodeCapacityLimit as
        /// the reason it does not take effect.
        /// </summary>
        [Fact]
        public void ARecoveredOverFullBrainIsParalysedAtOnce()
        {
            var run = Game.NewRun();
            WorkshopRuleTests.Fill(run, run.Brains[0].GetChildNode[1].GetChildNode[0]);
            run.Brains[0].GetChildNode[2].AttachChildNode(SkillNodeFactory.I.CreateNode(3000, 1, 0)); // as a save from a larger capacity would
            GameSaveManager.Instance.RecordPlayer();
            Assert.Equal(BrainUnEffectReason.BrainNodeCapacityLimit, Continue().Brains[0].UnEffectReason);
        }

        /// <summary>
        /// Experience 3 survives Continue, as does the one of the two added 2000 nodes that was
        /// marked as looted. The looted entry is matched by RandomSeed, must be the same object
        /// held in the inventory, and shows on screen as "Looted 1".
        /// </summary>
        [Fact]
        public void ContinueKeepsExpAndLootedThenTheEndedRunInItsSummaryUntilReturn()
        {
            var run = Game.NewRun();
            run.Exp = 3;
            run.CurLevelFinished = true;
            run.AddSkillNode(2000);
            run.LevelLooted.Add(run.AddSkillNode(2000));
            GameSaveManager.Instance.RecordPlayer();
            var p = Continue();
            Assert.Equal(3, p.Exp);
            Assert.Equal(run.LevelLooted[0].RandomSeed, p.LevelLooted.Single().RandomSeed);
            Assert.Contains(p.LevelLooted[0], p.SkillNodeInventory);
            Assert.Contains("Looted 1", Game.Screen);

            // Enter leaves the lobby, the next battle is lost, and 70 frames let the run's summary
            // appear.
            Game.Key("Enter");
            MapSceneManager.Instance.EndBattle(false);
            Game.Frames(70);
            Assert.True(Shown<UISummary>());
            // Continuing an ended run returns to its summary again. Only Enter on that summary
            // goes back to the title, after which no run save remains.
            Continue();
            Assert.True(Shown<UISummary>());
            Game.Key("Enter");
            Assert.True(Shown<UIStartGame>());
            Assert.Null(GameSaveData.GetData());
        }

        /// <summary>
        /// Two daily starts from the same content (seed 7) give equal seeds to both the general and
        /// the battle streams, and the level record is marked Daily.
        /// </summary>
        [Fact]
        public void DailyRunStreamsComeFromTheDaysSeed()
        {
            Game.Title();
            var day = new DailyChallengeContent { Seed = 7, CharacterID = 1 };
            UISelectDifficulty.CreateNewGame(1, Difficulty.Daily, false, false, true, day);
            var a = Player.GetPlayer();
            UISelectDifficulty.CreateNewGame(1, Difficulty.Daily, false, false, true, day);
            var b = Player.GetPlayer();
            Assert.Equal((a.SRandom.Seed, a.BattleSRandom.Seed), (b.SRandom.Seed, b.BattleSRandom.Seed));
            Assert.Equal(Difficulty.Daily, b.CurCsvLevel.difficulty);
        }

        // The title with daily unlocked, its Daily Challenge pressed with the server's stand-in at file
        private static void Daily(string file)
        {
            // The title gets no data folder, plus the --daily switch with a JSON path two
            // directories above this file's folder. Because daily is unlocked after the title
            // exists, ShowUI redraws the title before the daily button is clicked.
            var title = Game.Title(null, "--daily", Path.Combine(Path.GetDirectoryName(Source()), "../../stubs", file));
            GameData.GetData().UnlockDailyChallenge();
            title.ShowUI();
            Click("General/UIStartGame/DailyChallengeObj/DailyChallengeBtn");
        }

        /// <summary>
        /// With the readable file, the fetching prompt shows at once and the daily screen appears
        /// within 600 frames. Enter then starts a Daily-difficulty run whose character 2 and daily
        /// skill come from the fetched content. With a missing file, the connection-failure prompt
        /// appears within 10 frames.
        /// </summary>
        [Fact]
        public void DailyChallengeStartsTheDaysRun_UnreachableAddressFails()
        {
            Daily("daily-challenge.json");
            Assert.Contains("获取每日挑战数据提示".Localize(), Game.Screen);
            for (int i = 0; i < 600 && !Shown<UIDailyChallenge>(); i++) Game.Frames(1);
            Game.Key("Enter");
            var p = Player.GetPlayer();
            Assert.True(p.DailyChallenge && p.PlayerGameData.Difficulty == Difficulty.Daily);
            Assert.Equal(2, p.CharacterID);
            Assert.Contains(p.SkillNodeInventory, n => n.ID == p.DailyChallengeContent.DailySkill);

            Daily("no-such-file.json");
            Game.Frames(10);
            Assert.Contains("连接失败提示".Localize(), Game.Screen);

            // Closing the waiting prompt first: the late failure stays silent.
            Game.Key("Escape");
            // The Escape above closes the earlier failure prompt; the one below closes this
            // start's fetching prompt before its failure arrives.
            Daily("no-such-file.json");
            Game.Key("Escape");
            Game.Frames(10);
            Assert.DoesNotContain("连接失败提示".Localize(), Game.Screen);
        }
    }
}
