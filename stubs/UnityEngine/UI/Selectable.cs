// Stand-in for Unity (UnityEngine.UI selectables: Button, Toggle, ToggleGroup, InputField), written for this project from the scripts' calls.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        /// <summary>
        /// Only this control's own flag counts here; Unity's IsInteractable also returns false when
        /// a parent CanvasGroup blocks interaction.
        /// </summary>
        public virtual bool IsInteractable() { return m_Interactable; }

        // Whether a tap or typing from the console reaches this control.
        internal bool Tappable { get { return IsActive() && IsInteractable(); } }

        // Runs a console action as the event system runs a handler: an exception is logged.
        internal static bool Tap(UnityAction action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        internal string Disabled { get { return IsInteractable() ? "" : " (disabled)"; } }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } }

        internal override string ConsoleState() { return "Button" + Disabled; }

        internal override bool ConsoleClick() { return Tappable && Tap(m_OnClick.Invoke); }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;

        public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        [SerializeField] ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged { get { return m_OnValueChanged; } }

        public ToggleGroup group { get { return m_Group; } set { m_Group = value; } }

        // A change fires onValueChanged; in a group without switch-off the toggle that is on stays on.
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value || (!value && m_Group != null && !m_Group.allowSwitchOff && m_Group.IsActive()))
                    return;
                Switch(value);
            }
        }

        void Switch(bool value)
        {
            m_IsOn = value;
            if (value && m_Group != null)
                foreach (var t in FindObjectsOfType<Toggle>())
                    if (t != this && t.m_Group == m_Group && t.m_IsOn)
                        t.Switch(false);
            m_OnValueChanged.Invoke(value);
        }

        internal override string ConsoleState() { return "Toggle " + (m_IsOn ? "on" : "off") + Disabled; }

        internal override bool ConsoleClick() { return Tappable && Tap(() => isOn = !isOn); }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }

        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        // The Text that shows what was typed, as the screen reads it.
        [SerializeField] Text m_TextComponent;
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();

        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } }

        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } }

        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (m_Text == value)
                    return;
                SetText(value);
                m_OnValueChanged.Invoke(value);
            }
        }

        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }

        void SetText(string value)
        {
            m_Text = value;
            if (m_TextComponent != null)
                m_TextComponent.text = value;
        }

        internal override string ConsoleState() { return "InputField \"" + m_Text + "\"" + Disabled; }

        // Typing: the new text, onValueChanged, then onEndEdit as when the keyboard closes.
        internal override bool ConsoleType(string text)
        {
            return Tappable && Tap(() =>
            {
                SetText(text ?? "");
                m_OnValueChanged.Invoke(m_Text);
                m_OnEndEdit.Invoke(m_Text);
            });
        }
    }
}
