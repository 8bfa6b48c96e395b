using UnityEngine;

public class PlayerBackpack : MonoBehaviour
{
  //Where the player should carry the backpack when they do have it.
  [SerializeField]
  private Transform backpackAttachPoint;
  [HideInInspector]
  public float lastThrownTime;

  private bool hasBackpack;
  private float carryingStartTime;

  private PlayerUIController playerUI;
  private PlayerSharedData playerSharedData;

  [HideInInspector]
  public bool canThrowBackpack = true;

  public void Initialize (PlayerUIController aPlayerUI)
  {
    playerUI = aPlayerUI;
    playerSharedData = GetComponent<PlayerSharedData>();
    HasBackpack = false;
  }

  /// <summary>
  /// Pickups up the backpack and sets its position to the given transform
  /// </summary>
  public void PickupBackpack(bool aDisableBackpack = true)
    {
        BackpackController backpack = HiveManager.Instance.Backpack;

        backpack.PickedUp(aDisableBackpack);

        // Carrying time is measured from here until UpdateCarryingTime adds the elapsed span to
        // the stats.
        carryingStartTime = NetTime.time;
        HasBackpack       = true;
        Transform backpackTransform = backpackAttachPoint;

        // Picking up also counts as a throw time, so anything keyed on lastThrownTime restarts its
        // window on pickup.
        lastThrownTime = NetTime.time;

        //Parent backpack
        backpack.transform.SetParent(backpackTransform, false);

        // SetParent with false keeps the old local values, so rotation, position and scale are
        // reset to sit exactly on the attach point.
        backpack.transform.localRotation = Quaternion.identity;
        backpack.transform.localPosition = Vector3.zero;
        backpack.transform.localScale = Vector3.one;
  }

  /// <summary>
  /// Drops the backpack if the player has one.
  /// </summary>
  /// <param name="aForce">The amount of force to drop it with.</param>
	public void DropBackpack(Vector3 aForce = default(Vector3), bool aDisable = false, bool aPermanentInvincibility = false)
    {
        // Does nothing when the player is not carrying, so the backpack's Dropped is never called
        // for a non-holder.
        if (hasBackpack)
        {
            // Detaching first unparents the backpack and banks carrying time before the backpack
            // applies the drop force.
            DetachBackpack();

            HiveManager.Instance.Backpack.Dropped(aForce, aDisable, aPermanentInvincibility);
        }
  }

    /// <summary>
    /// Visually removes the backpack from the player; doesn't throw the backpack.
    /// </summary>
    public void DetachBackpack()
    {
        HasBackpack    = false;
        UpdateCarryingTime();
        lastThrownTime = NetTime.time;

        // Unparents every child of the attach point, not only the backpack.
        backpackAttachPoint.DetachChildren();
        HiveManager.Instance.Backpack.transform.localScale = Vector3.one;
    }

    public bool HasBackpack
  {
    get { return hasBackpack; }
    // Every assignment also refreshes the UI icon, so playerUI must be set by Initialize before
    // this runs.
    set
    {
      hasBackpack = value;
      playerUI.DisplayBackpackIcon(hasBackpack);
    }
  }

  public bool CanPickupBackpack()
    {
        return HiveManager.Instance.Backpack != null && !HiveManager.Instance.Backpack.IsHeld && !HiveManager.Instance.Backpack.IsInDeath;
    }

  public void UpdateCarryingTime()
  {
    // Assumes carryingStartTime was set by a pickup; after the reset to zero a second call would
    // add the whole elapsed game time.
    float addedTime =  NetTime.time - carryingStartTime;
    playerSharedData.PlayerDescription.Profile.Stats.TimeCarryingBackpack += addedTime;
    SteamStats.Instance.IncrementStat("time_CarryingBackpack", addedTime);

    //Reset time carrying
    carryingStartTime = 0;
  }
}
