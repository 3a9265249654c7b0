namespace Dradavio
{
    // Callbacks a pool makes when it hands an item out and when it takes it back.
    public interface IPoolItem
    {
        void OnGet();
        void OnRelease();
    }
}
