namespace Dradavio
{
    /// <summary>
    /// MainMap must stay 0: UISkillWorkshop.DrawMapMode is never assigned.
    /// </summary>
    public enum DrawMapMode
    {
        MainMap = 0,
        OtherMap,
        ComponentInventory,
        Drag,
    }
}
