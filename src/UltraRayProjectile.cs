using UnityEngine;

/// <summary>
/// The projectile logic of ultra ray weapons
/// Grows over time instead of instantly appearing at maximum capacity
/// </summary>
public class UltraRayProjectile : PoolableObject
{
	[HideInInspector]
	public GameObject		shooter				=		null;

	/*			The growth speed of the ray
	 * This multiplies by Time.deltaTime, into the current time, then lerps the between 0 and max length
	 */
	[SerializeField]
	private float			growthRate			=		1.0f;
	[SerializeField]
	private GameObject		beamEnd				=		null;
	[SerializeField]
	private GameObject		beam				=		null;
	[SerializeField]
	private GameObject		muzzleFlash			=		null;
	[SerializeField]
	private LayerMask		allHitLayers;
	[SerializeField]
	private GameObject[]	dotObjects;

	[SerializeField]
	private Health.DamageTYPE damageType		=		Health.DamageTYPE.none;
	[SerializeField]
	private int			 	damage				=		0;
	[SerializeField]
	private float        	damageInterval		=		0.0f;
    private string          dotKey;

	/// <summary>
	/// Set by Initialize as 1 minus the beam renderer's world width, so a 0.8-wide sprite gives 0.2
	/// and the x scale becomes length * 1.2.
	/// </summary>
	private float			sizeDifference		=		0.0f;
	private float			currentTime			=		0.0f;
	private float 			attackTime			=		0.0f;
	/// <summary>
	/// Sized to one so the raycast only ever records the first hit and allocates nothing per frame.
	/// </summary>
	private RaycastHit2D[]	beamRaycast			=		new RaycastHit2D[1];
	private Material		beamMaterial;

	/*			Resets projectile data for the pool
	 * 
	 */
	public override void RePool()
	{
		// Clearing both timers makes a reused beam grow from zero and wait a full damage interval
		// before its first hit.
		currentTime			=		0.0f;
		attackTime			=		0.0f;

		base.RePool();
	}

	/*			Initialization
	 * Grab the correct renderer for the beam
	 * Grab necessary size data off the beam renderer's bounding box
	 */
	public override void Initialize()
	{
		base.Initialize();
		Renderer beamRenderer = beam.GetComponent<Renderer>();
		if (beamRenderer == null)
		{
			beamRenderer = beam.GetComponentInChildren<Renderer>();
		}

		Vector3 textureDimensions = beamRenderer.bounds.size;
		sizeDifference = 1 - textureDimensions.x;

		// The material is copied so the texture scale set each frame changes only this beam, not
		// every beam sharing the asset.
		beamMaterial = new Material(beamRenderer.material);
		beamRenderer.material = beamMaterial;
	}

	/*		Drives the projectile's logic
	 * Sets up the logic, then applies damage if relevant to the raycast data from the logic
	 * 
	 * @param aMaxLength - maximum length the beam can reach in this projectile's lifetime
	 * Determines how far the beam will grow until it hits something, or reaches maximum length
	 * 
	 * @param aPivot - the weapon's firing pivot
	 * 
	 * @param aDirection - the direction of the projectile
	 */
	public void UpdateProjectile(float aMaxLength, GameObject aPivot, Vector3 aDirection)
	{
		float length						=		aMaxLength;
		// currentTime is the growth fraction: at growthRate 2 the beam reaches full length after
		// half a second.
		currentTime							+=		NetTime.deltaTime * growthRate;
		length								=		Mathf.Lerp(0.0f, aMaxLength, currentTime);
		// Lerp already clamps its fraction to 0..1, so this clamp only guards the result against a
		// negative aMaxLength.
		length								=		Mathf.Clamp(length, 0.0f, aMaxLength);

		attackTime							+=		NetTime.deltaTime;
		// The cast uses the grown length, so targets beyond the current tip are not hit yet.
		if (Physics2D.RaycastNonAlloc(aPivot.transform.position, aDirection, beamRaycast, length, allHitLayers) > 0)
		{
			length							=		Vector3.Distance(beamRaycast[0].point, aPivot.transform.position);
			// Growth restarts from the hit distance, so once the obstacle moves the beam keeps
			// growing from there rather than jumping to full length.
			currentTime						=		(length / aMaxLength);

			// Damage is applied at most once per damageInterval while the beam stays on a target;
			// with an interval of zero it applies every frame with a hit.
			if (attackTime >= damageInterval)
			{
                AttemptToDamage(beamRaycast[0].collider);
                attackTime          =       0.0f;
			}
		}

		float angle							=		Mathf.Atan2(aDirection.y, aDirection.x) * 180 / Mathf.PI;
		Quaternion rotation					=		Quaternion.AngleAxis(angle, Vector3.forward);

		gameObject.transform.position		=		aPivot.transform.position;
		muzzleFlash.transform.position		=		aPivot.transform.position;
		muzzleFlash.transform.rotation		=		rotation;
		beamEnd.transform.position			=		aPivot.transform.position;
		beamEnd.transform.rotation			=		rotation;
		beamEnd.transform.Translate(Vector3.right * length);
		beam.transform.position				=		aPivot.transform.position;
		// Scale only stretches along x; y keeps the prefab's value and z is fixed at 1.
		beam.transform.localScale			=		(Vector3.right * (length + sizeDifference * length)) + (Vector3.up * beam.transform.localScale.y) + 
													Vector3.forward;
		beam.transform.rotation				=		rotation;
		// The beam sprite is centred on its pivot, so it is moved forward half its length to start
		// at the muzzle.
		beam.transform.Translate(Vector3.right * length / 2);

		Vector3 textureScaleDirection		=		beam.transform.localScale;
		// Texture tiling follows beam length so the texture keeps its density instead of
		// stretching: an x scale of 12 tiles 0.6 times.
		textureScaleDirection.x				=		(0.1f * Mathf.Abs(textureScaleDirection.x)) / 2.0f;
		textureScaleDirection.y				=		beamMaterial.GetTextureScale("_MainTex").y;
		beamMaterial.SetTextureScale("_MainTex", textureScaleDirection);
	}

	/*				Attempts to damage the collider given
	 * Only damages on weakpoints or objects that can be hurt
	 * 
	 * @param aCollider - the collider to attempt to damage
	 */
	private void AttemptToDamage(Collider2D aCollider)
	{
		Health otherHealth						=		aCollider.gameObject.GetComponent<Health>();
		if (otherHealth == null)
		{
			// Falls back to the root's Health for colliders on child parts of a larger object.
			otherHealth							=		aCollider.transform.root.GetComponent<Health>();
		}

		/*			Flag hits on weakpoints	 */
		if (aCollider.transform.gameObject.tag == "Weakpoint")
		{
			DealDamage(otherHealth, damage, true);
		}
		else
		{
			DealDamage(otherHealth, damage);
		}
	}

	/*			Passes damage info to the health script of the given collider
	 * 
	 * @param otherHealth - the health to apply damage to
	 * @param damage - the amount of damage to deal
	 * @param isWeakpoint - determines if the object is or isn't a weakpoint
	 */
	private void DealDamage(Health otherHealth, int damage)
	{
		DealDamage(otherHealth, damage, false);
	}
	private void DealDamage(Health otherHealth, int damage, bool isWeakpoint)
	{
        if (otherHealth != null)
		{
            otherHealth.DoDamage(damage, shooter, damageType, isWeakpoint, false, false);
			NetRandom.LogFull("URP hit " + otherHealth.gameObject.name + " at " + NetTools.ToFixed(otherHealth.gameObject.transform.position) + " for " + damage + " dmg.");
            // The damage-over-time effect is picked from dotObjects with NetRandom, the same
            // source used for the logged hits; the key is "Ultra" plus the chosen index.
            int index = NetRandom.Range(0, dotObjects.Length);
            dotKey = "Ultra" + index;
            otherHealth.AddToDotList(dotKey, dotObjects[index], isWeakpoint);
		}
	}
}
