/*
 * Broad node kinds; each Trigger ancestor past the first weakens damage 25%.
 */
namespace Dradavio
{
    public enum SkillBigNodeType
    {
        Brain,
        Trigger,
        Effect
    }
}
