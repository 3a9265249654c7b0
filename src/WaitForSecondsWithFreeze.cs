using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// Pooled coroutine wait that does not count time while GameDriver.I.TimeFreeze is on.
    /// </summary>
    public class WaitForSecondsWithFreeze : CustomYieldInstruction, IPoolItem
    {
        private float remain;
        private int lastFrame;

        /// <summary>
        /// The frame Start is called on does not count.
        /// </summary>
        public void Start(float seconds)
        {
            remain = seconds;
            lastFrame = Time.frameCount;
        }

        public override bool keepWaiting
        {
            get
            {
                if (Time.frameCount != lastFrame)
                {
                    lastFrame = Time.frameCount;
                    if (GameDriver.I == null || !GameDriver.I.TimeFreeze)
                    {
                        remain -= Time.deltaTime;
                    }
                }
                return remain > 0;
            }
        }

        /// <summary>
        /// The pool ignores a second release, so this is safe to call from several paths.
        /// </summary>
        public void ReleaseSafe()
        {
            ObjectPool<WaitForSecondsWithFreeze>.I.Release(this);
        }

        public void OnGet()
        {
        }

        public void OnRelease()
        {
            remain = 0;
        }
    }
}
