namespace Dradavio
{
    /// <summary>
    /// The first member is the first-launch default (GameData.Init leaves the field unset).
    /// </summary>
    public enum GameResolution
    {
        FullScreen,
        W960_H540,
        W1280_H720,
        W1600_H900,
        W1920_H1080,
    }
}
