using Swift;

namespace Dradavio
{
    // The run's shared random stream (map and spawn picks), seeded from the run so a logged seed replays it.
    public class RandomManager : SingletonObj<RandomManager>
    {
        public static RandomManager Instance => I;

        public SRandom GameRandom { get; private set; } = new SRandom();

        public void RandomGameType(Player player)
        {
            GameRandom = new SRandom(player.PlayerGameData.BattleDebuffSeed);
            UnityEngine.Random.InitState(GameRandom.Next());
        }
    }
}
