/*
 * Runs a geyser that counts idle loops, then fires an upward stream that grows, shrinks and
 * damages what its ray hits. Update advances a timer while the geyser is idle, and after enough
 * loops BeginDischarge shows the stream. ProcessDischarge then calls UpdateProjectile every frame
 * for dischargeTime seconds, and EndDischarge hides the stream. UpdateProjectile turns a 0 to 1
 * growth value into a length and cuts it short at the first hit. It damages that target at most
 * once per DamageInterval, then places and scales the stream sprites and texture. Start must run
 * first: it reads CycleCustomValues if present, copies the stream material, turns both stream
 * objects a quarter turn and hides them.
 */
using UnityEngine;
using System.Collections;
using FMODUnity;
using FMOD.Studio;

public class GeyserHazard : MonoBehaviour
{
    [System.Serializable]
    private class GeyserAttributes
    {
        [SerializeField]
        private LayerMask collisionLayers;

        [SerializeField]
        private float length;

        [SerializeField]
        private int damage;

        [SerializeField]
        private float damageInterval;

        [SerializeField]
        private float growthRate;

        [SerializeField]
        private float shrinkRate;

        [SerializeField]
        private Health.DamageTYPE damageType = Health.DamageTYPE.ice;

        public LayerMask CollisionLayers
        {
            get { return collisionLayers; }
        }

        public float Length
        {
            get { return length; }
        }

        public int Damage
        {
            get { return damage; }
        }

        public float DamageInterval
        {
            get { return damageInterval; }
        }

        public Health.DamageTYPE DamageType
        {
            get { return damageType; }
        }

        public float GrowthRate
        {
            get { return growthRate; }
        }

        public float ShrinkRate
        {
            get { return shrinkRate; }
        }
    }

    [System.Serializable]
    private class CycleAttributes
    {
        [SerializeField]
        private int loopCount;

        [SerializeField]
        private float loopLength;

        [SerializeField]
        private int sequenceIndex;

        public int LoopCount
        {
            get { return loopCount; }
            set { loopCount = value; }
        }

        public float LoopLength
        {
            get { return loopLength; }
            set { loopLength = value; }
        }

        public int SequenceIndex
        {
            get { return sequenceIndex; }
            set { sequenceIndex = value; }
        }
    }

    [SerializeField]
    private GameObject stream, streamEnd;

    [SerializeField]
    private float dischargeTime;

	[SerializeField]
	[Tooltip("Time before the geyser starts shrinking")]
	private float shrinkDelay;

    [SerializeField]
    private bool usesDots;

    [SerializeField]
    private GameObject dotObject;

    [SerializeField]
    private string dotKey;

    [SerializeField]
    private GeyserAttributes geyserAttributes;

	[SerializeField]
	[EventRef]
	private string shootSoundPath;

    private EventInstance shootSound;

    /// <summary>
    /// Without a CycleCustomValues component, all three values stay 0, and Update then starts a
    /// discharge on the first idle frame with any elapsed time.
    /// </summary>
    private CycleAttributes cycleAttributes = new CycleAttributes();

    private Material streamMaterial;

    private float sizeDifference;

    private float currentLoopTime;

    private int currentLoopIndex;

    private int currentSequenceIndex;

    private float currentDischargeTime;

    private float currentGrowthTime;

    private float currentAttackTime;

    private bool discharging;

    private void Start()
    {
		shootSound = RuntimeManager.CreateInstance(shootSoundPath);
		AudioController.Start(shootSound, "shoot", 0, new FMOD.ATTRIBUTES_3D());

        CycleCustomValues cycleValues = GetComponent<CycleCustomValues>();

        if (cycleValues != null)
        {
            cycleAttributes.LoopCount = cycleValues.LoopCount;
            cycleAttributes.LoopLength = cycleValues.LoopLength;
            cycleAttributes.SequenceIndex = cycleValues.SequenceIndex;
        }

        Renderer streamRenderer = stream.GetComponent<Renderer>();

        if (streamRenderer == null)
        {
            streamRenderer = stream.GetComponentInChildren<Renderer>();
        }

        Vector3 streamSize = streamRenderer.bounds.size;
		// The renderer's world width is read before the rotation below; a width of 0.5 gives 0.5,
		// which makes the stream 1.5 times its length in UpdateProjectile.
		sizeDifference = 1 - streamSize.x;
		// The copy is assigned back to the renderer, so the texture scaling in UpdateProjectile
		// changes this copy.
		streamMaterial = new Material(streamRenderer.material);

        streamRenderer.material = streamMaterial;

        // Local x is turned a quarter turn about z, and the Translate calls along Vector3.right in
        // UpdateProjectile use these local axes.
        stream.transform.Rotate(0.0f, 0.0f, 90);
        streamEnd.transform.Rotate(0.0f, 0.0f, 90);

        stream.SetActive(false);
        streamEnd.SetActive(false);
    }

    private void Update()
    {
        if (!discharging)
        {
            currentLoopTime += NetTime.deltaTime;
            // The loop index is not reset until discharge, so once LoopCount is reached every
            // further loop also advances the sequence. With LoopCount 2 and SequenceIndex 3,
            // discharge follows the fifth loop.
            if (currentLoopTime > cycleAttributes.LoopLength)
            {
                currentLoopIndex++;
                if (currentLoopIndex >= cycleAttributes.LoopCount)
                {
                    currentSequenceIndex++;
                    if (currentSequenceIndex >= cycleAttributes.SequenceIndex)
                    {
                        currentLoopIndex = 0;
                        currentSequenceIndex = 0;
                        StartCoroutine(BeginDischarge());
                    }
                }
                // The timer restarts on every completed loop, whether or not a discharge began.
                currentLoopTime = 0;
            }
        }
    }

    private IEnumerator BeginDischarge()
    {
        discharging = true;

        stream.SetActive(true);
        streamEnd.SetActive(true);

        // Starting the timer at the full interval lets the first hit of a discharge deal damage at
        // once.
        currentAttackTime = geyserAttributes.DamageInterval;
        currentDischargeTime = 0;
        currentGrowthTime = 0;

        yield return StartCoroutine(ProcessDischarge());
    }

    private IEnumerator ProcessDischarge()
    {
        do
        {
            AudioController.Set3DAttributes(shootSound, base.transform.position.To3DAttributes());
            AudioController.SetParameterValue(shootSound, "shoot", 0.5f);

			// The stream grows while elapsed discharge time is below shrinkDelay and shrinks
			// afterwards at ShrinkRate.
			if (shrinkDelay > currentDischargeTime)
			{
				UpdateProjectile(geyserAttributes.GrowthRate);
			}
			else
			{
				UpdateProjectile(-geyserAttributes.ShrinkRate);
			}

            currentDischargeTime += NetTime.deltaTime;
            yield return null;
        }
		while (dischargeTime > currentDischargeTime);

        // The do-while runs at least one frame of updates even when dischargeTime is 0.
        EndDischarge();
    }

    public void UpdateProjectile(float aRate)
    {
        float projectileLength = geyserAttributes.Length;

        // With GrowthRate 2 and a 0.02 second frame, growth rises 0.04 per frame and reaches full
        // length after 0.5 seconds; the negative shrink rate lowers it to no less than 0.
        currentGrowthTime = Mathf.Clamp(currentGrowthTime + NetTime.deltaTime * aRate, 0, 1);

        projectileLength = Mathf.Lerp(0, geyserAttributes.Length, currentGrowthTime);
        projectileLength = Mathf.Clamp(projectileLength, 0, geyserAttributes.Length);

        currentAttackTime += NetTime.deltaTime;
        RaycastHit2D rayHit = Physics2D.Raycast(gameObject.transform.position, Vector3.up, projectileLength, geyserAttributes.CollisionLayers);
        if (rayHit.collider != null)
        {
            // A hit cuts the stream at the contact point and sets growth to that fraction, so
            // growth continues from there. With Length 4 and a hit 1 unit away, growth becomes
            // 0.25.
            projectileLength = Vector3.Distance(rayHit.point, gameObject.transform.position);
            currentGrowthTime = projectileLength / geyserAttributes.Length;
            // Damage applies only on frames with a hit, at most once per interval; the timer keeps
            // counting between hits, so a new hit after a gap damages immediately.
            if (currentAttackTime >= geyserAttributes.DamageInterval)
            {
                AttemptToDamage(rayHit.collider);
                currentAttackTime = 0;
            }
        }

        streamEnd.transform.position = gameObject.transform.position;
        streamEnd.transform.Translate(Vector3.right * projectileLength);

        stream.transform.position = gameObject.transform.position;
		// The x scale is negative, length times (1 + sizeDifference), and z is 1; with length 2
		// and sizeDifference 0.5, x is -3.
		stream.transform.localScale = (Vector3.left * (projectileLength + (sizeDifference * projectileLength))) + (Vector3.up * stream.transform.localScale.y) + Vector3.forward;
        // Moving half the length along local x centers the stream between the geyser and
        // streamEnd.
        stream.transform.Translate(Vector3.right * (projectileLength / 2));

        Vector3 scale = stream.transform.localScale;
        // Texture tiling follows the stream's size, 0.05 per unit of x scale, so an x scale of -3
        // gives 0.15; the texture's y tiling is kept.
        scale.x = 0.1f * Mathf.Abs(scale.x) / 2;
        scale.y = streamMaterial.GetTextureScale("_MainTex").y;
        streamMaterial.SetTextureScale("_MainTex", scale);
    }

    private void EndDischarge()
    {
        stream.SetActive(false);
        streamEnd.SetActive(false);

        if (shootSound != null)
        {
            AudioController.SetParameterValue(shootSound, "shoot", 0.0f);
        }

        discharging = false;
    }

    private void AttemptToDamage(Collider2D aCollider)
    {
        Health health = aCollider.gameObject.GetComponent<Health>();

        if (health == null)
        {
            // A collider on a child part falls back to the Health on its root.
            health = aCollider.transform.root.GetComponent<Health>();
        }

        // A Weakpoint tag marks the damage as a weakpoint hit, and the same flag goes to the
        // damage-over-time entry.
        if (aCollider.transform.gameObject.CompareTag("Weakpoint"))
        {
            DealDamage(health, geyserAttributes.Damage, true);
        }
        else
        {
            DealDamage(health, geyserAttributes.Damage);
        }

        if(usesDots && health != null)
        {
            // Damage over time is added only when usesDots is set and a Health was found, matching
            // DealDamage's null check.
            health.AddToDotList(dotKey, dotObject, aCollider.gameObject.CompareTag("Weakpoint"));
        }
    }

    private void DealDamage(Health otherHealth, int damage)
    {
        DealDamage(otherHealth, damage, false);
    }

    private void DealDamage(Health otherHealth, int damage, bool isWeakpoint)
    {
        if (otherHealth != null)
        {
            otherHealth.DoDamage(damage, gameObject, geyserAttributes.DamageType, isWeakpoint,
                false, false);
        }
    }

    private void OnDisable()
    {
        // Coroutines are stopped and the stream hidden, which also clears discharging so counting
        // resumes on the next enable.
        StopAllCoroutines();
        EndDischarge();
    }
}
