namespace Dradavio
{
    /// <summary>
    /// A supplies drop on the map: flies to the player (magnet) and is collected.
    /// </summary>
    public class SuppliesReward : IMagnet
    {
    }
}
