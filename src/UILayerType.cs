namespace Dradavio
{
    // One canvas root per layer; later layers draw above earlier ones. Top holds the short tips.
    public enum UILayerType
    {
        General,
        Top,
    }
}
