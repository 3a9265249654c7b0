/*
 * Shows a skill node on a panel: ShowUI writes the node's name to NameText and draws its map into
 * MapTrans through one SkillNodeMap, while the close button, Escape and the workshop B hotkey all
 * close the panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    /// <summary>
    /// Screen showing one inventory component's whole tree (opened from the workshop with the pad Menu button).
    /// </summary>
    public class UINodeComponentDetail : UIMain
    {
        [SerializeField] private RectTransform MapTrans;
        [SerializeField] private Text NameText;
        [SerializeField] private Button CloseBtn;

        private SkillNodeMap map;

        /// <summary>
        /// Built on first access, so every later ShowUI call redraws into the same map instead of
        /// creating a new one.
        /// </summary>
        private SkillNodeMap Map => map ??= new SkillNodeMap(DrawMapMode.OtherMap, MapTrans);

        protected override void Awake()
        {
            base.Awake();
            CloseBtn.AddClickOp(CloseUI);
            AddHotkeyButtonOp(HotkeyDefine.Escape, CloseUI, true);
            AddHotkeyButtonOp(HotkeyDefine.SkillWorkShopB, CloseUI, true);
        }

        public void ShowUI(SkillNode node)
        {
            NameText.text = SkillNodeIcon.NodeName(node);
            Map.DrawSkillNodeMap(node, false, out _, out _, out _);
        }
    }
}
