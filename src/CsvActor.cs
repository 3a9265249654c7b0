using System.Collections.Generic;

namespace Dradavio
{
    /// <summary>
    /// Row of Csv/Actor: players, enemies, bosses and the training dummy.
    /// </summary>
    public class CsvActor
    {
        public enum Rank
        {
            Normal,
            Elite,
            Boss,
            Player,
            Dummy,
        }

        public int id;
        public Rank rank;
        public int hp;
        public float move_speed;
        public int damage;
        public float size; // body radius
        public string prefab;
        public int brain_id; // player actors: the brain node they start with
        public List<int> init_nodes = new List<int>(); // player actors: starting skill node ids
        public int shell; // damage absorbed before HP, refilled each battle
        public int cell; // cells the killer's player gains
        public int exp; // experience the killer's player gains
        public float drop; // chance (0..1) to drop a skill node

        public bool IsEliteOrBoss() => rank == Rank.Elite || rank == Rank.Boss;
    }
}
