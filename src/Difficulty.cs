namespace Dradavio
{
    /// <summary>
    /// Values are the ids of the difficulty table (also save keys and map scene ids).
    /// </summary>
    public enum Difficulty
    {
        Easy = 1,
        Normal = 2,
        Daily = 4
    }
}
