namespace Dradavio
{
    /// <summary>
    /// The device family used last (CustomInputManager.CurInputMode); the mouse counts as Keyboard.
    /// </summary>
    public enum InputMode
    {
        Keyboard,
        Gamepad,
    }
}
