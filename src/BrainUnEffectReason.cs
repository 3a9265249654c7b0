namespace Dradavio
{
    // Why a brain does not work (read by the workshop warning).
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
