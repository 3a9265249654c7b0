namespace Dradavio
{
    // The device family used last (CustomInputManager.CurInputMode); the mouse counts as Keyboard.
    public enum InputMode
    {
        Keyboard,
        Gamepad,
    }
}
