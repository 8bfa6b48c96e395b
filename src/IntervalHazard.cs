/*
 * Switches a 2D trigger hazard on and off in repeating cycles, with matching particle emission.
 * Update starts a cycle whenever NetTime passes the stored cooldown. The ActivateHazard coroutine
 * then enables the collider and particles, waits hazardDuration, and disables both. With
 * randomIntervals set, it rerolls both timings from the min–max range.
 */
using UnityEngine;
using System.Collections;


public class IntervalHazard : Modification {

    public float hazardInterval = 5.0f;
    public float hazardDuration = 5.0f;
    public bool randomIntervals = false;
    public float randomRangeMax = 6.0f;
    public float randomRangeMin = 1.0f;
    public GameObject hazardParticle;
    
    [HideInInspector]
    public ParticleSystem[] particleSystems;

    /// <summary>
    /// Starts at zero, so the first cycle begins on the first Update where NetTime.time is above
    /// zero.
    /// </summary>
    private float cooldown = 0.0f;

    private Collider2D hazardCollider;

    void Start () 
    {
        if( Singleton<GameInfoManager>.Instance.GameSettings.particlesEnabled == true )
        {
            particleSystems = hazardParticle.GetComponentsInChildren<ParticleSystem>();
            
            PlayParticles( false );
        }     

        hazardCollider = GetComponent<Collider2D>();
        hazardCollider.enabled = false;

        if( randomIntervals == true )
        {
            hazardDuration = NetRandom.Range( randomRangeMin, randomRangeMax );
            hazardInterval = NetRandom.Range(  randomRangeMin, randomRangeMax );
        }
    }

    void Update ()
    {
        if( cooldown < NetTime.time )
        {
            // The next start is set one full cycle ahead: with interval 5 and duration 5, a cycle
            // starting at time 12 stays active until 17 and the next one starts at 22. With
            // randomIntervals, this sum uses the values from before ActivateHazard rerolls them.
            cooldown = NetTime.time + hazardInterval +  hazardDuration;
            StartCoroutine( ActivateHazard() );
        }        
    }

    IEnumerator ActivateHazard()
    {
        if( randomIntervals == true )
        {
            hazardDuration = NetRandom.Range(  randomRangeMin, randomRangeMax );
            hazardInterval = NetRandom.Range(  randomRangeMin, randomRangeMax );
        }

        hazardCollider.enabled = true;

        PlayParticles( true );

        yield return NetWaitFor.Seconds( this, hazardDuration );

        PlayParticles( false );

        hazardCollider.enabled = false;

        if( randomIntervals == true )
        {
            hazardDuration = NetRandom.Range( randomRangeMin, randomRangeMax );
            hazardInterval = NetRandom.Range( randomRangeMin, randomRangeMax );
        }
    }

    void PlayParticles(bool status)
    {
        if (Singleton<GameInfoManager>.Instance.GameSettings.particlesEnabled)
        {
            ParticleSystem.EmissionModule eMod = hazardParticle.GetComponent<ParticleSystem>().emission;
            eMod.enabled = status;

            foreach (ParticleSystem ls in particleSystems)
           {
               eMod = ls.emission;
               eMod.enabled = status;
           }
        }
    }
}
