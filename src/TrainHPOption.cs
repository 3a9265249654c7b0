namespace Dradavio
{
    /// <summary>
    /// Training dummy HP; VHight (spelled so) is the default GameData sets.
    /// </summary>
    public enum TrainHPOption
    {
        Low,
        Middle,
        High,
        VHight,
    }
}
