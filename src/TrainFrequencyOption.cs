namespace Dradavio
{
    /// <summary>
    /// How often the training map respawns its dummies; the first member is the default.
    /// </summary>
    public enum TrainFrequencyOption
    {
        Normal,
        Low,
        High,
    }
}
