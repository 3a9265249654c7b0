using System.Collections.Generic;

namespace Dradavio
{
    /// <summary>
    /// A view that UISkillWorkshopUtils.DrawSkillNodeMap can draw a node tree into.
    /// </summary>
    public interface IDrawSkillNodeMap
    {
        DrawMapMode DrawMapMode { get; }
        BrainNodeUnit BrainNodeUnit { get; }
        List<SkillNodeIcon> SkillNodeIcons { get; }
        List<SkillNodeSlotUnit> SkillNodeSlotUnits { get; }
        List<SkillNodeLineUnit> SkillNodeLineUnits { get; }
        SkillNodeIcon.Pool MapIconPool { get; }
        SkillNodeSlotUnit.Pool MapSlotPool { get; }
        SkillNodeLineUnit.Pool MapLinePool { get; }
    }
}
