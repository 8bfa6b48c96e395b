/*
 * Switches particle emission on while a renderer on this GameObject is visible to a camera and off
 * while it is not. Start caches each system's emission module and begins with emission disabled.
 */
using UnityEngine;

public class ParticlesVisibilityController : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem[] particleSystems = null;
    ParticleSystem.EmissionModule[] emissionModules;

    void Start()
    {
        emissionModules = new ParticleSystem.EmissionModule[particleSystems.Length];
        for (int i = 0; i < particleSystems.Length; i++)
        {
            // The module is a handle onto its particle system, so setting enabled on the stored
            // copy turns emission on or off for that system. Particles already emitted keep
            // living.
            emissionModules[i] = particleSystems[i].emission;
            emissionModules[i].enabled = false;
        }
    }

    void OnBecameVisible()
    {
        for (int i = 0; i < emissionModules.Length; i++)
        {
            emissionModules[i].enabled = true;
        }
    }

    void OnBecameInvisible()
    {
        for (int i = 0; i < emissionModules.Length; i++)
        {
            emissionModules[i].enabled = false;
        }
    }
}
