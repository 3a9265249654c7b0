namespace Dradavio
{
    /// <summary>
    /// The first member is the first-launch default (GameData.Init leaves the field unset).
    /// </summary>
    public enum GameFps
    {
        VSyncON,
        FPS30,
        FPS60,
        FPS100,
    }
}
