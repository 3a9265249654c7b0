namespace Dradavio
{
    // A pool item that the pool may create ahead of use (initialStack); OnInitialCreate runs once per prewarmed item.
    public interface IPoolItemWithInitialCapacity : IPoolItem
    {
        void OnInitialCreate();
    }
}
