using Swift;

namespace Dradavio
{
    /// <summary>
    /// The run's shared random stream (map and spawn picks), seeded from the run so a logged seed replays it;
    /// a daily challenge takes the day's seed, so every player gets the same game.
    /// </summary>
    public class RandomManager : SingletonObj<RandomManager>
    {
        public static RandomManager Instance => I;

        public SRandom GameRandom { get; private set; } = new SRandom();

        public void RandomGameType(Player player)
        {
            var daily = player.DailyChallenge ? player.DailyChallengeContent : null;
            GameRandom = new SRandom(daily != null ? daily.Seed : player.PlayerGameData.BattleDebuffSeed);
            UnityEngine.Random.InitState(GameRandom.Next());
        }
    }
}
