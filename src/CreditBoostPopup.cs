using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// "Boost activated" popup of the credits panel. After it has shown, the credits of this run are
/// doubled, which then leads on to the final panel.
/// </summary>
public class CreditBoostPopup : MonoBehaviour
{
    public RectTransform window;

    public float show_time = 1.5f;

    public void Open()
    {
        gameObject.SetActive(true);
        StartCoroutine(OpenCo());
    }

    private IEnumerator OpenCo()
    {
        window.DOScale(1f, 0.2f).SetUpdate(true);
        yield return new WaitForSecondsRealtime(show_time);
        window.DOScale(0f, 0.2f).SetUpdate(true);
        yield return new WaitForSecondsRealtime(0.2f);
        CreditsPanel.cp.DoubleAfter();
    }
}
