using System.Collections.Generic;

namespace Dradavio
{
    // Row of Csv/Actor: players, enemies, bosses and the training dummy.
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
        public string name;
        public Rank rank;
        public int hp;
        public float move_speed;
        public int damage;
        public float size; // body radius
        public string prefab;
        public int brain_id; // player actors: the brain node they start with
        public List<int> init_nodes = new List<int>(); // player actors: starting skill node ids

        public bool IsEliteOrBoss() => rank == Rank.Elite || rank == Rank.Boss;
    }
}
