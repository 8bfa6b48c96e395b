/*
 * Sets this object's particle renderer sorting layer on Start, and does nothing if there is no
 * renderer.
 */
using UnityEngine;

public class SetParticleSortingLayer : MonoBehaviour
{
    public string sortingLayerName;

    void Start()
    {
        ParticleSystemRenderer renderer = GetComponent<ParticleSystemRenderer>();
        if (renderer != null)
        {
            renderer.sortingLayerName = sortingLayerName;
        }
    }
}
