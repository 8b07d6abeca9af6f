// Stand-in for Unity's UI controls (UnityEngine.UI), its events (UnityEngine.Events) and the event
// trigger that the fire area uses (UnityEngine.EventSystems): only what the scripts, the example and
// the tests call. The example taps them; nothing is drawn.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public Image image;
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public class Scrollbar : Behaviour
    {
        private float current;
        public UnityEvent<float> onValueChanged { get; } = new UnityEvent<float>();

        public float value
        {
            get => current;
            set
            {
                value = Math.Clamp(value, 0f, 1f);
                if (current == value) return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private event Action listeners;
        public void AddListener(Action call) => listeners += call;
        public void RemoveListener(Action call) => listeners -= call;
        public void Invoke() => listeners?.Invoke();
    }

    public class UnityEvent<T>
    {
        private event Action<T> listeners;
        public void AddListener(Action<T> call) => listeners += call;
        public void Invoke(T arg) => listeners?.Invoke(arg);
    }
}

namespace UnityEngine.EventSystems
{
    // Holds what a press and a release on the object call.
    public class EventTrigger : MonoBehaviour
    {
        public UnityEvent pointerDown = new UnityEvent();
        public UnityEvent pointerUp = new UnityEvent();
    }
}
