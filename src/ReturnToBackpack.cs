/*
 * Moves the player to the main camera anchor once they have stayed off-screen for moveDelay
 * seconds while not online and alive. Update adds up the off-screen time in Fixed32 and resets it
 * whenever any condition fails. Teleport also clears the time after a move.
 */
using UnityEngine;

public class ReturnToBackpack : MonoBehaviour
{
  [SerializeField]
  private SpriteRenderer        spriteToCheck;
  [SerializeField]
  private ParticleSystem        teleportingParticles;
  [SerializeField]
  private GameObject            teleportExplosion;

  private PlayerSharedData      playerSharedData;
  [SerializeField, ReadOnly]
  private bool                  markedToTeleport;
  [SerializeField]
  private float                 moveDelay = 5;
  private Fixed32               moveDelay32 = 0;
  private Fixed32               timeOffScreen = 0;
  private Fixed32               markedTime = 0;

  public float TimeOffScreen
  {
    get
    {
        // Returns whole seconds left rather than elapsed time, e.g. moveDelay 5 with 2.3 elapsed
        // gives ceil(2.7) = 3, clamped to 0..moveDelay.
        return Mathf.Clamp(Mathf.CeilToInt(moveDelay - (float)timeOffScreen), 0, moveDelay);
    }
    set
    {
      timeOffScreen = value;
    }
  }

  public bool IsVisible
  {
    get
    {
      // A disabled component counts as visible, so no off-screen time builds up.
      return spriteToCheck.isVisible || !enabled;
    }
  }

  public bool MarkedToTeleport
  {
    get { return markedToTeleport; }
    set { markedToTeleport = value; }
  }

  public float FormattedMarkedTime
  {
    get { return Mathf.CeilToInt((float)markedTime); }
  }

  public Fixed32 MarkedTime
  {
    get { return markedTime; }
    set { markedTime = value; }
  }

  void Awake ()
  {
    playerSharedData = GetComponent<PlayerSharedData>();
    // Converted once here, so later changes to moveDelay alter only the TimeOffScreen countdown,
    // not Update's threshold.
    moveDelay32 = moveDelay;
  }

  void Update ()
  {
    if (!draterex.Status.isOnline && !IsVisible && playerSharedData != null && !playerSharedData.Health.isDead)
    {
      timeOffScreen += NetTime.deltaTime32;
      if (timeOffScreen >= moveDelay32)
      {
        Teleport();
      }
    }
    else
    {
      timeOffScreen = 0;
    }
  }

  public void Teleport(Vector3 aPosition = new Vector3(), bool aExplodingTeleport = false)
    {
        // A zero vector means "no position given", so a request for the origin falls back to the
        // anchor.
        if ((GameInfoManager.Instance.MainCameraSharedData.Anchor != null) || (aPosition != default(Vector3)))
        {
            Vector3 posToUse = aPosition == default(Vector3) ? GameInfoManager.Instance.MainCameraSharedData.Anchor.transform.position : aPosition;

            posToUse.z = 0;
            // Flattens z and lifts the target by half the collider height.
            posToUse.y = posToUse.y + playerSharedData.PhysSharedData.colliderSize.y / 2;

            transform.position = posToUse;
            playerSharedData.PlayerDescription.CanInput = true;
            timeOffScreen = 0;

            if (aExplodingTeleport)
                CreateTeleportExplosion(posToUse);
        }
  }

  public void CreateTeleportExplosion(Vector3 position)
  {
    // The explosion is skipped if no pool exists for the prefab.
    ObjectPool explosionPool = HiveManager.Instance.GetPool(teleportExplosion);
    if (explosionPool != null)
    {
      Explosion newExplosion = explosionPool.GetObjectComponent<Explosion>();
      newExplosion.Setup(gameObject, position);
      newExplosion.Detonate(true);
    }
  }

  public void EnableParticles(bool aEnable)
  {
    teleportingParticles.gameObject.SetActive(aEnable);
  }
}
