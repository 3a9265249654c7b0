namespace Dradavio
{
    // A helpful buff (goes on allies).
    public class GainBuff : ActorBuff
    {
    }
}
