namespace Dradavio
{
    /// <summary>
    /// The game's Swift core: holds the Swift components (managers); GameCore.I.Get&lt;T&gt;() finds one.
    /// </summary>
    public class GameCore : Swift.Core
    {
        public static GameCore I { get; private set; }

        public GameCore()
        {
            I = this;
        }
    }
}
