/*
 * Press feedback for a UI element: Down shrinks it over 0.2 seconds; Up snaps it back and plays an
 * optional sound.
 */
using DG.Tweening;
using UnityEngine;

public class ButtonFX : MonoBehaviour
{
    public AudioClip down_SFX;
    private RectTransform rect;

    public bool do_scale = true;
    public float scaleAmount = 0.8f;

    void Start()
    {
        rect = GetComponent<RectTransform>();
    }

    public void Down()
    {
        // Kills any running tween on the rect so Up and Down don't fight.
        rect.DOKill();

        if (do_scale)
            rect.DOScale(scaleAmount, 0.2f);
    }

    public void Up()
    {
        rect.DOKill();

        if (do_scale)
            rect.DOScale(1f , 0);


         if(down_SFX)
             SoundFXController.s.PlaySound(down_SFX);

    }
}
