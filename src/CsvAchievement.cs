namespace Dradavio
{
    // Row of Csv/Achievement. unlock_type/unlock_id name what reaching it unlocks (nothing grants achievements yet).
    public class CsvAchievement
    {
        public int id;
        public string unlock_type; // Difficulty, Character, Organ, EndlessDifficulty, FunMode, DailyChallenge, ReservePoint
        public int unlock_id;
        private string nameKey;
        private string descKey;
        public string name { get => nameKey.Localize(); set => nameKey = value; }
        public string desc { get => descKey.Localize(); set => descKey = value; }
    }
}
