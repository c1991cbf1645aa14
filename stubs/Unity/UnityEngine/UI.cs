// Stand-in for UnityEngine.Events and UnityEngine.UI: the UI components hold state and describe
// themselves on the screen dump; UnityEvent invokes its listeners.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase Copy();
    }

    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
        internal override UnityEventBase Copy() { var e = (UnityEvent)MemberwiseClone(); e.listeners = new List<UnityAction>(listeners); return e; }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in listeners.ToArray()) a(arg0); }
        internal override UnityEventBase Copy() { var e = (UnityEvent<T0>)MemberwiseClone(); e.listeners = new List<UnityAction<T0>>(listeners); return e; }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public Material material;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        public virtual void SetAllDirty() { }
        public virtual void SetNativeSize() { }
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { color.a = alpha; }
    }

    public class MaskableGraphic : Graphic { }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Text : MaskableGraphic, IDescribed
    {
        public string text = "";
        public int fontSize = 14;
        public TextAnchor alignment;
        public bool supportRichText = true;
        public float preferredWidth { get { return text.Length * fontSize * 0.6f; } }
        public float preferredHeight { get { return fontSize * 1.2f; } }
        string IDescribed.Describe() { return "\"" + (text ?? "").Replace("\n", " / ") + "\""; }
    }

    public class Image : MaskableGraphic, IDescribed
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

        public Sprite sprite;
        public Sprite overrideSprite;
        public Type type;
        public FillMethod fillMethod;
        public float fillAmount = 1f;
        public bool preserveAspect;

        string IDescribed.Describe()
        {
            Sprite s = overrideSprite ?? sprite;
            if (s == null) return "[image]";
            return s.texture != null ? "[image " + s.texture.width + "x" + s.texture.height + "]" : "[image " + s.name + "]";
        }
    }

    public class RawImage : MaskableGraphic, IDescribed
    {
        public Texture texture;
        public Rect uvRect = new Rect(0, 0, 1, 1);
        public Texture mainTexture { get { return texture; } }
        string IDescribed.Describe() { return texture == null ? "[raw image]" : "[raw image " + texture.width + "x" + texture.height + "]"; }
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        public Graphic targetGraphic;
        public bool IsInteractable() { return interactable && enabled; }
    }

    public class Button : Selectable, IDescribed
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        string IDescribed.Describe() { return interactable ? "[button]" : "[button off]"; }

        // What a tap does: the click event runs when the button can be pressed.
        public void Press()
        {
            if (IsInteractable() && gameObject.activeInHierarchy) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IDescribed
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group;
        bool _isOn;

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value) return;
                _isOn = value;
                if (value && group != null) group.TurnOffOthers(this);
                onValueChanged.Invoke(value);
            }
        }

        string IDescribed.Describe() { return _isOn ? "[x]" : "[ ]"; }
    }

    public class ToggleGroup : Behaviour
    {
        readonly List<Toggle> toggles = new List<Toggle>();
        public bool allowSwitchOff;
        public void RegisterToggle(Toggle t) { if (!toggles.Contains(t)) toggles.Add(t); }
        internal void TurnOffOthers(Toggle on) { foreach (Toggle t in toggles) if (t != on) t.isOn = false; }
        public void SetAllTogglesOff() { foreach (Toggle t in toggles) t.isOn = false; }
    }

    public class InputField : Selectable, IDescribed
    {
        public enum ContentType { Standard, IntegerNumber, DecimalNumber, EmailAddress, Password }
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }

        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public ContentType contentType;
        public int characterLimit;
        public bool readOnly;
        string _text = "";

        public string text
        {
            get { return _text; }
            set
            {
                if (_text == value) return;
                _text = value ?? "";
                onValueChanged.Invoke(_text);
            }
        }

        string IDescribed.Describe() { return "[input \"" + _text + "\"]"; }
    }

    public class ScrollRect : Behaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] public RectTransform content;
        [SerializeField] public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public Vector2 velocity;
        public Vector2 normalizedPosition;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        public float horizontalNormalizedPosition { get { return normalizedPosition.x; } set { normalizedPosition.x = value; } }
        public float verticalNormalizedPosition { get { return normalizedPosition.y; } set { normalizedPosition.y = value; } }
        public void StopMovement() { velocity = Vector2.zero; }
    }
}
