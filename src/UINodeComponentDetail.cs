using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    // Screen showing one inventory component's whole tree (opened from the workshop with the pad Menu button).
    public class UINodeComponentDetail : UIMain, IDrawSkillNodeMap
    {
        [SerializeField] private RectTransform MapTrans;
        [SerializeField] private Text NameText;
        [SerializeField] private Button CloseBtn;

        private SkillNodeIcon.Pool iconPool;
        private SkillNodeSlotUnit.Pool slotPool;
        private SkillNodeLineUnit.Pool linePool;

        public DrawMapMode DrawMapMode => DrawMapMode.OtherMap;
        public BrainNodeUnit BrainNodeUnit => null;
        public List<SkillNodeIcon> SkillNodeIcons { get; } = new List<SkillNodeIcon>();
        public List<SkillNodeSlotUnit> SkillNodeSlotUnits { get; } = new List<SkillNodeSlotUnit>();
        public List<SkillNodeLineUnit> SkillNodeLineUnits { get; } = new List<SkillNodeLineUnit>();
        public SkillNodeIcon.Pool MapIconPool => iconPool ??= new SkillNodeIcon.Pool(MapTrans);
        public SkillNodeSlotUnit.Pool MapSlotPool => slotPool ??= new SkillNodeSlotUnit.Pool(MapTrans);
        public SkillNodeLineUnit.Pool MapLinePool => linePool ??= new SkillNodeLineUnit.Pool(MapTrans);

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
            this.DrawSkillNodeMap(node, false, out _, out _, out _);
        }
    }
}
