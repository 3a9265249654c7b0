namespace Dradavio
{
    /// <summary>
    /// Row of Csv/ActorEffect, keyed by name (also the unit prefab name).
    /// </summary>
    public class CsvActorEffect
    {
        public string name;
        public float extra_count_perunit;
        public int idle_new_animation;
        public float idleLenth;
    }
}
