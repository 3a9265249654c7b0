// Stand-in for UnityEngine.Events.UnityEvent and the UnityEngine.UI components: the Unity engine is not on these
// machines. Nothing is drawn; the values are held, hit-tested by EventSystem.RaycastAll and shown by EngineHost.Dump().
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => calls.Add(call);

        public void Invoke()
        {
            foreach (UnityAction c in calls.ToArray())
            {
                c();
            }
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color { get => m_Color; set => m_Color = value; }

        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }

        public RectTransform rectTransform => transform as RectTransform;

        /// <summary>
        /// Whether a screen point (== world point: the stand-in's canvas is screen-space overlay) lies on the rect.
        /// </summary>
        internal bool Contains(Vector2 screenPoint)
        {
            RectTransform rt = rectTransform;
            return rt != null && rt.rect.Contains(rt.InverseTransformPoint(screenPoint));
        }

        protected internal override string DumpState() => color.a < 1 ? "alpha=" + DumpText.Num(color.a) : null;
    }

    internal static class DumpText
    {
        internal static string Num(float f) => f.ToString("0.##", CultureInfo.InvariantCulture);

        internal static string Join(string a, string b) => a == null ? b : b == null ? a : a + " " + b;
    }

    public class Image : Graphic
    {
        [SerializeField] private float m_FillAmount = 1;

        public Sprite sprite { get; set; }

        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }

        protected internal override string DumpState() => DumpText.Join(fillAmount < 1 ? "fill=" + DumpText.Num(fillAmount) : null, base.DumpState());
    }

    public class RawImage : Graphic
    {
        [SerializeField] private Texture m_Texture;
        [SerializeField] private Rect m_UVRect = new Rect(0, 0, 1, 1);

        public Texture texture { get => m_Texture; set => m_Texture = value; }

        public Rect uvRect { get => m_UVRect; set => m_UVRect = value; }
    }

    public class Text : Graphic
    {
        [SerializeField] private string m_Text = "";

        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }

        protected internal override string DumpState() =>
            DumpText.Join("\"" + text.Replace("\n", "\\n") + "\"", base.DumpState());
    }

    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
    }

    public struct Navigation
    {
        [Flags]
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }

        public Mode mode { get; set; }
        public Selectable selectOnLeft { get; set; }
        public Selectable selectOnRight { get; set; }

        public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic };
    }

    public class Selectable : UIBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Navigation m_Navigation = Navigation.defaultNavigation;

        public Navigation navigation { get => m_Navigation; set => m_Navigation = value; }

        /// <summary>
        /// Only the component's own flag is read here. Unity's Selectable also requires every
        /// enclosing CanvasGroup to allow interaction.
        /// </summary>
        public virtual bool IsInteractable() => m_Interactable;

        public virtual void Select() => EventSystem.current.SetSelectedGameObject(gameObject);

        /// <summary>
        /// Pointer enter and exit do nothing in this stub. Unity's Selectable tracks whether the
        /// pointer is inside and updates its highlighted transition state.
        /// </summary>
        public virtual void OnPointerEnter(PointerEventData eventData)
        {
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
        }

        /// <summary>
        /// A left press on an interactable, navigable selectable selects it.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsInteractable() && navigation.mode != Navigation.Mode.None)
                EventSystem.current.SetSelectedGameObject(gameObject);
        }

        protected internal override string DumpState() =>
            DumpText.Join(EventSystem.IsSelected(gameObject) ? "selected" : null, m_Interactable ? null : "interactable=false");
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
                m_OnClick.Invoke();
        }

        /// <summary>
        /// A copy made by Instantiate starts without the original's runtime listeners, as in Unity.
        /// </summary>
        protected internal override void CopyFrom(Component src, Func<Object, Object> remap)
        {
            base.CopyFrom(src, remap);
            m_OnClick = new ButtonClickedEvent();
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private RectTransform m_Content;

        public RectTransform content { get => m_Content; set => m_Content = value; }

        /// <summary>
        /// Without a viewport the scroll rect's own rect is the view, as in Unity.
        /// </summary>
        public RectTransform viewport { get; set; }

        private RectTransform View => viewport != null ? viewport : transform as RectTransform;

        /// <summary>
        /// Content is laid out from the view's top-left: anchoredPosition.y is how far it is scrolled down.
        /// 1 = top, 0 = bottom.
        /// </summary>
        public float verticalNormalizedPosition
        {
            get
            {
                float range = content.rect.height - View.rect.height;
                return range <= 0 ? 0 : Mathf.Clamp01(1 - content.anchoredPosition.y / range);
            }
            set
            {
                float range = Mathf.Max(0, content.rect.height - View.rect.height);
                content.anchoredPosition = new Vector2(content.anchoredPosition.x, (1 - Mathf.Clamp01(value)) * range);
            }
        }
    }
}
