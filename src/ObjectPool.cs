using System;
using System.Collections.Generic;
using System.Linq;

namespace Dradavio
{
    /// <summary>
    /// Pool of reusable items. Callers always write ObjectPool&lt;T&gt;.I: it is the concrete pool class
    /// declared for T (found by reflection, nested or top level), or a pool that makes new T().
    /// </summary>
    public abstract class ObjectPool<T> where T : class
    {
        private static ObjectPool<T> instance;
        public static ObjectPool<T> I => instance ??= (ObjectPool<T>)CreatePool(typeof(ObjectPool<T>)) ?? new DefaultPool();

        private readonly Stack<T> stack = new Stack<T>();
        private readonly HashSet<T> active = new HashSet<T>(ReferenceEqualityComparer.Instance);
        private bool prewarmed;

        protected abstract T CreateNewOne();
        protected virtual bool initialStack => false;
        protected virtual int initialCapacity => 0;

        public T Get()
        {
            Prewarm();
            T item = null;
            while (item == null && stack.Count > 0)
            {
                item = stack.Pop();
                if (IsDestroyed(item))
                {
                    item = null;
                }
            }
            item ??= CreateNewOne();
            if (item == null)
            {
                return null;
            }
            active.Add(item);
            (item as IPoolItem)?.OnGet();
            return item;
        }

        /// <summary>
        /// Only items handed out by Get come back; a second release of the same item is ignored.
        /// </summary>
        public void Release(T item)
        {
            if (item == null || !active.Remove(item))
            {
                return;
            }
            (item as IPoolItem)?.OnRelease();
            stack.Push(item);
        }

        private void Prewarm()
        {
            if (prewarmed)
            {
                return;
            }
            prewarmed = true;
            if (!initialStack)
            {
                return;
            }
            for (int i = 0; i < initialCapacity; i++)
            {
                var item = CreateNewOne();
                (item as IPoolItemWithInitialCapacity)?.OnInitialCreate();
                stack.Push(item);
            }
        }

        /// <summary>
        /// A pooled MonoBehaviour whose object was destroyed (e.g. with its scene) is dropped.
        /// </summary>
        internal static bool IsDestroyed(T item) => item is UnityEngine.Object o && o == null;

        /// <summary>
        /// The first non-abstract, non-generic subclass of poolBase with a parameterless constructor,
        /// looked up in the assemblies of the pool and of T.
        /// </summary>
        internal static object CreatePool(Type poolBase)
        {
            var poolType = new[] { poolBase.Assembly, typeof(T).Assembly }.Distinct()
                .SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => !t.IsAbstract && !t.ContainsGenericParameters && poolBase.IsAssignableFrom(t)
                    && t.GetConstructor(Type.EmptyTypes) != null);
            return poolType == null ? null : Activator.CreateInstance(poolType);
        }

        private sealed class DefaultPool : ObjectPool<T>
        {
            protected override T CreateNewOne() => Activator.CreateInstance<T>();
        }
    }
}
