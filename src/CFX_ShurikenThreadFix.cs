/*
 * On enable, stops and clears every child particle system, then has a coroutine replay them all
 * one frame later.
 */
using UnityEngine;
using System.Collections;

public class CFX_ShurikenThreadFix : MonoBehaviour
{ 
    ParticleSystem[] systems;

    void OnEnable()
    {
        systems = GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem sys in systems)
        {
            sys.Stop(true);
            sys.Clear(true);
        }       
        StartCoroutine("WaitFrame");
    }

    IEnumerator WaitFrame()
    {
        // systems is filled in OnEnable before this runs, so the set replayed is the one just
        // stopped.
        yield return null; //Wait 1 frame
        foreach (ParticleSystem sys in systems)
        {           
            sys.Play(true);           
        }       
    }
}
