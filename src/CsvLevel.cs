using System.Collections.Generic;

namespace Dradavio
{
    // Row of Csv/Level: one battle; a run plays the non-training levels in index order (any difficulty).
    public class CsvLevel
    {
        public int id;
        public int index;
        public MapMode map_mode;
        public float duration; // milliseconds
        public List<int> enemies = new List<int>(); // actor ids spawned in waves
        public int boss; // actor id, 0 for none
        public float spawn_interval; // seconds between waves
    }
}
