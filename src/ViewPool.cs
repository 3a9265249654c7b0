using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// Pool of one workshop view (prefab UI/&lt;type name&gt;): items are shown as the last children of Parent
    /// and parked under the workshop's pool transform when released.
    /// </summary>
    public abstract class ViewPool<T> : ObjectPool<T> where T : MonoBehaviour
    {
        public Transform Parent { get; }

        protected ViewPool(Transform parent)
        {
            Parent = parent;
        }

        protected override T CreateNewOne()
        {
            return AssetManager.LoadUIPrefabs<T>(typeof(T).Name, true, Parent);
        }

        public new T Get()
        {
            var item = base.Get();
            item.transform.SetParent(Parent, false);
            item.transform.SetAsLastSibling();
            item.gameObject.SetActive(true);
            return item;
        }

        public new void Release(T item)
        {
            // Parked out of the content so child order stays the order of the shown items.
            item.gameObject.SetActive(false);
            if (UISkillWorkshop.GetPoolTrans != null)
                item.transform.SetParent(UISkillWorkshop.GetPoolTrans, false);
            base.Release(item);
        }
    }
}
