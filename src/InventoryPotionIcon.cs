/*
 * Displays one inventory potion as an icon, a red or blue light and a stack count, and reports
 * clicks by passing itself to Action_OnClickIconBtn. SetPotion fills the display from the potion
 * table entry for an id. SetHighlight drives the animator and the light's opacity. Both methods
 * read the shared isRed and highlight fields, so the light stays consistent whichever of them runs
 * last.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Dradavio
{
    public class InventoryPotionIcon : UIContent
    {
        [SerializeField]
        Animator Ani;
        [SerializeField]
        Image RedLightObj;
        [SerializeField]
        Image BlueLightObj;
        [SerializeField]
        Image IconImg;
        [SerializeField]
        Text RedLayerText;
        [SerializeField]
        Text BlueLayerText;
        [SerializeField]
        Button IconBtn;

        bool isRed;
        bool highlight;

        public Action<InventoryPotionIcon> Action_OnClickIconBtn;

        protected override void Awake()
        {
            base.Awake();

            OpManagerExt.AddClickOp(IconBtn, OnClickIconBtn, true);
        }

        public Potion Potion { get; private set; }

        public void SetPotion(Potion potion)
        {
            // The id overload sets Potion to null, so Potion is assigned only after that overload
            // returns.
            SetPotion(potion.Csv.tid, potion.Count);
            this.Potion = potion;
        }

        public void SetPotion(int id, int count)
        {
            Potion = null;
            var csv = CsvManager.Instance.GetCsvPotion(id);
            isRed = csv.type == PotionType.Red;
            // The sprite is set only when the loader invokes this callback.
            AssetManager.LoadPotionIconAsync(csv.icon, gameObject, (s) =>
            {
                IconImg.sprite = s;
            });

            // Only the light that matches the potion's colour is shown: full white when
            // highlighted, 0.4 alpha otherwise.
            RedLightObj.gameObject.SetActive(isRed);
            BlueLightObj.gameObject.SetActive(!isRed);
            (isRed ? RedLightObj : BlueLightObj).color = highlight ? Color.white : new Color(1, 1, 1, 0.4f);

            // The count text appears only for stacks above one; a count of 1 hides it, and a count
            // of 3 shows "3".
            RedLayerText.gameObject.SetActive(isRed);
            BlueLayerText.gameObject.SetActive(!isRed);
            (isRed ? RedLayerText : BlueLayerText).gameObject.SetActive(count > 1);
            (isRed ? RedLayerText : BlueLayerText).text = count.ToString();
        }

        public void SetHighlight(bool b)
        {
            highlight = b;
            Ani.SetBool("highlight", b);
            (isRed ? RedLightObj : BlueLightObj).color = highlight ? Color.white : new Color(1, 1, 1, 0.4f);
        }

        void OnClickIconBtn()
        {
            Action_OnClickIconBtn?.Invoke(this);
        }
    }
}
