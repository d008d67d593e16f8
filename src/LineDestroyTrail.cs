/*
 * Stops new emission on every listed particle system and lets live particles finish.
 */
using UnityEngine;

public class LineDestroyTrail : MonoBehaviour {

    public ParticleSystem [] particles;

    public void StopAll()
    {
        foreach (var p in particles)
        {
            p.enableEmission = false;
        }
    }
}
