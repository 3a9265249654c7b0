namespace Dradavio
{
    // The room the battle is in.
    public class MapRoomsManager : SingletonObj<MapRoomsManager>
    {
        public MapRoomData CurMapRoomData { get; set; }
    }
}
