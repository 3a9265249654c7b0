namespace Dradavio
{
    // Summons an organ that follows its owner (OrganObj); the summon itself comes with the battle.
    public class SummonEffectNode : SkillNode
    {
    }
}
