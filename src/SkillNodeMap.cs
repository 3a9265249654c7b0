using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// A node tree drawn under one transform for a view other than the workshop (the dragged copy, the
    /// component inventory's entries, the component detail screen).
    /// </summary>
    public class SkillNodeMap : IDrawSkillNodeMap
    {
        public SkillNodeMap(DrawMapMode mode, Transform trans)
        {
            DrawMapMode = mode;
            MapIconPool = new SkillNodeIcon.Pool(trans);
            MapSlotPool = new SkillNodeSlotUnit.Pool(trans);
            MapLinePool = new SkillNodeLineUnit.Pool(trans);
        }

        public DrawMapMode DrawMapMode { get; }
        public BrainNodeUnit BrainNodeUnit => null;
        public List<SkillNodeIcon> SkillNodeIcons { get; } = new List<SkillNodeIcon>();
        public List<SkillNodeSlotUnit> SkillNodeSlotUnits { get; } = new List<SkillNodeSlotUnit>();
        public List<SkillNodeLineUnit> SkillNodeLineUnits { get; } = new List<SkillNodeLineUnit>();
        public SkillNodeIcon.Pool MapIconPool { get; }
        public SkillNodeSlotUnit.Pool MapSlotPool { get; }
        public SkillNodeLineUnit.Pool MapLinePool { get; }
    }
}
