/*
 * Loads single inventory icon prefabs without a battle and checks how their setters switch child
 * objects, texts, alpha and animator flags. Icon starts the game, instantiates the prefab named
 * after the component type and waits a frame so the prefab can initialise. On and Part look
 * children up by name; a missing name throws a NullReferenceException.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Dradavio.Tests
{
    public class InventoryIconTests
    {
        static T Icon<T>() where T : Component
        {
            Game.Start();
            var icon = Object.Instantiate(AssetManager.LoadUIPrefabs<T>(typeof(T).Name, false, null));
            Game.Frames(1);
            return icon;
        }

        static bool On(Component icon, string part) => icon.transform.Find(part).gameObject.activeSelf;

        static T Part<T>(Component icon, string part) => icon.transform.Find(part).GetComponent<T>();

        [Fact]
        public void PotionIconGlowCountHighlightAndClick()
        {
            var icon = Icon<InventoryPotionIcon>();
            InventoryPotionIcon clicked = null;
            icon.Action_OnClickIconBtn = i => clicked = i;
            icon.SetPotion(new Potion(CsvManager.Instance.GetCsvPotion(2), 3));
            // Potion 2 with a count of 3 lights the blue glow at alpha 0.4 and shows 3 in the blue
            // count.
            Assert.Equal((true, false, "3", 0.4f), (On(icon, "BlueLightObj"), On(icon, "RedLightObj"), Part<Text>(icon, "BlueLayerText").text, Part<Image>(icon, "BlueLightObj").color.a));
            icon.SetPotion(1, 1);
            Assert.Equal((true, false), (On(icon, "RedLightObj"), On(icon, "RedLayerText")));
            // Highlighting sets the animator flag and brings the light to full alpha, which stays
            // full after switching back to the blue glow.
            icon.SetHighlight(true);
            Assert.Equal((true, 1f), (Part<Animator>(icon, "Ani").GetBool("highlight"), Part<Image>(icon, "RedLightObj").color.a));
            icon.SetPotion(2, 1);
            Assert.Equal(1f, Part<Image>(icon, "BlueLightObj").color.a);
            PointerHost.Click(icon.transform.Find("IconBtn").gameObject);
            Assert.Same(icon, clicked);
        }

        [Fact]
        public void SkillIconHidesEmptySlotAndHighlightsOnlyWhenShown()
        {
            var icon = Icon<InventorySkillIcon>();
            // A null skill hides the whole icon, and a later highlight leaves the animator flag
            // off.
            icon.SetSkill(null);
            icon.SetHighlight(true);
            Assert.False(icon.gameObject.activeSelf || Part<Animator>(icon, "Ani").GetBool("highlight"));
            icon.SetSkill(new MapActorSkill { ID = 1, Icon = "slash" });
            icon.SetHighlight(true);
            Assert.Equal(("slash", true), (Part<Image>(icon, "IconImg").sprite.name, Part<Animator>(icon, "Ani").GetBool("highlight")));
        }

        [Fact]
        public void ItemIconBackgroundFollowsSkillOrPotion()
        {
            var icon = Icon<ItemIcon>();
            icon.SetSkill(new MapActorSkill { ID = 1, Icon = "slash" });
            Assert.Equal((true, false), (On(icon, "SkillBgImg"), On(icon, "IconImg")));
            // Potion 1 swaps the skill background for the red potion one and shows the potion_red
            // sprite.
            icon.SetPotion(new Potion(CsvManager.Instance.GetCsvPotion(1), 1));
            Assert.Equal((false, true, false, true), (On(icon, "SkillBgImg"), On(icon, "RedPotionBgImg"), On(icon, "BluePotionBgImg"), On(icon, "IconImg")));
            Assert.Equal("potion_red", Part<Image>(icon, "IconImg").sprite.name);
            var ani = icon.transform.Find("Ani");
            // PlayIdle(false) puts the Ani child back at zero, even after it was moved by hand.
            icon.PlayIdle(true);
            ani.localPosition = new Vector3(0, 5, 0);
            icon.PlayIdle(false);
            Assert.Equal(Vector3.zero, ani.localPosition);
        }
    }
}
