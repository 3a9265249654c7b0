namespace Dradavio
{
    /// <summary>
    /// A pool item that the pool may create ahead of use (initialStack); OnInitialCreate runs once per prewarmed item.
    /// </summary>
    public interface IPoolItemWithInitialCapacity : IPoolItem
    {
        void OnInitialCreate();
    }
}
