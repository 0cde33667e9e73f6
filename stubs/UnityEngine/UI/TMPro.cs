// Stand-in for TextMesh Pro's UI text and input field, as Unity's Text and InputField.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// TMP_Text adds no mesh of its own, so text draws as Graphic's one quad, not as glyphs.
    /// </summary>
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected Color m_fontColor = Color.white;

        public virtual string text { get => m_text; set { if (m_text == value) return; m_text = value; SetVerticesDirty(); } }
        public override Color color { get => m_fontColor; set { if (m_fontColor == value) return; m_fontColor = value; SetVerticesDirty(); } }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : TextInputBase
    {
        [SerializeField] protected TMP_Text m_TextComponent;

        protected override void SetLabel(string shown)
        {
            if (m_TextComponent != null) m_TextComponent.text = shown;
        }
    }
}
