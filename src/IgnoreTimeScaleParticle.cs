/*
 * Advances the particle system by real frame time whenever the time scale nearly stops.
 */
using UnityEngine;

public class IgnoreTimeScaleParticle : MonoBehaviour {

    void Update()
    {
        if (Time.timeScale < 0.01f)
        {
            this.GetComponent<ParticleSystem>().Simulate(Time.unscaledDeltaTime, true, false);
        }
    }
}
