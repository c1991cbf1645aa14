// Stand-in for UnityEngine.Events, UnityEngine.EventSystems and UnityEngine.UI: the UI components
// hold state and describe themselves on the screen dump; UnityEvent invokes its listeners; the
// pointer and drag handlers receive what the host's finger does (Button.Press, Host.Drag).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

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

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Plain fields, no constructor argument; Unity's PointerEventData has properties and takes its
    /// EventSystem when built.
    /// </summary>
    public class PointerEventData
    {
        public Vector2 position;
        public Vector2 delta;
        public Camera pressEventCamera;
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Start() { }
    }
}

namespace UnityEngine
{
    public static partial class Host
    {
        static readonly Dictionary<GameObject, PointerEventData> held = new Dictionary<GameObject, PointerEventData>();

        // What a finger does on an object: down at its centre, then moved by offset and kept there
        // until Release (pointer down, begin drag, drag); Drag is a hold and release at once.
        public static void Hold(GameObject target, Vector2 offset)
        {
            Vector2 centre = target.transform.position;
            var e = new PointerEventData { position = centre };
            foreach (IPointerDownHandler h in target.components.OfType<IPointerDownHandler>().ToArray()) h.OnPointerDown(e);
            foreach (IBeginDragHandler h in target.components.OfType<IBeginDragHandler>().ToArray()) h.OnBeginDrag(e);
            e.position = centre + offset;
            e.delta = offset;
            foreach (IDragHandler h in target.components.OfType<IDragHandler>().ToArray()) h.OnDrag(e);
            held[target] = e;
        }

        public static void Release(GameObject target)
        {
            if (!held.Remove(target, out PointerEventData e)) return;
            foreach (IEndDragHandler h in target.components.OfType<IEndDragHandler>().ToArray()) h.OnEndDrag(e);
            foreach (IPointerUpHandler h in target.components.OfType<IPointerUpHandler>().ToArray()) h.OnPointerUp(e);
        }

        public static void Drag(GameObject target, Vector2 delta)
        {
            Hold(target, delta);
            Release(target);
        }
    }

    // Screen points are canvas points: a rectangle's local point is the screen point less its position.
    public static class RectTransformUtility
    {
        /// <summary>
        /// Ignores the camera and always returns true; Unity projects through the camera onto the
        /// rectangle's plane, applying rotation and scale, and can return false.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            return true;
        }
    }

    // Immediate-mode GUI: nothing is drawn; a button drawn in the last OnGUI pass can be pressed by
    // its label (Host.PressGui), and the next pass reports it pressed.
    public enum TextAnchor { MiddleRight }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;
        public TextAnchor alignment;
    }

    public static class GUI
    {
        internal static readonly HashSet<string> drawn = new HashSet<string>();
        internal static string pressed;

        /// <summary>
        /// Draws nothing; Unity renders the text here during OnGUI.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) { }

        /// <summary>
        /// The rectangle is ignored and a press is matched by label text; Unity's GUI.Button
        /// hit-tests the mouse against the rectangle and tracks the control by id.
        /// </summary>
        public static bool Button(Rect position, string text)
        {
            drawn.Add(text);
            if (pressed != text) return false;
            pressed = null;
            return true;
        }
    }

    public static partial class Host
    {
        // What a tap on an immediate-mode button does; false when no such button is on the screen.
        public static bool PressGui(string label)
        {
            if (!GUI.drawn.Contains(label)) return false;
            GUI.pressed = label;
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        Material _material;
        public Color color = Color.white;
        /// <summary>
        /// With no material set, the getter creates and keeps a new Material; Unity's Graphic
        /// returns its default material instead.
        /// </summary>
        public Material material { get { return _material ?? (_material = new Material()); } set { _material = value; } }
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
            string shown = s == null ? "[image]" : s.texture != null ? "[image " + s.texture.width + "x" + s.texture.height + "]" : "[image " + s.name + "]";
            foreach (var t in material.textures) shown += " [" + t.Key + " " + t.Value.width + "x" + t.Value.height + (t.Value is Texture2D t2 ? ", " + t2.applied + " frames" : "") + "]";
            return shown;
        }
    }

    public class RawImage : Graphic, IDescribed
    {
        public Texture texture;
        string IDescribed.Describe() { return texture == null ? "[raw image]" : "[raw image " + texture.width + "x" + texture.height + "]"; }
    }

    public struct ColorBlock
    {
        public Color normalColor, pressedColor;
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public bool interactable = true;
        public ColorBlock colors = new ColorBlock { normalColor = Color.white, pressedColor = new Color(0.78f, 0.78f, 0.78f) };

        /// <summary>
        /// These handlers do nothing, whereas Unity's Selectable updates its pressed and
        /// highlighted state and plays the colour transition.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
    }

    /// <summary>
    /// Unlike Unity's Button, this one handles no pointer click or submit, so Host.Hold and
    /// Host.Drag leave onClick alone; only Press invokes it.
    /// </summary>
    public class Button : Selectable, IDescribed
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        string IDescribed.Describe() { return interactable ? "[button]" : "[button off]"; }

        // What a tap does: pointer down and up, then the click event, when the button can be pressed.
        public void Press()
        {
            if (!interactable || !enabled || !gameObject.activeInHierarchy) return;
            var e = new PointerEventData();
            OnPointerDown(e);
            OnPointerUp(e);
            onClick.Invoke();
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
        public class SubmitEvent : UnityEvent<string> { }
        public string text = "";
        public SubmitEvent onEndEdit = new SubmitEvent();

        // What typing does: the text, then the end of the edit.
        public void Type(string value)
        {
            text = value;
            onEndEdit.Invoke(value);
        }
        string IDescribed.Describe() { return "[input \"" + text + "\"]"; }
    }

    public class ScrollRect : Behaviour
    {
        [SerializeField] public RectTransform content;
        public Vector2 velocity;
        /// <summary>
        /// Plain fields: setting the position moves no content and velocity drives no inertia,
        /// unlike Unity's ScrollRect properties.
        /// </summary>
        public float horizontalNormalizedPosition;
    }
}
