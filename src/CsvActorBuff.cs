namespace Dradavio
{
    /// <summary>
    /// Row of Csv/ActorBuff: what a buff does to its owner and which effect it shows.
    /// </summary>
    public class CsvActorBuff
    {
        public int id;
        public string name;
        public EnumBuffType buff_type;
        public string buff_effect; // CsvActorEffect.name, "" for none
        public bool close_buff_ani;
        public int max_layer;
        public float value; // per layer: damage per tick, speed scale, heal ...
        public float interval; // tick seconds, 0 for none
        public bool slow; // an abnormal buff that slows its owner by value (MoveSpeedDown)
    }
}
