namespace Dradavio
{
    public enum MapMode
    {
        Normal,
        Boss,
        Train,
    }
}
