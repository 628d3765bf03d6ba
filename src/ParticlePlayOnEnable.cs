/*
 * Ties a particle system to its object's activation: it plays on every enable and stops on disable
 * if still playing.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticlePlayOnEnable: MonoBehaviour
{
    private ParticleSystem pSystem;
    
    private void Awake()
    {
        pSystem = GetComponent<ParticleSystem>();
    }

    private void OnEnable()
    {
        pSystem.Play();
    }


    private void OnDisable()
    {
        if (pSystem.isPlaying)
        {
            pSystem.Stop();
        }
    }
}
