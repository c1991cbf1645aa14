// Stand-in for UnityEngine.Events and UnityEngine.UI: the UI components hold state and describe
// themselves on the screen dump; UnityEvent invokes its listeners.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase Copy();
    }

    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
        internal override UnityEventBase Copy() { var e = (UnityEvent)MemberwiseClone(); e.listeners = new List<UnityAction>(listeners); return e; }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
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
        public Material material;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Text : Graphic, IDescribed
    {
        public string text = "";
        string IDescribed.Describe() { return "\"" + (text ?? "").Replace("\n", " / ") + "\""; }
    }

    public class Image : Graphic, IDescribed
    {
        public Sprite sprite;
        public Sprite overrideSprite;

        string IDescribed.Describe()
        {
            Sprite s = overrideSprite ?? sprite;
            if (s == null) return "[image]";
            return s.texture != null ? "[image " + s.texture.width + "x" + s.texture.height + "]" : "[image " + s.name + "]";
        }
    }

    public class RawImage : Graphic, IDescribed
    {
        public Texture texture;
        string IDescribed.Describe() { return texture == null ? "[raw image]" : "[raw image " + texture.width + "x" + texture.height + "]"; }
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable, IDescribed
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        string IDescribed.Describe() { return interactable ? "[button]" : "[button off]"; }

        // What a tap does: the click event runs when the button can be pressed.
        public void Press()
        {
            if (interactable && enabled && gameObject.activeInHierarchy) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IDescribed
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool _isOn;

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value) return;
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }

        string IDescribed.Describe() { return _isOn ? "[x]" : "[ ]"; }
    }

    public class InputField : Selectable, IDescribed
    {
        public string text = "";
        string IDescribed.Describe() { return "[input \"" + text + "\"]"; }
    }

    public class ScrollRect : Behaviour
    {
        [SerializeField] public RectTransform content;
        public Vector2 velocity;
        public float horizontalNormalizedPosition;
    }
}
