// Stand-in for Unity's UI package (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events):
// the UI components keep their values; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text;
    }

    public class Image : Graphic { }

    public class Selectable : MonoBehaviour { }

    /// <summary>
    /// A click invokes onClick. Its listeners are added at run time, so a clone starts with none.
    /// </summary>
    public class Button : Selectable, IPointerClickHandler
    {
        public UnityEvent onClick { get; } = new UnityEvent();

        public void OnPointerClick(PointerEventData eventData) => onClick.Invoke();
    }

    public class InputField : Selectable
    {
        public string text;

        /// <summary>
        /// The host wires it and invokes it with the text when editing ends.
        /// </summary>
        public UnityEvent<string> onEndEdit { get; } = new UnityEvent<string>();

        public void Select() { }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);

        public void Invoke()
        {
            foreach (var listener in listeners.ToArray())
                listener();
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (var listener in listeners.ToArray())
                listener(arg0);
        }
    }
}
