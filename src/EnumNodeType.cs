namespace Dradavio
{
    /// <summary>
    /// The skill-node table's node_type column; the factory picks the node class by it.
    /// </summary>
    public enum EnumNodeType
    {
        None = 0,
        Brain = 1,
        Trigger = 2,
        DiffuseTrigger = 3,
        Aura = 4,
        Beam = 5,
        Buff = 6,
        Melee = 7,
        Summon = 8,
        EventTrigger = 9,
        Ray = 10,
        Supplies = 11
    }
}
