using UnityEngine;

namespace Lean.Localization
{
    /// <summary>This component allows you to get a Slider value and send it to a LeanLocalizedTextArgs component.</summary>
    public class LeanSliderToArg : MonoBehaviour
    {
        [Tooltip("The slider we're getting values from")]
        public UnityEngine.UI.Slider Slider;

        [Tooltip("The LeanLocalizedTextArgs we will send arguments to")]
        public LeanLocalizedTextArgs LocalizedTextArgs;

        public void OnValueChanged(float value)
        {
            if (LocalizedTextArgs != null)
            {
                // The slider value always goes into argument index 0.
                LocalizedTextArgs.SetArg(value, 0);
            }
        }

        protected virtual void Awake()
        {
            // Pushes the initial slider value so the text is correct before any change event; both
            // references are required.
            if (Slider != null && LocalizedTextArgs != null)
            {
                LocalizedTextArgs.SetArg(Slider.value, 0);
            }
        }
    }
}
