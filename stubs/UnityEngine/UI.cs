// Stand-in for the Unity engine's UI components (UnityEngine.UI) and events (UnityEngine.Events).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void Invoke(T0 arg) { foreach (var l in listeners.ToArray()) l(arg); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour { }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
        public void SetNativeSize() { }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public void Select() { }
        /// <summary>Whether a click reaches it, as a pointer would.</summary>
        public bool IsClickable() => interactable && isActiveAndEnabled;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        internal override Component CloneComponent()
        {
            var copy = (Button)base.CloneComponent();
            copy.onClick = new ButtonClickedEvent();
            return copy;
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool on;

        public bool isOn
        {
            get => on;
            set { if (on == value) return; on = value; onValueChanged.Invoke(value); }
        }

        internal override Component CloneComponent()
        {
            var copy = (Toggle)base.CloneComponent();
            copy.onValueChanged = new ToggleEvent();
            return copy;
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public int characterLimit;
        string value = "";

        public string text
        {
            get => value;
            set
            {
                value ??= "";
                if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
                if (this.value == value) return;
                this.value = value;
                onValueChanged.Invoke(value);
            }
        }

        internal override Component CloneComponent()
        {
            var copy = (InputField)base.CloneComponent();
            copy.onValueChanged = new OnChangeEvent();
            return copy;
        }
    }
}
