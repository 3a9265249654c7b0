namespace Dradavio
{
    /// <summary>
    /// Callbacks a pool makes when it hands an item out and when it takes it back.
    /// </summary>
    public interface IPoolItem
    {
        void OnGet();
        void OnRelease();
    }
}
