namespace Dradavio
{
    /// <summary>
    /// One canvas root per layer; later layers draw above earlier ones. Top holds the short tips.
    /// </summary>
    public enum UILayerType
    {
        General,
        Top,
    }
}
