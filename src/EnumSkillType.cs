namespace Dradavio
{
    /// <summary>
    /// The skill-node table's entry column (effect placement).
    /// </summary>
    public enum EnumSkillType
    {
        FXTabel_Target = 0,
        FXTabel_SelfCenter = 1,
        FXTabel_BetweenTwoPointsFan = 2
    }
}
