/*
 * Drives the skill workshop end to end through simulated keys, pointer and gamepad input, then
 * checks both the player's model and the scene objects found by path. Open starts the training run
 * with a chosen inventory and opens the workshop with Tab, then closes the tutorial page with
 * Escape. Each input helper advances a few frames afterwards so the UI has updated before an
 * assertion reads it. Node icons are named by node ID and slots by parent ID and slot index, so
 * tests can find them using the tree shape given in the class comment.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using static Xunit.Assert;

namespace Dradavio.Tests
{
    // The workshop on the training map over the warrior's starting tree: brain(2000(3000(2300(3201)), 3100), 2100(3200), 2001(3001, -)).
    public class WorkshopTests
    {
        /// <summary>
        /// Map, Inv and Comp are paths under General/UISkillWorkshop. Icon names are built from
        /// node IDs, so Ic finds a node's icon on the tree and Iv finds it in the inventory list.
        /// </summary>
        const string Map = "WorkshopAreaViewTrans/WorkshopAreaTrans/", Inv = "SkillNodeInventoryObj/IconScroll/IconInventoryTrans/",
            Comp = "ComponentInventoryObj/ComponentScroll/ComponentInventoryTrans/", Tip = "WorkshopOpTipPanel/Tip_";
        static Player P;
        static BrainNode B => P.Brains[0];
        static UISkillWorkshop W => UnityEngine.Object.FindObjectOfType<UISkillWorkshop>();
        /// <summary>
        /// Kid follows slot indices one after another. For example, Kid(B, 2, 1) is slot 1 of the
        /// node in the brain's slot 2, which is 2001's empty second slot in the starting tree.
        /// </summary>
        static SkillNode Kid(SkillNode n, params int[] path) => path.Aggregate(n, (a, i) => a.GetChildNode[i]);
        static string Ic(int id) => Map + "SkillNodeIcon_" + id;
        static string Iv(int id) => Inv + "SkillNodeIcon_" + id;
        static GameObject F(string path) => EngineHost.Find("General/UISkillWorkshop/" + path);
        /// <summary>
        /// On is false both when the object is missing and when it or a parent is inactive, so a
        /// closed workshop makes every On check false.
        /// </summary>
        static bool On(string path) => F(path) is GameObject g && g.activeInHierarchy;
        /// <summary>
        /// The null-conditional gives null when the general tip object is not in the scene.
        /// </summary>
        static string TipText => EngineHost.Find("Top/GeneralTip")?.GetComponent<Text>().text;

        // Tab on the training map, then the tutorial page over it closed.
        static void Open(params int[] inventory)
        {
            P = Game.TrainRun();
            // The inventory is cleared so that it holds exactly the given IDs, in order. Index 0
            // and Single in the tests depend on this.
            P.SkillNodeInventory.Clear();
            foreach (var id in inventory) P.AddSkillNode(id);
            Game.Key("Tab");
            Game.Key("Escape");
        }

        static void Drag(string from, string to) { PointerHost.Drag(F(from), F(to)); Game.Frames(2); }
        static void Click(string path) { PointerHost.Click(F(path)); Game.Frames(2); }
        static void Pad(string b) => Game.Key("pad." + b);
        /// <summary>
        /// Long holds the control for the given number of frames before releasing it, which is how
        /// the tests tell a tap from a held action.
        /// </summary>
        static void Long(string c, int frames) { InputHost.Hold(c); Game.Frames(frames); InputHost.Release(c); Game.Frames(2); }

        // Holds the pad's left stick toward the object until the map brings it under the centre cursor.
        static void StickTo(string path)
        {
            // The loop is capped at 300 frames, so a target that can never be reached ends the
            // loop instead of hanging the test.
            for (int i = 0; i < 300; i++)
            {
                // The offset is measured in world space from the fixed centre cursor. As the map
                // pans, the offset shrinks until it is under 8 units.
                Vector2 d = F(path).transform.position - F("WorkshopAreaViewTrans/CursorObj").transform.position;
                if (d.magnitude < 8) break;
                InputHost.Stick(d.normalized.x, d.normalized.y);
                Game.Frames(1);
            }
            // The stick is centred again so that later pad input does not keep panning the map.
            InputHost.Stick(0, 0);
            Game.Frames(2);
        }

        [Fact]
        public void TabOpensTheTreeAndANodeDroppedOnASlotFiresInBattleAfterClosing()
        {
            Open(3000);
            True(EngineHost.Find("General/UICombatStage").activeSelf && On(Map + "BrainUnit") && On(Map + "Slot_2001_1") && On(Iv(3000)));
            // The test expects exactly one line unit for each icon and each slot on the tree.
            Equal(W.SkillNodeIcons.Count + W.SkillNodeSlotUnits.Count, W.SkillNodeLineUnits.Count);
            True(On("BrainTrans/BrainPageIcon0/HighlightObj") && !On("BrainTrans/BrainPageIcon1"));
            True(On(Tip + "KB_Return") && !On("SkillNodeInfoUnit"));
            var node = (SkillEffectNode)P.SkillNodeInventory[0];
            bool closed = false;
            EventHub.I.OnWorkShopClose += () => closed = true;
            // Slot_2001_1 is the empty second slot of the 2001 in brain slot 2, so afterwards the
            // node is found at Kid(B, 2, 1).
            Drag(Iv(3000), Map + "Slot_2001_1");
            Same(node, Kid(B, 2, 1));
            Empty(P.SkillNodeInventory);
            bool fired = false;
            // The flag is OR-accumulated, so an attack by the node in any of the next 120 frames
            // counts.
            EventHub.I.OnMeleeAttack += (n, s, d, at) => fired |= n == node;
            Game.Key("Escape");
            True(closed && !On(""));
            Game.Frames(120);
            True(fired);
            Game.Key("Tab");
            // Only the 3001 is detached to the inventory. The BattleEnd check then separates it
            // from the node that stayed installed.
            Drag(Ic(3001), "DisconnetcAreaSet/DisconnectOnlyUnitArea");
            var off = P.SkillNodeInventory.Single();
            Game.Key("Escape");
            True(off.BattleEnd && !node.BattleEnd);
        }

        // Level-pass picks (a fixed seed) give brains up to the workshop's three pages, which a click and LT/RT turn.
        [Fact]
        public void LevelPicksGiveBrainsThatTheWorkshopPages()
        {
            P = Game.NewRun();
            // The seed is fixed so that level-up picks come out the same on every run, and the
            // test can expect exactly three brains.
            P.SRandom = new Swift.SRandom(7);
            P.LevelUpSkillNodeSelectChance = 300;
            Game.Key("Escape");
            // Winning the battle triggers the level-pass picks. The 70 frames let the picks and
            // the move to the lobby finish.
            MapSceneManager.Instance.EndBattle(true);
            Game.Frames(70);
            Equal(3, P.Brains.Count);
            DoesNotContain(P.SkillNodeInventory, n => n is BrainNode);
            PointerHost.Click(EngineHost.Find("General/UILobby/TrainBtn"));
            Game.Frames(5);
            Game.Key("Tab");
            Game.Key("Escape");
            // Page 2 holds a new brain, so only its empty slot shows. LT goes to page 1, then two
            // RT presses go 1 to 2 and 2 to 0, wrapping round to the starting tree.
            Click("BrainTrans/BrainPageIcon2");
            True(On("BrainTrans/BrainPageIcon2/HighlightObj") && On(Map + "Slot_1000_0") && !On(Ic(2000)));
            Pad("leftTrigger");
            True(On("BrainTrans/BrainPageIcon1/HighlightObj"));
            Pad("rightTrigger");
            Pad("rightTrigger");
            True(On("BrainTrans/BrainPageIcon0/HighlightObj") && On(Ic(2000)));
        }

        // The lobby lists the level's loot; one opens the workshop based on it; with no loot the list is empty.
        [Fact]
        public void LobbyLootOpensTheWorkshopBasedOnIt()
        {
            P = Game.NewRun();
            P.LevelUpSkillNodeSelectChance = 2;
            Game.Key("Escape");
            MapSceneManager.Instance.EndBattle(true);
            Game.Frames(70);
            var loot = P.LevelLooted[0];
            PointerHost.Click(EngineHost.Find("General/UILobby/LootedTrans/Looted_" + loot.ID));
            Game.Frames(2);
            Same(loot, W.transform.Find("BasedOnSkillNodeObj/SkillNodeIcon_" + loot.ID).GetComponent<SkillNodeIcon>().SkillNode);
            True(On("BasedOnSkillNodeObj/SkillNodeIcon_" + loot.ID + "/SelObj"));
            // With the loot list cleared, leaving the workshop and lobby rebuilds the looted list
            // with no entries.
            P.LevelLooted.Clear();
            Game.Key("Escape");
            Game.Key("Escape");
            Equal(0, EngineHost.Find("General/UILobby/LootedTrans").transform.childCount);
        }

        [Fact]
        public void FailedDropsShowTheirTips()
        {
            Open(3000, 2000);
            // 3000 cannot go in 3001's slot, which should show the not-compatible tip.
            Drag(Iv(3000), Map + "Slot_3001_0");
            Equal("These organs are not compatible.", TipText);
            // Dropping 2001 onto its own child 3001 is refused by the workshop.
            Drag(Ic(2001), Ic(3001));
            Equal("A node cannot be connected to its own child.", TipText);
            // Filling the chain under 3200 in 2100's slot brings the first brain to its limit. The
            // page click refreshes the map before the refused drop.
            WorkshopRuleTests.Fill(P, Kid(B, 1, 0));
            Click("BrainTrans/BrainPageIcon0");
            Drag(Iv(3000), Map + "Slot_2001_1");
            Equal("Node limit exceeded.", TipText);
            Contains("BrainPageIcon0 [state limit]", Game.Screen);
        }

        [Fact]
        public void RecycleByButtonKeyAndPadGivesCellsShownInWorkshopAndHud()
        {
            Open(3000);
            Click(Iv(3000));
            // Selecting an inventory node shows its recycle value in the keyboard tip before
            // anything is recycled.
            Equal("2", F(Tip + "KB_Recycle/Num").GetComponent<Text>().text);
            Click("RecycleBtn");
            Equal(2, P.Cell);
            Contains("CellNumText [\"2\"]", Game.Screen); // the workshop's; the HUD's is hidden on the training map
            Contains("RecycleAniNumText [\"2\"]", Game.Screen);
            Click(Ic(3100));
            Game.Key("R");
            // Recycling 3100 with R adds 3, taking the total from 2 to 5, and leaves slot 2000_1
            // empty and visible.
            Equal(5, P.Cell);
            True(Kid(B, 0, 1).IsEmpty() && On(Map + "Slot_2000_1"));
            StickTo(Ic(3001));
            Pad("buttonWest");
            // The pad's West tap recycles 3001 for another 3, making 8.
            Equal(8, P.Cell);
            StickTo(Ic(2000));
            InputHost.Hold("pad.buttonWest");
            Game.Frames(40);
            // After 40 frames the hold fill is partly done, so a hold that is too short does not
            // recycle.
            InRange(F(Tip + "GP_Recycle/FillImg").GetComponent<Image>().fillAmount, 0.3f, 0.9f);
            // The full hold recycles 2000 together with its subtree, adding 10 cells.
            Long("pad.buttonWest", 80);
            Equal(18, P.Cell); // 2000 with 3000, 2300 and 3201
            True(Kid(B, 0).IsEmpty());
        }

        [Fact]
        public void GroupDetachedToComponentInventoryIsInstalledAgain()
        {
            Open();
            var t = Kid(B, 2);
            InputHost.Hold("LeftShift");
            // With Shift held, the drop into the component area takes 2001 with its children as
            // one group.
            Drag(Ic(2001), "DisconnetcAreaSet/DisconnectComponentArea");
            InputHost.Release("LeftShift");
            Same(t, P.SkillNodeComponentInventory.Single());
            True(Kid(B, 2).IsEmpty() && On("InventoryComponentBtn/NewComponentTipObj"));
            Click("InventoryComponentBtn");
            // Opening the component inventory clears both the marker and the player's
            // NewComponentTip flag.
            True(On(Comp + "NodeComponentUnit_2001") && !On("InventoryComponentBtn/NewComponentTipObj") && !P.NewComponentTip);
            // Installing the group in the brain's slot 2 puts back the same node object, with 3001
            // still under it.
            Drag(Comp + "NodeComponentUnit_2001", Map + "Slot_1000_2");
            Same(t, Kid(B, 2));
            Equal(3001, Kid(t, 0).ID);
        }

        [Fact]
        public void GamepadInstallsFromInventoryAndReplacesFromMap()
        {
            Open(3000, 2000);
            Pad("leftShoulder");
            // The panel sorts the node that fits under the cursor first, so 2000 is selected
            // before 3000.
            True(On("PanelUnselectMask") && On(Iv(2000) + "/SelObj")); // sorted: fits the node under the cursor
            Pad("dpad.right");
            True(On(Iv(3000) + "/SelObj") && !On(Iv(2000) + "/SelObj"));
            Pad("buttonSouth");
            StickTo(Map + "Slot_2001_1");
            // The first South picks up the selected node and the second installs it in the slot
            // under the cursor. Selection then returns to 2000.
            Pad("buttonSouth");
            Equal(3000, Kid(B, 2, 1).ID);
            True(On(Iv(2000) + "/SelObj"));
            Pad("buttonEast");
            StickTo(Ic(2001));
            Pad("buttonSouth");
            // Pressing South twice on 2001 selects it and then replaces it with the held 2000,
            // sending 2001 to the inventory.
            Pad("buttonSouth");
            Equal(2000, Kid(B, 2).ID);
            Equal(2001, P.SkillNodeInventory.Single().ID);
            // With nothing selected, East closes the workshop.
            Pad("buttonEast");
            False(On(""));
        }

        [Fact]
        public void SelectingColoursTheMapAndSortsTheInventory()
        {
            Open(3000, 2000);
            Click(Ic(2001));
            // Selecting a map node marks the others as compatible or not, and sorts the fitting
            // inventory node to index 0.
            True(On(Ic(2001) + "/SelObj") && On(Ic(2000) + "/CompatibleObj") && On(Ic(3000) + "/NotCompatibleObj"));
            Equal(2000, P.SkillNodeInventory[0].ID);
            InputHost.Hold("LeftShift");
            Game.Frames(1);
            Click(Ic(2000));
            InputHost.Release("LeftShift");
            // With Shift held, the click selects 2000's whole group, and the tips switch from
            // group operations to recycling.
            True(On(Map + "MapComponentSelectFrame") && On(Tip + "KB_Recycle") && !On(Tip + "KB_GroupOp"));
            Click(Map + "Slot_2001_1");
            True(On(Map + "Slot_2001_1/SelObj") && On(Iv(3000) + "/CompatibleObj") && On(Iv(2000) + "/NotCompatibleObj"));
            Equal(3000, P.SkillNodeInventory[0].ID);
            Click(Iv(2000));
            // Selecting an inventory node marks the slots where it cannot go and the nodes it
            // could replace.
            True(On(Map + "Slot_2001_1/NotAvailableObj") && On(Ic(2001) + "/CompatibleObj"));
            Click(Map + "BrainUnit");
            True(On(Map + "BrainUnit/SelObj") && !On(Iv(2000) + "/SelObj"));
        }

        [Fact]
        public void MapNodesMoveReplaceAndDetachByDrag()
        {
            Open(2000);
            var slash = Kid(B, 0, 0);
            // Moving 3000 into another slot keeps the same node object.
            Drag(Ic(3000), Map + "Slot_2001_1");
            Same(slash, Kid(B, 2, 1));
            Equal(2300, P.SkillNodeComponentInventory.Single().ID); // its children don't move with it
            // Dropping an inventory node onto 2100 replaces it, and 2100 goes to the inventory.
            Drag(Iv(2000), Ic(2100));
            Equal(2000, Kid(B, 1).ID);
            Contains(P.SkillNodeInventory, n => n.ID == 2100);
            Drag(Ic(3001), "DisconnetcAreaSet/DisconnectOnlyUnitArea");
            True(Kid(B, 2, 0).IsEmpty() && On(Map + "Slot_2001_0"));
            Contains("IntoInventoryAni [state node]", Game.Screen);
        }

        [Fact]
        public void ComponentSplitsIntoNodesAndMenuShowsItsTree()
        {
            Open();
            StickTo(Ic(2000));
            Pad("buttonNorth");
            // A single North press breaks 2000's subtree into separate nodes in the inventory.
            Equal(new[] { 2000, 2300, 3000, 3100, 3201 }, P.SkillNodeInventory.Select(n => n.ID).OrderBy(i => i)); // Y: one by one
            StickTo(Ic(2001));
            // A long North press instead moves 2001's group into the component inventory as one
            // component.
            Long("pad.buttonNorth", 110);
            var head = P.SkillNodeComponentInventory.Single();
            Pad("rightShoulder");
            // RightShoulder opens the component panel, and Start opens a detail view that draws
            // the component's tree.
            Pad("startButton");
            True(EngineHost.Find("General/UINodeComponentDetail/MapTrans/SkillNodeIcon_3001").activeInHierarchy);
            Pad("buttonEast");
            // North on the component splits it, so its head node ends up in the ordinary
            // inventory.
            Pad("buttonNorth");
            Empty(P.SkillNodeComponentInventory);
            Contains(head, P.SkillNodeInventory);
        }

        [Fact]
        public void PagesPanDetailsBrainStatusAndBasedOnNode()
        {
            Open();
            P.AddBrain((BrainNode)SkillNodeFactory.I.CreateNode(1000, 1, 0));
            // Closing and reopening lets the workshop add a page for the brain added while it was
            // open.
            Game.Key("Escape");
            Game.Key("Tab");
            Click("BrainTrans/BrainPageIcon1");
            True(On("BrainTrans/BrainPageIcon1/HighlightObj") && On(Map + "Slot_1000_0") && !On(Ic(2000)));
            Pad("rightTrigger");
            True(On(Ic(2000)));
            var at = W.transform.Find("WorkshopAreaViewTrans/WorkshopAreaTrans").localPosition;
            // Dragging on the drag layer pans the tree, and the position comparison detects the
            // pan.
            Drag("WorkshopAreaViewTrans/MapDragLayer", "BrainTrans/BrainPageIcon0");
            NotEqual(at, W.transform.Find("WorkshopAreaViewTrans/WorkshopAreaTrans").localPosition);
            Game.Key("F");
            True(On("SkillNodeInfoUnit") && On(Tip + "KB_HideDetail"));
            Click(Ic(3100));
            Contains("Chain Lightning", Game.Screen.Split("SkillNodeInfoUnit")[1]);
            // The warning is driven by raising the hub events directly rather than by filling the
            // brain.
            EventHub.I.NotifyBrainUnEffect(B, BrainUnEffectReason.BrainNodeCapacityLimit);
            Contains("Too many nodes: the brain is paralysed.", Game.Screen);
            EventHub.I.NotifyBrainReEffect(B);
            False(On("BrainWarningObj"));
            // ShowUI with a node opens the workshop based on that node, which marks slots where it
            // cannot go as unavailable.
            W.ShowUI(P.AddSkillNode(2000));
            True(On("BasedOnSkillNodeObj/SkillNodeIcon_2000/SelObj") && On(Map + "Slot_2001_1/NotAvailableObj"));
        }
    }
}
