/*
 * Animates a beam dropping straight down at a fixed speed until its lower edge reaches a ground
 * height. When it lands it hides the sprite, takes a teleport or explosion effect from a pool, and
 * detonates it at the ground point. It then times out its looping FMOD sound. Callers pass owner,
 * telefrag mode and colours through Initialize, set the column and floor with SetXPosition and
 * SetGroundLevel, and poll GetFinished to learn when it has landed.
 */
using UnityEngine;
using FMOD.Studio;

public class BeamIn : MonoBehaviour {

    [SerializeField]
    float speed;

    [SerializeField]
    SpriteRenderer sr;

    [SerializeField]
    GameObject beamInExplosion;

    [SerializeField]
    GameObject beamInTeleport;

    [SerializeField]
    AnimationClip teleportAnimation;

    [SerializeField]
    [FMODUnity.EventRef]
    string beamSoundPath;

    [SerializeField]
    Light beamLight;

    /// <summary>
    /// Set true on the frame the beam reaches the ground; travel is cleared at the same time, so
    /// both flags flip together.
    /// </summary>
    bool finished;
    bool travel = true;
    bool doesTelefrag;
    /// <summary>
    /// Held as Fixed32, like halfHeight, so the landing comparison uses the same fixed-point maths
    /// as NetTools.Translate.
    /// </summary>
    Fixed32 groundLevel;
    Fixed32 halfHeight;
    float explosionTime;
    float currentTime;
    Vector3 tempBeamPosition;
    /// <summary>
    /// Stays null until the beam lands and a pool was found, so Explosion and ExplosionType have no
    /// effect object to read before then.
    /// </summary>
    Explosion explosion;
    GameObject owner;

    EventInstance beamSoundLoop;



    public Explosion Explosion
    {
        get { return explosion; }
    }

    public WeaponSupplier.eExplosionTypes ExplosionType
    {
        get { return explosion.Type; }
    }

	// Use this for initialization
	void Start () {
        // Half the sprite's world height, used to test the beam's lower edge instead of its
        // centre; a sprite 4 units tall gives 2.
        halfHeight = (Fixed32)sr.bounds.size.y / 2;
        // Seconds to wait after landing before the sound is stopped when the beam telefrags.
        explosionTime = 0.4f;
        finished = false;
	}

    public void Initialize(GameObject aOwner, bool aDoesTelefrag, Material aColorizedMaterial, Color aLightColor)
    {
        owner = aOwner;
        doesTelefrag = aDoesTelefrag;
        sr.material = aColorizedMaterial;
        beamLight.color = aLightColor;
    }

    void OnEnable()
    {
        // A new loop instance is created on every enable and OnDisable stops it, so a pooled beam
        // gets fresh audio each time it is reused.
        beamSoundLoop = FMODUnity.RuntimeManager.CreateInstance(beamSoundPath);
        AudioController.Start(beamSoundLoop, "state", 0);
    }
    void Update ()
    {
        if (travel)
        {
            //Quick-fix, the x values of the beam in perfectly line up with the explosion for this to work
            tempBeamPosition = transform.position;
            tempBeamPosition.z = -0.55f;

            transform.position = tempBeamPosition;

            // Moves down by speed times the fixed-point frame time, so the distance follows the
            // networked clock rather than the local frame rate.
            NetTools.Translate(transform, FixedVector2.down * ((Fixed32)speed * NetTime.deltaTime32));
            AudioController.Set3DAttributes(beamSoundLoop, FMODUnity.RuntimeUtils.To3DAttributes(transform.position));
            // Lands once the lower edge is at or below the floor; with halfHeight 2 and
            // groundLevel 0 this fires as soon as y is 2 or less.
            if ((Fixed32)transform.position.y - halfHeight <= groundLevel)
            {
                travel = false;
                finished = true;
                // Shifts the beam down one more half height after landing, so with y = 2 it ends
                // at 0.
                NetTools.Translate(transform, FixedVector2.down * halfHeight);
                NetRandom.Log("Beam finishes at " + transform.position);
                // Switching the "state" parameter from 0 to 1 moves the running loop event on to
                // its landing stage.
                AudioController.SetParameterValue(beamSoundLoop, "state", 1);
                sr.enabled = false;
                ObjectPool pool;

                // Without telefrag the teleport effect is pooled; with telefrag the explosion
                // effect is used instead.
                if (!doesTelefrag)
                {
                   pool = HiveManager.Instance.GetPool(beamInTeleport);
                }
                else
                {
                    pool = HiveManager.Instance.GetPool(beamInExplosion);
                }

                // With no pool the beam still counts as finished, but explosion stays null and
                // GetTeleportPosition falls back to the beam's own position.
                if(pool != null) {
                    explosion = pool.GetObjectComponent<Explosion>();
                    explosion.Setup(owner, GetGroundPosition(), sr.material, beamLight.color);
                    explosion.Detonate(true);
                }
            }
        }
        else
        {
            currentTime += NetTime.deltaTime;
            // After landing, the sound stops after 0.4 s for a telefrag, or 0.3 s before the
            // teleport clip ends otherwise. With a 1.5 s clip that is 1.2 s.
            if(doesTelefrag && currentTime >= explosionTime ||
                !doesTelefrag && currentTime >= teleportAnimation.length - 0.3)
            {
                UnloadFMODEvent();
            }
        }

    }

    public void SetXPosition(float aValue)
    {
        Vector3 tempPos = transform.position;
        tempPos.x = aValue;
        transform.position = tempPos;
    }

    public void SetGroundLevel(float aValue)
    {
        groundLevel = (Fixed32)aValue;
    }

    public Vector3 GetGroundPosition()
    {
        // Pairs the beam's current x with the ground height and a z of 0; this is the point where
        // the effect is set up.
        return new Vector3(transform.position.x, (float)groundLevel, 0);
    }
    public Vector3 GetTeleportPosition()
    {
        //bad hack for shitty asset that doesn't stay on ground
        if(explosion != null)
        {
            return explosion.transform.position;
        }
        else
        {
            return transform.position;
        }
    }

    public void DestroyThis()
    {
        UnloadFMODEvent();
        Destroy(gameObject);
    }

    public float GetHalfHeight
    {
        get { return (float)halfHeight; }
    }

    public bool GetFinished
    {
        get { return finished; }
    }

    void OnDisable()
    {
        UnloadFMODEvent();
    }

    public void ColorizeBeamEffects(Material colorizedMaterial, Color lightColor)
    {
        sr.material = colorizedMaterial;
        beamLight.color = lightColor;
    }

    private void UnloadFMODEvent()
    {
        // ALLOWFADEOUT lets the loop fade instead of cutting off; DestroyThis, OnDisable and the
        // landing timer all end here.
        AudioController.Stop(beamSoundLoop, null, 0f, STOP_MODE.ALLOWFADEOUT);
    }
}
