namespace Dradavio
{
    /// <summary>
    /// Marks a map function that flies to its collector (ActorMagnetEffect).
    /// </summary>
    public interface IMagnet
    {
    }
}
