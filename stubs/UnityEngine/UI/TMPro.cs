// Stand-in for TextMesh Pro's UI text and input field, as Unity's Text and InputField.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected Color m_fontColor = Color.white;

        public virtual string text { get => m_text; set { if (m_text == value) return; m_text = value; SetVerticesDirty(); } }
        public override Color color { get => m_fontColor; set { if (m_fontColor == value) return; m_fontColor = value; SetVerticesDirty(); } }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] protected string m_Text = "";
        [SerializeField] protected TMP_Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();

        public string text
        {
            get => m_Text;
            set
            {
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

        public override void OnDeselect(BaseEventData eventData)
        {
            if (IsActive() && IsInteractable()) m_OnEndEdit.Invoke(m_Text);
            base.OnDeselect(eventData);
        }

        void UpdateLabel()
        {
            if (m_Placeholder != null) m_Placeholder.enabled = m_Text.Length == 0;
            if (m_TextComponent != null) m_TextComponent.text = m_Text;
        }
    }
}
