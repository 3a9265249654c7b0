namespace Dradavio
{
    // Run settings of the current game.
    public class PlayerGameData
    {
        public Difficulty Difficulty { get; set; } = Difficulty.Easy;
        public int BattleDebuffSeed { get; set; }
    }
}
