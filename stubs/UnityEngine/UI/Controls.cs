// Stand-in for Unity's UI controls: Selectable, Button, InputField, Slider, Scrollbar, Dropdown, LayoutElement, LayoutRebuilder.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Imitates Unity's UI controls: value setters clamp, skip equal values and then raise their
    /// events, while Selectable's checks gate clicks and end-of-edit.
    /// </summary>
    public class Selectable : UIBehaviour, IDeselectHandler
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        // Its own flag and every enabled CanvasGroup on it or above it, up to a group that ignores its parents.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (g.enabled && !g.interactable) return false;
                    if (g.ignoreParentGroups) stop = true;
                }
                if (stop) break;
            }
            return true;
        }

        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    // What Unity's InputField and TMP_InputField share here: the text, its events, and the label and placeholder that show it.
    public abstract class TextInputBase : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] protected string m_Text = "";
        [SerializeField] protected Graphic m_Placeholder = null;
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();

        public string text
        {
            get => m_Text;
            set
            {
                // No character limit or content-type filtering is applied here, unlike Unity's
                // InputField, which enforces both when text is set.
                value = value ?? "";
                if (m_Text == value) return;
                m_Text = value;
                UpdateLabel();
                m_OnValueChanged.Invoke(m_Text);
            }
        }
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }

        protected override void OnEnable() { base.OnEnable(); UpdateLabel(); }

        // Leaving the field ends the edit, as when the user taps elsewhere.
        public override void OnDeselect(BaseEventData eventData)
        {
            // Unity raises onEndEdit only when a focused field is deactivated; here any deselect
            // of an active, interactable field raises it.
            if (IsActive() && IsInteractable()) m_OnEndEdit.Invoke(m_Text);
            base.OnDeselect(eventData);
        }

        // The placeholder shows while the text is empty; the label shows the text.
        protected void UpdateLabel()
        {
            if (m_Placeholder != null) m_Placeholder.enabled = m_Text.Length == 0;
            SetLabel(m_Text);
        }

        protected abstract void SetLabel(string shown);
    }

    public class InputField : TextInputBase
    {
        /// <summary>
        /// Unity's ContentType has more values, such as IntegerNumber, EmailAddress and Custom.
        /// </summary>
        public enum ContentType { Standard, Password, Pin }

        [SerializeField] ContentType m_ContentType = ContentType.Standard;
        [SerializeField] Text m_TextComponent = null;

        public ContentType contentType { get => m_ContentType; set => m_ContentType = value; }

        public void ForceLabelUpdate() => UpdateLabel();

        // masked for a password or PIN
        protected override void SetLabel(string shown)
        {
            bool masked = m_ContentType == ContentType.Password || m_ContentType == ContentType.Pin;
            if (m_TextComponent != null) m_TextComponent.text = masked ? new string('*', shown.Length) : shown;
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue = 0, m_MaxValue = 1, m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public virtual float value
        {
            get => m_Value;
            set
            {
                value = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (m_Value == value) return;
                m_Value = value;
                m_OnValueChanged.Invoke(value);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        public class ScrollEvent : UnityEvent<float> { }

        [SerializeField] float m_Value;
        [SerializeField] ScrollEvent m_OnValueChanged = new ScrollEvent();

        public float value
        {
            get => m_Value;
            set
            {
                value = Mathf.Clamp01(value);
                if (m_Value == value) return;
                m_Value = value;
                m_OnValueChanged.Invoke(value);
            }
        }
        public ScrollEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
    }

    public class Dropdown : Selectable { }

    public class LayoutElement : UIBehaviour { }

    public class LayoutRebuilder
    {
        // No layout groups are used, so there is no layout to compute: sizes and positions are as set.
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
