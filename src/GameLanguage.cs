namespace Dradavio
{
    /// <summary>
    /// Order is the settings selector's order and the saved value (SyncEnum).
    /// </summary>
    public enum GameLanguage
    {
        Chinese_Simplified,
        Chinese_Traditional,
        English,
        Germany,
        Japanese,
        Russian,
        Spanish,
        Portuguese,
    }
}
