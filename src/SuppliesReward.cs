namespace Dradavio
{
    // A supplies drop on the map: flies to the player (magnet) and is collected.
    public class SuppliesReward : IMagnet
    {
    }
}
