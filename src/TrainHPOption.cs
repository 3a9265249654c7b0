namespace Dradavio
{
    // Training dummy HP; VHight (spelled so) is the default GameData sets.
    public enum TrainHPOption
    {
        Low,
        Middle,
        High,
        VHight,
    }
}
