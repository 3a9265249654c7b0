/*
 * Holds two running HP sums for pooled reuse: the normal one and the one named DelayCirtHpSum.
 * OnRelease zeroes both so the next user starts from zero. Its pool sets initialStack to true with
 * an initial capacity of 200.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
public class ActorHpEffectData : IPoolItemWithInitialCapacity
{
    public int DelayNormalHpSum;
    public int DelayCirtHpSum;

    public void OnGet()
    {
    }

    public void OnRelease()
    {
        DelayNormalHpSum = 0;
        DelayCirtHpSum = 0;
    }

    public void OnInitialCreate()
    {
    }

    public class Pool : ObjectPool<ActorHpEffectData>
    {
        protected override bool initialStack => true;
        protected override int initialCapacity => 200;

        protected override ActorHpEffectData CreateNewOne()
        {
            return new ActorHpEffectData();
        }
    }
}
}
