// Stand-in for Unity's UI module (Text, Image, Button, Canvas, ScrollRect) and UnityEngine.Events.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg);
    public abstract class UnityEventBase { }
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> _listeners = new List<UnityAction>();
        public void AddListener(UnityAction a) { _listeners.Add(a); }
        public void RemoveListener(UnityAction a) { _listeners.Remove(a); }
        public void RemoveAllListeners() { _listeners.Clear(); }
        public void Invoke() { foreach (var l in _listeners.ToList()) l(); }
        public int listenerCount => _listeners.Count;
    }
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> a) { _listeners.Add(a); }
        public void RemoveListener(UnityAction<T0> a) { _listeners.Remove(a); }
        public void Invoke(T0 v) { foreach (var l in _listeners.ToList()) l(v); }
    }
}

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public int sortingOrder;
    }
    public class CanvasGroup : Component { public float alpha = 1f; public bool interactable = true, blocksRaycasts = true; }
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
        public void CrossFadeColor(Color target, float duration, bool ignoreTimeScale, bool useAlpha) { color = target; }
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { color = new Color(color.r, color.g, color.b, alpha); }
        public virtual void SetNativeSize() { }
    }
    public abstract class MaskableGraphic : Graphic { }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public class Text : MaskableGraphic
    {
        public string text = "";
        public Font font;
        public int fontSize = 14;
        public TextAnchor alignment;
        // Width of the text as laid out: a fixed advance per character at the font size.
        public override float preferredWidth => (text ?? "").Length * fontSize * 0.6f;
        public float preferredHeight => fontSize * 1.2f * (1 + (text ?? "").Count(ch => ch == '\n'));
    }
    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite;
        public Type type;
        public float fillAmount = 1f;
        public override float preferredWidth => sprite == null ? 0 : rectTransform.sizeDelta.x;
    }
    public class RawImage : MaskableGraphic { public Texture texture; }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        public Graphic targetGraphic;
        public Image image => GetComponent<Image>();
    }
    public class Button : Selectable
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
    public class Toggle : Selectable { public bool isOn; }
    public class Slider : Selectable { public float value; }
    public class ScrollRect : Behaviour
    {
        public RectTransform content;
        public Vector2 normalizedPosition;
        public float verticalNormalizedPosition = 1f, horizontalNormalizedPosition;
        public bool horizontal, vertical = true;
    }
    public class GraphicRaycaster : Behaviour { }
    public class Mask : Behaviour { }
}
