// Stand-in for UnityEngine.EventSystems (EventSystem, pointer events, handler interfaces): the Unity engine is not
// on these machines. PointerHost is stand-in-only: the host's mouse, dispatching as Unity's input module does.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Pointer events reach UI components here: RaycastAll finds the Graphics under a point, Events
    /// calls the handlers on an object or its nearest handling parent, and PointerHost moves the
    /// pointer and sends enter, exit, down, click and drag events through them in an input module's
    /// order.
    /// </summary>
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class PointerEventData
    {
        /// <summary>
        /// Unity also has Right and Middle; this stub has only Left.
        /// </summary>
        public enum InputButton { Left }

        public PointerEventData(EventSystem eventSystem)
        {
        }

        public Vector2 position { get; set; }
        public InputButton button { get; set; }
        public bool dragging { get; set; }
        public GameObject pointerDrag { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_Current;
        private GameObject m_Selected;

        /// <summary>
        /// Made on first use as a root GameObject "EventSystem" when the scene has none.
        /// </summary>
        public static EventSystem current
        {
            get
            {
                // Unity's current stays null until an EventSystem is enabled; this getter finds
                // one or makes one instead.
                if (s_Current == null)
                    s_Current = FindObjectOfType<EventSystem>() ?? new GameObject("EventSystem").AddComponent<EventSystem>();
                return s_Current;
            }
        }

        public GameObject currentSelectedGameObject => m_Selected;

        internal static bool IsSelected(GameObject go) => s_Current != null && s_Current.m_Selected != null && s_Current.m_Selected == go;

        /// <summary>
        /// This stub only stores the object; Unity's SetSelectedGameObject also sends OnDeselect to
        /// the old selection and OnSelect to the new one.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) => m_Selected = selected;

        /// <summary>
        /// Every active raycast-target Graphic whose rect holds the position, topmost (drawn last) first.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            // Unity asks each enabled raycaster, such as a GraphicRaycaster per Canvas, and sorts
            // by sorting layer, order and depth; this stub walks every active root and orders hits
            // by traversal alone, so later siblings and children count as on top.
            raycastResults.Clear();
            List<Graphic> hits = new List<Graphic>();
            foreach (GameObject root in EngineHost.roots.ToArray())
            {
                if (root.activeInHierarchy)
                    Collect(root.transform, eventData.position, hits);
            }
            for (int i = hits.Count - 1; i >= 0; i--)
            {
                raycastResults.Add(new RaycastResult { gameObject = hits[i].gameObject });
            }
        }

        private static void Collect(Transform t, Vector2 pos, List<Graphic> hits)
        {
            foreach (Graphic g in t.GetComponents<Graphic>())
            {
                if (g.isActiveAndEnabled && g.raycastTarget && g.Contains(pos))
                    hits.Add(g);
            }
            for (int i = 0; i < t.childCount; i++)
            {
                if (t.GetChild(i).gameObject.activeSelf)
                    Collect(t.GetChild(i), pos, hits);
            }
        }

        protected internal override string DumpState() => m_Selected != null ? "selected=" + m_Selected.name : null;
    }

    /// <summary>
    /// Sends events to handler components the way Unity's ExecuteEvents does.
    /// </summary>
    internal static class Events
    {
        private static bool Live(object h) => !(h is Behaviour b) || b.isActiveAndEnabled;

        /// <summary>
        /// Every enabled handler on the object itself.
        /// </summary>
        internal static bool Execute<T>(GameObject go, Action<T> f) where T : class
        {
            if (go == null)
                return false;
            bool any = false;
            foreach (T h in go.GetComponents<T>())
            {
                if (Live(h))
                {
                    // Unity's ExecuteEvents catches a handler's exception and logs it; here it
                    // reaches the caller.
                    f(h);
                    any = true;
                }
            }
            return any;
        }

        /// <summary>
        /// The object itself or its nearest parent with an enabled T handler.
        /// </summary>
        internal static GameObject Handler<T>(GameObject go) where T : class
        {
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
            {
                if (Array.Exists(t.gameObject.GetComponents<T>(), Live))
                    return t.gameObject;
            }
            return null;
        }

        internal static GameObject ExecuteHierarchy<T>(GameObject go, Action<T> f) where T : class
        {
            GameObject h = Handler<T>(go);
            Execute(h, f);
            return h;
        }
    }

    /// <summary>
    /// Stand-in-only: the host's mouse. Moves Mouse.current (InputHost.Pointer) and dispatches pointer events.
    /// </summary>
    public static class PointerHost
    {
        private static GameObject entered;
        private const int DragFrames = 4;

        private static Vector2 Centre(GameObject go)
        {
            if (go.transform is RectTransform rt)
                return rt.TransformPoint(rt.rect.center);
            return go.transform.position;
        }

        public static void Hover(GameObject go)
        {
            Vector2 pos = Centre(go);
            InputHost.Pointer(pos);
            Enter(go, new PointerEventData(EventSystem.current) { position = pos });
        }

        /// <summary>
        /// Enter, down and click on the object (or the nearest handler above it); Button.onClick fires on click.
        /// </summary>
        public static void Click(GameObject go)
        {
            PointerEventData e = Press(go);
            InputHost.Press("mouse.leftButton");
            Events.ExecuteHierarchy<IPointerClickHandler>(go, h => h.OnPointerClick(e));
        }

        /// <summary>
        /// Down and begin drag at from, a few frames of drag (EngineHost.Step between) to to, then end drag.
        /// </summary>
        public static void Drag(GameObject from, GameObject to)
        {
            PointerEventData e = Press(from);
            InputHost.Hold("mouse.leftButton");
            e.pointerDrag = Events.Handler<IDragHandler>(from);
            Vector2 a = e.position, b = Centre(to);
            List<RaycastResult> hits = new List<RaycastResult>();
            for (int i = 1; i <= DragFrames; i++)
            {
                EngineHost.Step(1f / 60);
                Vector2 pos = Vector2.Lerp(a, b, (float)i / DragFrames);
                InputHost.Pointer(pos);
                e.position = pos;
                EventSystem.current.RaycastAll(e, hits);
                Enter(i == DragFrames ? to : hits.Count > 0 ? hits[0].gameObject : null, e);
                if (e.pointerDrag == null)
                    continue;
                if (!e.dragging)
                {
                    Events.Execute<IBeginDragHandler>(e.pointerDrag, h => h.OnBeginDrag(e));
                    e.dragging = true;
                }
                Events.Execute<IDragHandler>(e.pointerDrag, h => h.OnDrag(e));
            }
            EngineHost.Step(1f / 60);
            InputHost.Release("mouse.leftButton");
            if (e.dragging)
            {
                Events.Execute<IEndDragHandler>(e.pointerDrag, h => h.OnEndDrag(e));
                e.dragging = false;
            }
        }

        /// <summary>
        /// Pointer at the object's centre, entered, pressed: selection cleared unless the press lands on it, then down.
        /// </summary>
        private static PointerEventData Press(GameObject go)
        {
            Vector2 pos = Centre(go);
            InputHost.Pointer(pos);
            PointerEventData e = new PointerEventData(EventSystem.current) { position = pos };
            Enter(go, e);
            EventSystem es = EventSystem.current;
            if (Events.Handler<Selectable>(go) != es.currentSelectedGameObject)
                es.SetSelectedGameObject(null);
            Events.ExecuteHierarchy<IPointerDownHandler>(go, h => h.OnPointerDown(e));
            return e;
        }

        /// <summary>
        /// Exit up the old object's parents and enter up the new one's, stopping at their common parent.
        /// </summary>
        private static void Enter(GameObject target, PointerEventData e)
        {
            GameObject old = entered;
            if (old == target)
                return;
            HashSet<Transform> newChain = new HashSet<Transform>();
            for (Transform t = target != null ? target.transform : null; t != null; t = t.parent)
            {
                newChain.Add(t);
            }
            Transform common = null;
            for (Transform t = old != null ? old.transform : null; t != null && common == null; t = t.parent)
            {
                if (newChain.Contains(t))
                    common = t;
                else
                    Events.Execute<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(e));
            }
            entered = target;
            for (Transform t = target != null ? target.transform : null; t != null && t != common; t = t.parent)
            {
                Events.Execute<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(e));
            }
        }
    }
}
