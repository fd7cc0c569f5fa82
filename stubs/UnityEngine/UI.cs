// Stand-in for UnityEngine.UI: the components keep their state; nothing is drawn, the host prints it.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        [System.NonSerialized] public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        /// <summary>
        /// This is a plain field, so setting it fires no onValueChanged, unlike Unity's
        /// Toggle.isOn.
        /// </summary>
        public bool isOn;
    }

    public class InputField : Selectable
    {
        public string text = "";
    }

    public class ScrollRect : Behaviour
    {
        public Vector2 velocity;
    }

    public class Scrollbar : Selectable
    {
        public float value;
    }
}
