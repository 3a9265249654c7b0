// Working replacement for the Swift framework's Core and Component: a core holds its components in order.
using System.Collections.Generic;

namespace Swift
{
    public class Core
    {
        private readonly List<Component> coms = new List<Component>();

        public void Add(Component c)
        {
            c.Core = this;
            coms.Add(c);
        }

        /// <summary>
        /// The first component that is a T, or null.
        /// </summary>
        public T Get<T>() where T : class
        {
            foreach (var c in coms)
            {
                if (c is T t) return t;
            }
            return null;
        }

        /// <summary>
        /// Inits the components in the order they were added (so dependencies go first).
        /// </summary>
        public virtual void Init()
        {
            for (int i = 0; i < coms.Count; i++)
            {
                coms[i].Init();
            }
        }
    }

    public class Component
    {
        public Core Core { get; internal set; }

        public virtual void Init()
        {
        }

        public T GetCom<T>() where T : class => Core.Get<T>();
    }
}
