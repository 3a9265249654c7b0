/*
 * Drives whole battle runs through the game's test harness and checks both object state and the
 * text of Game.Screen. Each test starts a run with Battle, Game.NewRun or Game.TrainRun, then
 * advances time with Game.Frames and presses keys with Game.Key. Lambdas subscribed to the shared
 * EventHub count or capture events as they fire. Enemies and Shown read the current map scene and
 * the scene hierarchy, so they only mean something while a level is loaded. Timings rest on frame
 * counts: 120 frames give about 2 s of level time, so roughly 60 frames make a second.
 */
using System.IO;
using System.Linq;
using Swift;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Dradavio.Tests
{
    public class BattleTests
    {
        /// <summary>
        /// Expression-bodied, so every read resolves SingletonObj&lt;EventHub&gt;.I afresh and
        /// always returns the instance current at that moment.
        /// </summary>
        private static EventHub Hub => SingletonObj<EventHub>.I;

        // A new run's first level with the tutorial closed.
        private static Player Battle()
        {
            var p = Game.NewRun();
            // Called once the run exists; in battle the same key otherwise toggles the pause panel
            // (see EscapePausesTheBattle...), so a second press here would pause.
            Game.Key("Escape");
            return p;
        }

        /// <summary>
        /// Every actor in the current room except the player, summons and supplies included. It is
        /// rebuilt on every read, so counts reflect spawns and deaths since the last call. It
        /// throws if no map scene is loaded.
        /// </summary>
        private static Actor[] Enemies => MapSceneManager.CurMapScene.MapRoomData.Actors.Where(a => !(a is Player)).ToArray();

        /// <summary>
        /// A missing object counts as hidden. activeInHierarchy is also false when any parent is
        /// inactive.
        /// </summary>
        private static bool Shown(string path) => EngineHost.Find(path)?.activeInHierarchy ?? false;

        [Fact]
        public void NewRunEntersTheFirstLevelWhichCountsDown()
        {
            var p = Battle();
            var room = MapSceneManager.CurMapScene.MapRoomData;
            // A fresh run starts on level count 1 and level ID 1, in a normal room rather than a
            // training one.
            Assert.Equal((1, 1, MapMode.Normal), (p.CurLevelCount, p.CurLevelID, room.MapMode));
            Assert.Same(room, SingletonObj<MapRoomsManager>.I.CurMapRoomData);
            Assert.Same(MapSceneManager.CurMapScene.transform, MapSceneManager.CurMapScene.GetActorObj(p).transform.parent);
            // 120 frames give about 2 s of elapsed time, and the countdown then reads 00:22, which
            // fits a level of roughly 24 s.
            Game.Frames(120);
            Assert.InRange(LevelManager.I.Elapsed, 2f, 2.3f);
            Assert.Contains("TimeText [\"00:22\"]", Game.Screen);
            Assert.Contains("bgm_battle", Game.Screen);
            // The FPS monitor stays hidden without the -fps argument;
            // FpsMonitorShowsWithTheFpsArgument covers the other case.
            Assert.False(Shown("General/UICombatStage/FPSMonitor"));
        }

        [Fact]
        public void AttackDirAimsAtTheNearestEnemyOfTheSender()
        {
            var p = Battle();
            var room = MapSceneManager.CurMapScene.MapRoomData;
            // Enemies spawn at (0,4.5) and (-3,0). From the origin the nearer enemy is at distance
            // 3, giving (-1,0,0). From the far enemy's position the player at distance 4.5 is
            // nearer than the other enemy at about 5.4, giving (0,-1,0). So an enemy's nearest
            // enemy is the player.
            var far = SingletonObj<ActorManager>.I.Spawn(101, new Vector2(0, 4.5f));
            SingletonObj<ActorManager>.I.Spawn(101, new Vector2(-3, 0));
            Assert.Equal(new Vector3(-1, 0, 0), room.GetAttackDir(p, Vector3.zero, 0));
            Assert.Equal(new Vector3(0, -1, 0), room.GetAttackDir(far, far.Pos.ToV3(), 0));
        }

        [Fact]
        public void EnemiesWalkToThePlayerAndHitTheShellFirstThenHP()
        {
            var p = Battle();
            int shell = 0, hp = 0;
            Hub.OnPlayerLoseShell += s => shell += s;
            // Only damage to the player is summed; shell losses are summed whatever their amount.
            Hub.OnActorLoseHP += (a, d) => hp += a == p ? d : 0;
            p.Shell = 5;
            var boss = SingletonObj<ActorManager>.I.Spawn(201, new Vector2(0, 4));
            // After half a second the boss (201) must have moved down from y=4 toward the player.
            Game.Frames(30);
            Assert.True(boss.Pos.y < 4);
            Game.Frames(150);
            // All 5 shell points go before any HP. HP then equals MaxHP minus the summed HP
            // events, so the event totals match the real loss.
            Assert.Equal((5, 0), (shell, p.Shell));
            Assert.True(hp > 0);
            Assert.Equal(p.MaxHP - hp, p.HP);
            Assert.Contains($"HPText [\"{p.HP}/{p.MaxHP}\"]", Game.Screen);
            Assert.Contains("hurt", Game.Screen);
        }

        [Fact]
        public void KilledEnemyGivesCellsAndExpLeavesTheMapAndMayDropANode()
        {
            var p = Battle();
            var boss = SingletonObj<ActorManager>.I.Spawn(201, new Vector2(0, 9));
            // Baselines are read before the kill, so the asserts check differences rather than
            // absolute values.
            int cells = p.Cell, looted = p.LevelLooted.Count, loots = 0;
            Actor died = null;
            Hub.OnLootNewSkillNode += n => loots++;
            Hub.OnActorDied += (a, k, n) => died = a;
            // The boss takes exactly its MaxHP, with p as the killer. One frame lets its removal
            // from the scene and from the actor list take effect.
            boss.LoseHP(boss.MaxHP, p, null);
            Game.Frames(1);
            Assert.Same(boss, died);
            Assert.Null(MapSceneManager.CurMapScene.GetActorObj(boss));
            Assert.DoesNotContain(boss, SingletonObj<ActorManager>.I.Actors);
            // Boss 201 is worth 20 cells.
            Assert.Equal(cells + 20, p.Cell);
            Assert.Contains($"CellNumText [\"{p.Cell}\"]", Game.Screen);
            // One kill gives exactly one loot event and one new LevelLooted entry, and that same
            // node also lands in the inventory.
            Assert.Equal((1, looted + 1), (loots, p.LevelLooted.Count));
            Assert.Contains(p.LevelLooted.Last(), p.SkillNodeInventory);
            Assert.Contains($"LootedNodeCountText [\"{p.LevelLooted.Count}\"]", Game.Screen);
        }

        [Fact]
        public void LevelEndsByTimeThenLobbyThenTheLastLevelRecordsTheClear()
        {
            var p = Battle();
            // A huge HP pool keeps the enemies that keep spawning from ending the run before the
            // timer does.
            p.MaxHP = p.HP = 1000000;
            bool froze = false, cleared = false;
            // |= records whether a freeze was ever signalled, so later unfreeze events cannot
            // reset it.
            Hub.OnGameFreeze += b => froze |= b;
            Hub.OnClearBattleEffect += () => cleared = true;
            // 1500 frames (about 25 s) outlast the countdown. Time is now frozen and the scene is
            // in its clear state, but the battle effects have not been cleared yet.
            Game.Frames(1500);
            Assert.True(froze && GameDriver.I.TimeFreeze && MapSceneManager.Instance.OnClearScene);
            Assert.False(cleared);
            // About 70 more frames finish the clear, unfreeze time, unload the map and bring up
            // the lobby.
            Game.Frames(70);
            Assert.True(cleared);
            Assert.False(GameDriver.I.TimeFreeze);
            Assert.Null(MapSceneManager.CurMapScene);
            Assert.False(Shown("General/UICombatStage"));
            Assert.True(Shown("General/UILobby"));
            Assert.Equal((true, 1), (p.CurLevelFinished, p.CurFinishedLevelCount));
            Assert.True(GameSaveData.GetData().CurLevelFinished);
            // Enter in the lobby starts the next level, so count and ID both become 2.
            Game.Key("Enter");
            Assert.Equal((2, 2), (p.CurLevelCount, p.CurLevelID));
            Player ended = null;
            Hub.OnGameEnd += x => ended = x;
            // Level 2 also runs out within 1600 frames. As the last level of this run, it ends the
            // game as cleared.
            Game.Frames(1600);
            Assert.Same(p, ended);
            Assert.True(p.Cleared);
            Assert.True(Shown("General/UISummary"));
            // The save file is read back through RingBuffer to confirm the clear reached disk, not
            // just memory.
            var saved = new RingBuffer(File.ReadAllBytes(GameDataManager.path)).Read<GameData>();
            Assert.True(saved.GetCharacterData(1).Cleared);
        }

        // Passes the level being played and waits for the lobby.
        private static void PassLevel()
        {
            // EndBattle(true) passes the level. Polling one frame at a time stops as soon as the
            // lobby shows, so callers don't depend on the exact length of the transition. After
            // 600 frames it gives up without failing.
            MapSceneManager.Instance.EndBattle(true);
            for (int i = 0; i < 600 && !Shown("General/UILobby"); i++)
            {
                Game.Frames(1);
            }
        }

        [Fact]
        public void EachDifficultyPlaysItsOwnLevels_NormalSendsMoreEnemies()
        {
            // The Easy enemy count is taken before a new Normal run replaces that run; Normal must
            // start with more enemies.
            Game.NewRun(Difficulty.Easy);
            int easy = Enemies.Length;
            var p = Game.NewRun(Difficulty.Normal);
            Assert.Equal(Difficulty.Normal, p.CurCsvLevel.difficulty);
            Assert.True(Enemies.Length > easy);
            PassLevel();
            Game.Key("Enter");
            // The second level keeps the Normal difficulty, so each difficulty draws from its own
            // level table.
            Assert.Equal((2, Difficulty.Normal), (p.CurCsvLevel.index, p.CurCsvLevel.difficulty));
        }

        [Fact]
        public void EndlessRunGoesOnPastTheLastLevelUntilDeath()
        {
            Game.Title();
            GameData.GetData().UnlockEndlessDifficulty(2);
            // This call differs from the one in FpsMonitorShowsWithTheFpsArgument only in its
            // difficulty and its true third argument. The asserts below show that this run
            // continues past the listed levels.
            UISelectDifficulty.CreateNewGame(1, Difficulty.Normal, true, false, false, null);
            var p = Player.GetPlayer();
            // The Normal level list that the endless pick indexes into.
            var levels = CsvManager.Instance.GetRunLevels(Difficulty.Normal);
            PassLevel();
            Game.Key("Enter");
            // After two passes, the next level is the third, which lies beyond the levels of this
            // run.
            PassLevel();
            // the saved endless stream, as it stands before the pick
            var endless = new SRandom(p.EndlessLevelSrand.Seed);
            Game.Key("Enter");
            Assert.Equal((3, 2), (p.CurLevelCount, p.CurFinishedLevelCount));
            // A stream seeded identically replays the game's draw, so Next(levels.Count) must
            // select the very level object now being played.
            Assert.Same(levels[endless.Next(levels.Count)], p.CurCsvLevel);
            Assert.Contains("LevelCountText [\"3\"]", Game.Screen);
            Player ended = null;
            Hub.OnGameEnd += x => ended = x;
            // Losing a battle ends the endless run, and such a run never counts as cleared.
            MapSceneManager.Instance.EndBattle(false);
            Game.Frames(70);
            Assert.Same(p, ended);
            Assert.False(p.Cleared);
        }

        [Fact]
        public void PlayerDeathEndsTheRunNotCleared()
        {
            var p = Battle();
            Player ended = null;
            Hub.OnGameEnd += x => ended = x;
            // With no shell and 1 HP, the boss spawned 2 units away kills the player within a
            // second.
            p.Shell = 0;
            p.HP = 1;
            SingletonObj<ActorManager>.I.Spawn(201, new Vector2(0, 2));
            Game.Frames(60);
            Assert.True(p.IsDead());
            // About 70 frames after death the game-end event fires and the summary shows the
            // failure.
            Game.Frames(70);
            Assert.Same(p, ended);
            Assert.False(p.Cleared);
            Assert.True(Shown("General/UISummary"));
            Assert.Contains("Failed", Game.Screen);
            // The failure summary's info text carries no cell line.
            Assert.DoesNotContain("Cell", EngineHost.Find("General/UISummary/InfoText").GetComponent<Text>().text);
        }

        [Fact]
        public void HudHurtOverlayAndBossWarningHideWhenTheirStatesEndAndStopWhileFrozen()
        {
            var p = Battle();
            p.MaxHP = p.HP = 1000000;
            // A 1-point hit on a huge HP pool triggers the hurt overlay without putting the player
            // at risk.
            p.LoseHP(1, null, null);
            Game.Frames(1);
            Assert.Contains("HurtAni [state HurtHint]", Game.Screen);
            // Within 40 frames the hurt state ends and the overlay hides.
            Game.Frames(40);
            Assert.False(Shown("General/UICombatStage/HurtAni"));
            // By this point about 761 frames (around 12.7 s) have run, enough for an elite or boss
            // to spawn and the warning to show.
            Game.Frames(720);
            Assert.Contains(Enemies, a => a.Csv.IsEliteOrBoss());
            Assert.Contains("BossWarningAni [\"Boss!\"] [state show]", Game.Screen);
            // Freezing halts the warning's animation, so it is still shown after 200 frozen
            // frames. The same 200 frames unfrozen let it finish and hide.
            GameDriver.I.TimeFreeze = true;
            Game.Frames(200);
            Assert.True(Shown("General/UICombatStage/BossWarningAni"));
            GameDriver.I.TimeFreeze = false;
            Game.Frames(200);
            Assert.False(Shown("General/UICombatStage/BossWarningAni"));
            // The notifications are raised directly, with no game action behind them. The
            // stored-cell text follows the field, and freezing all enemies turns on the particle
            // effect.
            p.StoredCell = 7;
            Hub.NotifyPlayerStoredCellNumUpdated();
            Hub.NotifyFreezeAllEnemy(p, null);
            Assert.Contains("StoredCellNumText [\"7\"]", Game.Screen);
            Assert.True(Shown("General/UICombatStage/ParticleSystem"));
        }

        [Fact]
        public void EscapePausesTheBattleAndReturnToMainMenuSavesTheRun()
        {
            Battle();
            var bgm = EngineHost.Find("SoundManager/Bgm").GetComponent<AudioSource>();
            // Volume is captured before pausing. Pausing lowers it and resuming restores the exact
            // value.
            float volume = bgm.volume;
            Game.Key("Escape");
            // Elapsed time is read after the pause, and 60 frozen frames must not change it.
            float t = LevelManager.I.Elapsed;
            Assert.True(Shown("General/UIPause") && GameDriver.I.TimeFreeze);
            Assert.True(bgm.volume < volume);
            Game.Frames(60);
            Assert.Equal(t, LevelManager.I.Elapsed);
            Game.Key("Escape");
            Assert.Equal(volume, bgm.volume);
            Game.Frames(60);
            Assert.True(LevelManager.I.Elapsed > t);
            Game.Key("Escape");
            // Pause again, then leave through the pause panel's main-menu button.
            PointerHost.Click(EngineHost.Find("General/UIPause/ReturnToMainMenuBtn"));
            Game.Frames(2);
            Assert.Null(MapSceneManager.CurMapScene);
            Assert.True(Shown("General/UIStartGame"));
            // Leaving mid-level keeps the run saved, with the level still unfinished.
            Assert.False(GameSaveData.GetData().CurLevelFinished);
        }

        [Fact]
        public void FpsMonitorShowsWithTheFpsArgument()
        {
            // The -fps command-line argument is passed at the title. 40 frames give the level time
            // to load and the monitor time to appear.
            Game.Title(null, "-fps");
            UISelectDifficulty.CreateNewGame(1, Difficulty.Easy, false, false, false, null);
            Game.Frames(40);
            Assert.True(Shown("General/UICombatStage/FPSMonitor"));
        }

        [Fact]
        public void TrainingMapDummiesFollowTheSettingsWorkshopOnTabEscapeBackToLobby()
        {
            var p = Game.TrainRun();
            Assert.Equal(MapMode.Train, MapSceneManager.CurMapScene.MapRoomData.MapMode);
            Assert.True(LevelManager.I.OnTrainMode);
            var option = GameData.GetData().TrainHPOption;
            // Every dummy's MaxHP comes from LevelManager.TrainHP for the saved option.
            Assert.All(Enemies, d => Assert.Equal(LevelManager.TrainHP(option), d.MaxHP));
            Game.Key("T");
            Assert.True(Shown("General/UITrainingSetting"));
            Game.Key("RightArrow");
            // RightArrow moves the option one step and wraps from VHight back to Low, so the
            // expected value is stepped the same way.
            option = option == TrainHPOption.VHight ? TrainHPOption.Low : option + 1;
            Assert.Equal(option, GameData.GetData().TrainHPOption);
            Game.Key("Escape");
            var d0 = Enemies[0];
            // Killing one of the three dummies leaves 2 at once. Within 190 frames a replacement
            // appears with the HP of the newly chosen option.
            d0.LoseHP(d0.HP, p, null);
            Assert.Equal(2, Enemies.Length);
            Game.Frames(190);
            Assert.Equal(3, Enemies.Length);
            Assert.Contains(Enemies, d => d.MaxHP == LevelManager.TrainHP(option));
            Game.Key("Tab");
            Assert.True(Shown("General/UISkillWorkshop"));
            // Both panels are hidden directly, so the next Escape acts on the training map rather
            // than on a panel.
            UIManager.Instance.HideUIContent<UITutorial>();
            UIManager.Instance.HideUIContent<UISkillWorkshop>();
            Game.Key("Escape");
            // Leaving training returns to the lobby after about 70 frames, with the level count
            // still 1 and marked finished.
            Game.Frames(70);
            Assert.Null(MapSceneManager.CurMapScene);
            Assert.True(Shown("General/UILobby"));
            Assert.Equal((1, true), (p.CurLevelCount, p.CurLevelFinished));
        }
    }
}
