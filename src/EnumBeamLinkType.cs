/*
 * Eight link kinds numbered 0 to 7; None is the default.
 */
namespace Dradavio
{
    public enum EnumBeamLinkType
    {
        None,
        Summon,
        DamageMove,
        Buff,
        DeBuff,
        BossOrEditorElite,
        Supplies,
        HealthEnemy
    }
}
