using System;
using Swift;

namespace Dradavio
{
    /// <summary>
    /// Stats from a skill-node row: the table value; the link range is raised 5% per node level.
    /// </summary>
    public static class SkillNodeCsvEx
    {
        static float LevelScale(SkillNode node) => 1f + 0.05f * Math.Max(0, node.LevelCount);

        public static float GetMaxLinkRange(SkillNode node, SRandom srand)
        {
            return node.CsvSkillNode.link_range * LevelScale(node);
        }

        public static int GetMaxLayer(this CsvSkillNode csv, SkillNode node, SRandom srand)
        {
            return Math.Max(1, csv.max_layer);
        }

        public static float GetFanAngle(this CsvSkillNode csv, SkillNode node, SRandom srand)
        {
            return csv.fan_angle;
        }
    }
}
