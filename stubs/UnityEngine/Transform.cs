// Stand-in for UnityEngine.Transform and RectTransform: the Unity engine is not on these machines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform par;
        [NonSerialized] internal List<Transform> kids = new List<Transform>();
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 scale = Vector3.one;

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => localRot; set => localRot = value; }
        public Vector3 localScale { get => scale; set => scale = value; }

        public Vector3 position
        {
            get => par == null ? localPos : par.TransformPoint(localPos);
            set => localPos = par == null ? value : par.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => par == null ? localRot : par.rotation * localRot;
            set => localRot = par == null ? value : Quaternion.Inverse(par.rotation) * value;
        }

        public Vector3 lossyScale => par == null ? scale : Vector3.Scale(par.lossyScale, scale);
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }

        public Vector3 TransformPoint(Vector3 p)
        {
            p = localRot * Vector3.Scale(scale, p) + localPos;
            return par == null ? p : par.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (par != null) p = par.InverseTransformPoint(p);
            p = Quaternion.Inverse(localRot) * (p - localPos);
            return new Vector3(Div(p.x, scale.x), Div(p.y, scale.y), Div(p.z, scale.z));
        }

        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public Transform parent { get => par; set => SetParent(value, true); }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            if (p == par) return;
            Vector3 wp = position, ls = lossyScale;
            Quaternion wr = rotation;
            Detach();
            par = p;
            if (p != null) p.kids.Add(this);
            else if (!go.template) EngineHost.roots.Add(go);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                var ps = p == null ? Vector3.one : p.lossyScale;
                scale = new Vector3(Div(ls.x, ps.x), Div(ls.y, ps.y), Div(ls.z, ps.z));
            }
            EngineHost.Sync(go);
        }

        internal void Detach()
        {
            if (par != null) par.kids.Remove(this);
            else EngineHost.roots.Remove(go);
            par = null;
        }

        List<Transform> Siblings => par != null ? par.kids : go.template ? null : EngineHost.RootTransforms();

        public int childCount => kids.Count;
        public Transform GetChild(int index) => kids[index];
        public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.kids.Find(k => k.go.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public int GetSiblingIndex() => Siblings?.IndexOf(this) ?? 0;

        public void SetSiblingIndex(int index)
        {
            if (par == null)
            {
                if (go.template) return;
                EngineHost.roots.Remove(go);
                EngineHost.roots.Insert(Mathf.Clamp(index, 0, EngineHost.roots.Count), go);
                return;
            }
            par.kids.Remove(this);
            par.kids.Insert(Mathf.Clamp(index, 0, par.kids.Count), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        /// <summary>
        /// Turns this Transform into a RectTransform in place (AddComponent&lt;RectTransform&gt;, as Unity does)
        /// </summary>
        internal RectTransform ToRect()
        {
            var r = new RectTransform { go = go, par = par, kids = kids, localPos = localPos, localRot = localRot, scale = scale };
            if (par != null) par.kids[par.kids.IndexOf(this)] = r;
            foreach (var k in kids)
            {
                k.par = r;
            }
            go.comps[0] = r;
            go.tr = r;
            return r;
        }

        protected internal override void CopyFrom(Component src, Func<Object, Object> remap)
        {
            var s = (Transform)src;
            localPos = s.localPos;
            localRot = s.localRot;
            scale = s.scale;
        }
    }

    public sealed class RectTransform : Transform
    {
        Vector2 size = new Vector2(100, 100);
        Vector2 piv = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get => size; set => size = value; }
        public Vector2 pivot { get => piv; set => piv = value; }
        /// <summary>
        /// anchoredPosition is just localPosition's x and y, because this stub has no anchors. In
        /// Unity it is the pivot's offset from the anchor reference point.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        /// <summary>
        /// The rect is sized by sizeDelta alone, with no anchors. In Unity, sizeDelta equals the
        /// rect size only when the anchors meet at one point; otherwise it is added to the span
        /// between the anchors.
        /// </summary>
        public Rect rect => new Rect(-piv.x * size.x, -piv.y * size.y, size.x, size.y);

        protected internal override void CopyFrom(Component src, Func<Object, Object> remap)
        {
            base.CopyFrom(src, remap);
            if (src is RectTransform s)
            {
                size = s.size;
                piv = s.piv;
            }
        }
    }
}
