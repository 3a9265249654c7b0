namespace Dradavio
{
    /// <summary>
    /// The room the battle is in.
    /// </summary>
    public class MapRoomsManager : SingletonObj<MapRoomsManager>
    {
        public MapRoomData CurMapRoomData { get; set; }
    }
}
