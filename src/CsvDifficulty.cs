namespace Dradavio
{
    /// <summary>
    /// Row of Csv/Difficulty. Rule: id == (int)difficulty (the UI keys endless unlocks by id, the run by the enum).
    /// </summary>
    public class CsvDifficulty
    {
        public int id;
        public Difficulty difficulty;
        public bool can_select;
        public bool need_unlock;
        public int unlock_by; // achievement id shown as the unlock hint
        private string nameKey;
        private string descKey;
        public string name { get => nameKey.Localize(); set => nameKey = value; }
        public string desc { get => descKey.Localize(); set => descKey = value; }
    }
}
