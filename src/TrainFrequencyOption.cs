namespace Dradavio
{
    // How often the training map respawns its dummies; the first member is the default.
    public enum TrainFrequencyOption
    {
        Normal,
        Low,
        High,
    }
}
