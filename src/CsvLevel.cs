using System.Collections.Generic;

namespace Dradavio
{
    /// <summary>
    /// Row of Csv/Level: one battle; a run plays the non-training levels of its difficulty in index order.
    /// </summary>
    public class CsvLevel
    {
        public int id;
        public int index;
        /// <summary>
        /// The difficulty whose runs play it (Daily has levels of its own); empty for training.
        /// </summary>
        public Difficulty difficulty;
        public MapMode map_mode;
        public float duration; // milliseconds
        public List<int> enemies = new List<int>(); // actor ids of one wave (training: the dummies)
        public int boss; // actor id, 0 for none
        public float spawn_interval; // seconds between waves (the first comes at the start)
        public float boss_time; // seconds into the level when the boss wave comes
    }
}
