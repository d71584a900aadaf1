// Stand-in for Unity's UI module (Text, Image, Button, Canvas, ScrollRect) and UnityEngine.Events.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public abstract class UnityEventBase { }
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> _listeners = new List<UnityAction>();
        public void AddListener(UnityAction a) { _listeners.Add(a); }
        public void Invoke() { foreach (var l in _listeners.ToList()) l(); }
    }
}

namespace UnityEngine
{
    public class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
        public Canvas canvas
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var c = t.gameObject._components.OfType<Canvas>().FirstOrDefault();
                    if (c != null) return c;
                }
                return transform.root.gameObject.GetComponent<Canvas>();
            }
        }
        public virtual float preferredWidth => rectTransform.sizeDelta.x;
        /// <summary>
        /// The target color is applied at once and the duration is ignored, whereas Unity fades
        /// over the duration on the canvas renderer and leaves the color field unchanged.
        /// </summary>
        public void CrossFadeColor(Color target, float duration, bool ignoreTimeScale, bool useAlpha) { color = target; }
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { color = new Color(color.r, color.g, color.b, alpha); }
        public virtual void SetNativeSize() { }
    }
    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public Font font;
        public int fontSize = 14;
        // Width of the text as laid out: a fixed advance per character at the font size.
        public override float preferredWidth => (text ?? "").Length * fontSize * 0.6f;
    }
    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public override float preferredWidth => sprite == null ? 0 : rectTransform.sizeDelta.x;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }
    public class Button : Selectable
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
    public class ScrollRect : Behaviour { }
    public class GraphicRaycaster : Behaviour { }
}
