/*
 * Periodically overlaps a one-unit square around this object against allHitLayers and applies the
 * status effects of each touched zone's Modification: speed and acceleration modifiers on
 * Phys2dSharedData, damage-over-time, damage, healing and triggers. Each applied zone is recorded
 * by its Key. After a pass, recorded keys not seen in that pass have their effects reversed, so
 * speed penalties are subtracted once on entry and added back on exit. Zones destroyed while
 * applied are reversed from their stored component. EnableCheck(false) and ClearModifications undo
 * everything still recorded.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Check for modification.
/// </summary>
public class CheckForModification : MonoBehaviour 
{
	/// <summary>
	/// The all hit layers.
	/// </summary>
	public LayerMask allHitLayers;
	/// <summary>
	/// For Backpack, slow effects are skipped and, while not listening, liquid only makes it float.
	/// </summary>
	[SerializeField] private OBJECT_TYPE objectType;
	[SerializeField] private float dist = 0.3f;
	[SerializeField] private float checkTimer = 0.1f; 
	private Health health;
	private Phys2dSharedData phys2dData;
	/// <summary>
	/// Copied from checkTimer in Start; later changes to checkTimer are not read.
	/// </summary>
	private Fixed32 checkRate = (Fixed32)0.0f;
	private Fixed32 currentTime = (Fixed32)0.0f;
	/// <summary>
	/// Only read for the Backpack liquid case.
	/// </summary>
	private bool isListening = true;
	//legacy modification dictionary will be deprecated when all modification are converted into "can mutiple active" modifications
	private Dictionary<string, GameObject> legacyModifications = new Dictionary<string, GameObject>();
	/// <summary>
	/// Keys applied in the current pass, emptied after each pass.
	/// </summary>
	private HashSet<string> currentModifications = new HashSet<string>();
	// Component of each applied zone, kept so its effects can be reversed after the zone is destroyed.
	private Dictionary<string, Modification> legacyModificationComponents = new Dictionary<string, Modification>();

	public bool Listening
	{
		get {
			return isListening;
		}
		set {
			isListening = value;
		}
	}

	private void Start()
	{
		health = GetComponent<Health>();
		phys2dData = GetComponent<Phys2dSharedData>();
		checkRate = (Fixed32)checkTimer;
	}

	private void Update()
	{	
		// With checkTimer 0.1 this runs about ten passes per second.
		currentTime += NetTime.deltaTime32;

		if (currentTime >= checkRate)
		{
			Vector2 topLeft = new Vector2(transform.position.x - 0.5f, transform.position.y + 0.5f);
			Vector2 bottomRight = new Vector2(transform.position.x + 0.5f, transform.position.y - 0.5f);
            Collider2D[] overLaps = Physics2D.OverlapAreaAll(topLeft, bottomRight, allHitLayers);
			foreach (Collider2D overLap in overLaps)
            {
                ApplyModificationEffects((overLap.gameObject));
            }

			// If any zone was seen, only recorded zones missing from this pass are removed. If
			// none was seen, every recorded zone is removed.
			if(currentModifications.Count > 0){
				if(legacyModifications.Count > 0)
					ReadyLegacyModificationsForRemoval(currentModifications);

				currentModifications.Clear();
			}
			else if(legacyModifications.Count > 0){
				ClearModifications();
			}
			currentTime = 0.0f;

		}
	}

	private void ApplyModificationEffects(GameObject aObject)
	{
		Modification modification = aObject.GetComponent<Modification>();

		if (modification == null)
		{
			return;
		}

		// A non-listening backpack in liquid floats, and the zone is neither applied nor recorded.
		if (objectType == OBJECT_TYPE.Backpack && !isListening && modification.IsLiquid)
		{
			HiveManager.Instance.Backpack.EnableFloating();
			return;
		}

		// OR-ing this object's layer bit into AffectingLayers leaves the mask unchanged only if
		// the bit is already set. For example, layer 8 (256) passes against mask 768 but fails
		// against 512.
		if (((int)modification.AffectingLayers | (1 << gameObject.layer)) == (int)modification.AffectingLayers) 
		{
			foreach(Modification.STATUS status in modification.StatusEffects)
			{
				switch(status)
				{
					case Modification.STATUS.slow :
						// The recorded-key check means a slow is subtracted only on the first pass
						// inside the zone. Later passes re-record the zone without subtracting
						// again.
						if (objectType != OBJECT_TYPE.Backpack && !legacyModifications.ContainsKey(modification.Key))
						{
							phys2dData.horizontalSpeedModifier -= (Fixed32)modification.slowedMoveSpeed;
							phys2dData.verticalSpeedModifier -= (Fixed32)modification.slowedMoveSpeed;
						}
						break;
					// Poison, damage and heal run on every pass inside the zone; whether they act
					// again is decided by the DOT list, CanDamage and CanHeal.
					case Modification.STATUS.poison :
						ApplyPosion(modification);
						break;
					case Modification.STATUS.damage :
						ApplyDamage(aObject, modification);
						break;
					case Modification.STATUS.heal :
						ApplyHeal(modification);
						break;
					case Modification.STATUS.regen :
						break;
					case Modification.STATUS.slick :
						if (!legacyModifications.ContainsKey(modification.Key))
						{
							phys2dData.horizontalAccelerationModifier -= modification.horizontalAccelerationModifier;
							phys2dData.horizontalSpeedModifier -= (Fixed32)modification.slowedMoveSpeed;
						}
						// The slick flag is set on every pass, even when the modifiers are already
						// applied.
						phys2dData.onSlickSurface = true;
						break;
					case Modification.STATUS.trigger :
						modification.Trigger(gameObject, true);
						break;
				}
			}
			// Recording after the switch keeps the guards above false on a zone's first pass.
			currentModifications.Add(modification.Key);
			legacyModifications[modification.Key] = aObject;
			legacyModificationComponents[modification.Key] = modification;
		}
	}

	private void ApplyPosion(Modification aModification)
	{
		if (aModification.poisonDotObject != null)
		{
			health.AddToDotList(aModification.poisonDotKey, aModification.poisonDotObject);
		}
	}

	private void ApplyDamage(GameObject aObject, Modification aModification)
	{
		if (aModification.CanDamage(gameObject))
		{
			health.DoDamage(aModification.damage, aObject, aModification.DamageType);
		}
	}

	private void ApplyHeal(Modification aModification)
	{
		if (aModification.CanHeal(gameObject))
		{
			health.AchievementProgress(aModification.healAmount);
			health.Heal(aModification.healAmount);
		}
	}

	/// <summary>
	/// The parameter shadows the field of the same name. Recorded objects whose keys are absent
	/// from it are collected for removal.
	/// </summary>
	private void ReadyLegacyModificationsForRemoval(HashSet<string> currentModifications){

		HashSet<GameObject> modificationsToRemove = new HashSet<GameObject>();
		foreach(KeyValuePair<string, GameObject> pair in legacyModifications){
			if(!currentModifications.Contains(pair.Key)){
				modificationsToRemove.Add(pair.Value);
			}
		}

		RemoveModifications(modificationsToRemove);
	}

	private void RemoveModifications(HashSet<GameObject> modificationSet)
	{
		foreach(GameObject modification in modificationSet){
			RemoveModificationEffects(modification);
		}

	}

	private void RemoveModificationEffects(GameObject aObject) 
	{
		// A destroyed Unity object compares equal to null, so zones destroyed since they were
		// applied go to the branch that uses the stored component.
		if (aObject != null)
		{
			Modification modification = aObject.GetComponent<Modification>();
			
			// Reverses each effect by the same amount it was applied, restoring the speed and
			// acceleration modifiers.
			foreach(Modification.STATUS status in modification.StatusEffects)
			{
				switch(status)
				{
					case Modification.STATUS.slow :
						if (objectType != OBJECT_TYPE.Backpack)
						{
							phys2dData.horizontalSpeedModifier += (Fixed32)modification.slowedMoveSpeed;
							phys2dData.verticalSpeedModifier += (Fixed32)modification.slowedMoveSpeed;
						}
						break;
					case Modification.STATUS.poison :
						break;
					case Modification.STATUS.damage :
						modification.RemoveDamagedObject(gameObject);
						break;
					case Modification.STATUS.heal :
						modification.RemoveHealedObject(gameObject);
						break;
					case Modification.STATUS.regen :
						break;
					case Modification.STATUS.slick :
						phys2dData.horizontalAccelerationModifier += modification.horizontalAccelerationModifier;
						phys2dData.horizontalSpeedModifier += (Fixed32)modification.slowedMoveSpeed;
						phys2dData.onSlickSurface = false;
						break;
					case Modification.STATUS.trigger :
						modification.Trigger(gameObject, false);
						break;
				}
			}
			
			legacyModifications.Remove(modification.Key);
			legacyModificationComponents.Remove(modification.Key);
		}
		else
		{
			RemoveDestroyedModificationEffects(aObject);
		}
	}

	private void RemoveDestroyedModificationEffects(GameObject aObject)
	{
		foreach (KeyValuePair<string, GameObject> pair in legacyModifications)
		{
			// ReferenceEquals bypasses Unity's null comparison, so it matches the destroyed object
			// stored in the dictionary. Only slow and slick are reversed. Returning after the
			// first match avoids enumerating the dictionary after it has been modified.
			if (ReferenceEquals(pair.Value, aObject))
			{
				Modification modification;
				if (legacyModificationComponents.TryGetValue(pair.Key, out modification))
				{
					foreach (Modification.STATUS status in modification.StatusEffects)
					{
						if (status == Modification.STATUS.slow && objectType != OBJECT_TYPE.Backpack)
						{
							phys2dData.horizontalSpeedModifier += (Fixed32)modification.slowedMoveSpeed;
							phys2dData.verticalSpeedModifier += (Fixed32)modification.slowedMoveSpeed;
						}
						else if (status == Modification.STATUS.slick)
						{
							phys2dData.horizontalAccelerationModifier += modification.horizontalAccelerationModifier;
							phys2dData.horizontalSpeedModifier += (Fixed32)modification.slowedMoveSpeed;
							phys2dData.onSlickSurface = false;
						}
					}
				}
				legacyModifications.Remove(pair.Key);
				legacyModificationComponents.Remove(pair.Key);
				return;
			}
		}
	}

	public void ResetCooldown()
	{
		// Restarts the interval, so the next pass waits a full checkRate.
		currentTime = 0.0f;		
	}

	/// <summary>
	/// Copies the values into a set first, because removal modifies the dictionary.
	/// </summary>
	public void ClearModifications() 
	{
		//this should only be used to remove all legacy modifications that no longer apply
		RemoveModifications(new HashSet<GameObject>(legacyModifications.Values));
	}
	
	public void EnableCheck(bool aEnable)
	{
		// Effects are undone before disabling, since Update will no longer run to remove them.
		if (!aEnable)
		{
			ClearModifications();
		}
		
		enabled = aEnable;
	}
}
