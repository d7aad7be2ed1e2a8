// Engine stand-in (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems): plain UI holders.
// Nothing is drawn; the host clicks a button by invoking its onClick. Written from the callers in src/.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current = new EventSystem();
        public GameObject currentSelectedGameObject;
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour { public Color color = new Color(1f, 1f, 1f, 1f); }
    public class Text : Graphic { public string text = ""; }
    public class Image : Graphic { public float fillAmount = 1f; }
    public class RawImage : Graphic { }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public ColorBlock colors;
    }

    public class Button : Selectable { public UnityEvent onClick = new UnityEvent(); }
    public class Toggle : Selectable
    {
        public UnityEvent onValueChanged = new UnityEvent();
        [SerializeField] bool on;
        public bool isOn { get { return on; } set { if (on != value) { on = value; onValueChanged.Invoke(); } } }
    }
    /// <summary>
    /// Unlike Unity's Slider, whose value setter clamps to the slider's range and raises
    /// onValueChanged, this value is a plain field with neither.
    /// </summary>
    public class Slider : Selectable { public float value; }
    public class InputField : Selectable { public string text = ""; }
}
