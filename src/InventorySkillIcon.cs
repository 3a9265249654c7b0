/*
 * Shows one skill icon with a highlight, hides the whole object when given no skill, and passes
 * itself to Action_OnClickIconBtn on click.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class InventorySkillIcon : UIContent
    {
        [SerializeField]
        Image IconImg;
        [SerializeField]
        GameObject HighlightObj;
        [SerializeField]
        Button IconBtn;
        [SerializeField]
        Animator Ani;

        public Action<InventorySkillIcon> Action_OnClickIconBtn;

        protected override void Awake()
        {
            base.Awake();

            OpManagerExt.AddClickOp(IconBtn, OnClickIconBtn, true);
        }

        public void SetSkill(MapActorSkill skill)
        {
            // A null skill hides the icon and skips loading.
            if(skill == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            // The image stays hidden until the loader's callback supplies a sprite, so the sprite
            // of an earlier skill is not shown in the meantime.
            IconImg.gameObject.SetActive(false);
            AssetManager.LoadSkillIconAsync(skill, gameObject, (s) =>
            {
                IconImg.gameObject.SetActive(true);
                IconImg.sprite = s;
            });
        }

        public void SetHighlight(bool b)
        {
            // An icon that is inactive in the hierarchy ignores the call, so that highlight value
            // is not applied when the icon is shown later.
            if(!gameObject.activeInHierarchy)
                return;
            
            HighlightObj.SetActive(b);
            Ani.SetBool("highlight", b);
        }

        void OnClickIconBtn()
        {
            Action_OnClickIconBtn?.Invoke(this);
        }
    }
}
