namespace Dradavio
{
    /// <summary>
    /// How well a node fits the current selection; None marks the dragged node itself (same look as Default).
    /// </summary>
    public enum CompatibleState
    {
        Default,
        None = Default,
        Compatible,
        PartlyCompatible,
        NotCompatible,
    }
}
