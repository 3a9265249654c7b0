/*
 * A pooled record that pairs a skill node with a float counter and an interval. The pool creates
 * fresh instances, OnGet zeroes both numbers, and OnRelease drops the node reference.
 */
namespace Dradavio
{
    /// <summary>
    /// One interval timer of a GameObjCount.
    /// </summary>
    public class GameObjNodeCount : IPoolItem
    {
        public class Pool : ObjectPool<GameObjNodeCount>
        {
            protected override GameObjNodeCount CreateNewOne()
            {
                return new GameObjNodeCount();
            }
        }

        public SkillNode intervalNode;
        public float Count;
        public float interval;

        public void OnGet()
        {
            Count = 0;
            interval = 0;
        }

        public void OnRelease()
        {
            intervalNode = null;
        }
    }
}
