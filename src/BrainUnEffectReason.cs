namespace Dradavio
{
    /// <summary>
    /// Why a brain does not work (read by the workshop warning).
    /// </summary>
    public enum BrainUnEffectReason
    {
        NormalEffect,
        DiffNodeConnecttLimitBrainEffect,
        DiffOrganCountLimitBrainEffect,
        OnlyMaxNodeBrainCanEffect,
        HeartCountLimitBrainEffect,
        BrainNodeCapacityLimit
    }
}
