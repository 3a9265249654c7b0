namespace Dradavio
{
    /// <summary>
    /// Row of Csv/Achievement: granted at a run's end when the run met cond/cond_value; unlock_type/unlock_id name
    /// what it unlocks (GameDataManager.GrantAchievements).
    /// </summary>
    public class CsvAchievement
    {
        public int id;
        public string unlock_type; // Difficulty, Character, Organ, EndlessDifficulty, FunMode, DailyChallenge, ReservePoint
        public int unlock_id;
        public string cond; // Clear (cond_value: the difficulty cleared), Boss / Kill (bosses / enemies killed in the run)
        public int cond_value;
        private string descKey;
        public string desc { get => descKey.Localize(); set => descKey = value; }
    }
}
