namespace Dradavio
{
    public static class ParameterCal
    {
        /// <summary>
        /// Power loss of a node by its generation: every trigger on the way from the brain after the
        /// first costs 25%. Below 0 means the node is weakened (the workshop then shows tutorial 7).
        /// </summary>
        public static float GetSkillNodeAttenuation(SkillNode node, Player player)
        {
            int generation = 0;
            for (var n = node; n != null; n = n.ParentNode)
            {
                if (n.SkillBigNodeType == SkillBigNodeType.Trigger) generation++;
            }
            return generation <= 1 ? 0 : -0.25f * (generation - 1);
        }
    }
}
