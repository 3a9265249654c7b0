namespace Dradavio
{
    // A slow.
    public class MoveSpeedDown : AbnormalBuff
    {
    }
}
