using TMPro;
using UnityEngine;

/// <summary>
/// Puts already translated text (Lean Localization phrases, rich text allowed) on labels.
/// Persists across scenes.
/// </summary>
public class LocalizationController : MonoBehaviour
{
    public static LocalizationController loc;

    private void Awake()
    {
        if (loc == null)
        {
            DontDestroyOnLoad(gameObject);
            loc = this;
        }
        else if (loc != this)
        {
            Destroy(gameObject);
        }
    }

    public void SetText(TextMeshProUGUI target, string text)
    {
        target.text = text;
    }
}
