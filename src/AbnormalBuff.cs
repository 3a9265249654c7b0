namespace Dradavio
{
    // A harmful buff (goes on enemies).
    public class AbnormalBuff : ActorBuff
    {
    }
}
