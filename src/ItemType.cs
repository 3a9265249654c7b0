namespace Dradavio
{
    public enum ItemType
    {
        NULL,
        Skill,
        Potion
    }
}
