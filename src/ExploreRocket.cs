/*
 * Animates the player's rocket for the explore screen. ExploreController calls StartFlying while
 * time remains, StopFlying when it runs out, and InitialCollect when it had already run out.
 * Flying launches the player's rigidbody upward, points the camera at the player and shows the
 * star particles. Stopping places the planet above the rocket, pans the camera to it and then
 * shows the gift panel.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class ExploreRocket : MonoBehaviour
{
    public GameObject stars_ps;
    public GameObject planet;
    
    public void StartFlying(){
        StartCoroutine(StartFlyingCO());
    }

    public IEnumerator StartFlyingCO(){
        Player.p.rb2d.simulated = true;
        Player.p.rb2d.AddForce(new Vector2(0, 20f), ForceMode2D.Impulse);
        Player.p.trailPkTransform.gameObject.SetActive(true);
        CustomCamera.cc.lerp_time = 10f;
        CustomCamera.cc.target = Player.p.transform;
        stars_ps.SetActive(true);
        yield return new WaitForSecondsRealtime(.5f);
        Player.p.breakMode = true;
        CustomCamera.cc.StartBoostShake();
        yield return new WaitForSecondsRealtime(1f);
        // This loop has no exit: every 3 seconds a new random whole local x from -10 to 9 is
        // tweened over 2 seconds.
        while (true){
            transform.DOLocalMoveX(Random.Range(-10, 10), 2);
            yield return new WaitForSecondsRealtime(3);
        }

    }

    public void StopFlying()
    {
        StartCoroutine(StopFlyingCO());
    }

    public IEnumerator StopFlyingCO()
    {
        Player.p.breakMode = false;
        planet.SetActive(true);
        stars_ps.SetActive(false);
        // The planet is set 20 units above the rocket, and the camera, given a shorter lerp time,
        // pans up to it.
        planet.transform.position = new Vector3(transform.position.x, transform.position.y + 20f, transform.position.z);
        CustomCamera.cc.target = planet.transform;
        CustomCamera.cc.lerp_time = 2f;
        GetComponent<AudioSource>().enabled = false;
        yield return new WaitForSecondsRealtime(2f);
        Player.p.rb2d.simulated = false;
        GiftPanel.gp.ShowGift();
    }

    public void InitialCollect()
    {
        StartCoroutine(InitialFlyingCO());
    }

    public IEnumerator InitialFlyingCO()
    {
        Player.p.rb2d.simulated = true;
        Player.p.rb2d.AddForce(new Vector2(0, 20f), ForceMode2D.Impulse);
        Player.p.trailPkTransform.gameObject.SetActive(true);
        CustomCamera.cc.lerp_time = 10f;
        CustomCamera.cc.target = Player.p.transform;
        stars_ps.SetActive(true);
        Player.p.breakMode = true;
        yield return new WaitForSecondsRealtime(2f);
        // This is a short flight with no sideways drift; after 2 seconds it goes straight into the
        // normal landing and gift sequence.
        StopFlying();
    }
}
