using System;
using System.Collections.Generic;

namespace Dradavio
{
    /// <summary>
    /// Pool keyed by group (prefab) name. Callers write GroupObjectPool&lt;T&gt;.I, which is the concrete
    /// pool class declared for T. Each item goes back to the group it was taken from.
    /// </summary>
    public abstract class GroupObjectPool<T> where T : class
    {
        private static GroupObjectPool<T> instance;
        public static GroupObjectPool<T> I => instance ??= (GroupObjectPool<T>)ObjectPool<T>.CreatePool(typeof(GroupObjectPool<T>))
            ?? throw new InvalidOperationException("No GroupObjectPool declared for " + typeof(T).Name);

        private readonly Dictionary<string, Stack<T>> free = new Dictionary<string, Stack<T>>();
        /// <summary>
        /// Group of each item handed out; names are not used, callers rename their objects.
        /// </summary>
        private readonly Dictionary<T, string> active = new Dictionary<T, string>(ReferenceEqualityComparer.Instance);
        private readonly List<T> dead = new List<T>();

        protected abstract T CreateNewOne(string groupName);

        public int countActive
        {
            get
            {
                dead.Clear();
                foreach (var item in active.Keys)
                {
                    if (ObjectPool<T>.IsDestroyed(item))
                    {
                        dead.Add(item);
                    }
                }
                foreach (var item in dead)
                {
                    active.Remove(item);
                }
                return active.Count;
            }
        }

        /// <summary>
        /// Null when the group's asset cannot be made.
        /// </summary>
        public T Get(string groupName)
        {
            var key = groupName ?? "";
            T item = null;
            if (free.TryGetValue(key, out var stack))
            {
                while (item == null && stack.Count > 0)
                {
                    item = stack.Pop();
                    if (ObjectPool<T>.IsDestroyed(item))
                    {
                        item = null;
                    }
                }
            }
            item ??= CreateNewOne(groupName);
            if (item == null)
            {
                return null;
            }
            active[item] = key;
            (item as IPoolItem)?.OnGet();
            return item;
        }

        /// <summary>
        /// Only items handed out by Get come back; a second release of the same item is ignored.
        /// </summary>
        public void Release(T item)
        {
            if (item == null || !active.Remove(item, out var key))
            {
                return;
            }
            (item as IPoolItem)?.OnRelease();
            if (!free.TryGetValue(key, out var stack))
            {
                free[key] = stack = new Stack<T>();
            }
            stack.Push(item);
        }
    }
}
