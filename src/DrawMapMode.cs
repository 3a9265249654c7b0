namespace Dradavio
{
    // MainMap must stay 0: UISkillWorkshop.DrawMapMode is never assigned.
    public enum DrawMapMode
    {
        MainMap = 0,
        OtherMap,
        ComponentInventory,
        Drag,
    }
}
