/*
 * Shows either a skill or a potion as an item icon and plays or stops an idle animation. Unlike
 * the inventory icons, it loads the potion sprite through a direct return value and has no click
 * handling.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class ItemIcon : UIContent
    {
        [SerializeField]
        Image SkillBgImg;
        [SerializeField]
        Image RedPotionBgImg;
        [SerializeField]
        Image BluePotionBgImg;
        [SerializeField]
        Image IconImg;
        [SerializeField]
        Animation Ani;

        public MapActorSkill Skill { get; private set; }
        public Potion Potion { get; private set; }
        public ItemType ItemType = ItemType.NULL;

        public void SetSkill(MapActorSkill skill)
        {
            // For a skill, only the skill background is shown and the icon image is hidden. Potion
            // keeps whatever value it had before.
            Skill = skill;
            IconImg.gameObject.SetActive(false);
            SkillBgImg.gameObject.SetActive(true);
            RedPotionBgImg.gameObject.SetActive(false);
            BluePotionBgImg.gameObject.SetActive(false);
        }

        public void SetPotion(Potion potion)
        {
            Potion = potion;
            // Requires a non-null potion, because its Csv entry is read both for the sprite and
            // for choosing the red or blue background.
            IconImg.sprite = AssetManager.LoadPotionIcon(Potion.Csv.icon, gameObject);
            IconImg.gameObject.SetActive(true);
            SkillBgImg.gameObject.SetActive(false);
            RedPotionBgImg.gameObject.SetActive(Potion.Csv.type == PotionType.Red);
            BluePotionBgImg.gameObject.SetActive(Potion.Csv.type == PotionType.Blue);
        }

        public void PlayIdle(bool b)
        {
            if(b)
                Ani.Play();
            else
            {
                // Stopping also moves the animated object back to its local origin, so it does not
                // stay at whatever offset the animation had reached.
                Ani.gameObject.transform.localPosition = Vector3.zero;
                Ani.Stop();
            }
        }
    }
}
