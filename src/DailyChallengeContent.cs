namespace Dradavio
{
    /// <summary>
    /// One day's challenge as the daily-challenge server sends it (JSON with these field names).
    /// </summary>
    public class DailyChallengeContent
    {
        public string Date;
        public int Seed;
        public int CharacterID;
        public int DailySkill; // skill node id every run of the day starts with, 0 for none
    }
}
