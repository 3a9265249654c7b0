namespace Dradavio
{
    /// <summary>
    /// Run settings of the current game.
    /// </summary>
    public class PlayerGameData
    {
        public Difficulty Difficulty { get; set; } = Difficulty.Easy;
        public int BattleDebuffSeed { get; set; }
    }
}
