// Stand-in for Unity's UI, events and TextMeshPro: plain values, read by the host's text screen.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Component
    {
        private float current;

        public float value
        {
            get { return current; }
            // Always clamped to 0..1 in this stub, which has no minValue or maxValue; Unity clamps
            // to the slider's own range.
            set { current = Mathf.Clamp(value, 0, 1); }
        }
    }

    public class Image : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Button : Component
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction action)
        {
            listeners.Add(action);
        }

        public void Invoke()
        {
            foreach (var action in listeners.ToList())
                action();
        }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Component
    {
        public string text = "";
    }
}
