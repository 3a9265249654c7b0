namespace Dradavio
{
    // Marks a map function that flies to its collector (ActorMagnetEffect).
    public interface IMagnet
    {
    }
}
