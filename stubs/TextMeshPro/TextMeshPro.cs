// Stand-in for TextMeshPro (TMP text components): not the package itself; only the members this project calls.
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>A text label: holds its string; colour, enabled and rectTransform come from Graphic.</summary>
    public abstract class TMP_Text : MaskableGraphic
    {
        private string m_text = string.Empty;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value ?? string.Empty; }
        }
    }

    /// <summary>The UI (canvas) text label.</summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
