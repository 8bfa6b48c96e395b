/*
 * Plays an object's death sequence as a state. On enable it plays a sound, optionally stops bug
 * spawning, marks the health as dying, disables the weapon, triggers the "Dying" animation and
 * swaps colliders so only activeCollider can be hit. Each DoAction plays particles once the
 * animator reaches a state tagged "Died". After secondsToDeath it stops them and sends "Died" to
 * the parent state machine. DropLoot is called from elsewhere and alternates between two loot
 * settings.
 */
using UnityEngine;

public class DyingState : State
{
  [SerializeField]
	float secondsToDeath = 5;
  [SerializeField]
  bool disableSpawners = true;
  [SerializeField]
  ParticleSystem particles;
  [SerializeField]
  LootAttribute loot;
  [SerializeField]
  LootAttribute alternateLoot;
  [SerializeField]
  [Tooltip( "Collider that is set to active upon death and if shot will spew goo from the dying object" )]
  Collider2D activeCollider;
  [SerializeField]
  [Tooltip( "Colliders to disable now that the object is dead (to not interefere with where the object can be shot for goo spewing)" )]
  Collider2D[] defunctColliders;
  [SerializeField]
  float alternateLootFrequency = 4;
  
  Animator animator;
  WeaponManager weaponManager;
  Health health;
  bool particlesPlayed = false;
  float timeToDeath = 0;
  int droppedLootCount = 0;

  [Header( "FMOD Events" )]
  [SerializeField, FMODUnity.EventRef] string dyingSoundName;

  public override System.Collections.Generic.List<string> SetupTransitionKeys ()
  {
    System.Collections.Generic.List<string> transitionKeys = new System.Collections.Generic.List<string>();
    transitionKeys.Add( "Died" );
    return transitionKeys;
  }

  public LootAttribute Loot
  {
    get { return loot; }
  }

  public override void Initialize ()
  {
    base.Initialize ();
    // Only the first animator of the MasterAnimator is used, both for the trigger and for the tag
    // check.
    animator = GetComponent<MasterAnimator>().animators[ 0 ];
    weaponManager = GetComponent<WeaponManager>();
    health = GetComponent<Health>();
  }

  public override void DoEnable ()
  {
    AudioController.PlayOneShot( dyingSoundName, transform.position );

    if( disableSpawners )
    {
      HiveManager.Instance.AIManager.TurnOffBugSpawning();
    }

    // isDead stays false while dying; death is reported only through the "Died" message.
    health.isDead = false;
    health.isDying = true;

    if( weaponManager != null )
    {
      weaponManager.EnableWeapon( false );
    }
    animator.SetTrigger( "Dying" );
    foreach( Collider2D defunctCollider in defunctColliders )
    {
      defunctCollider.enabled = false;
    }
    activeCollider.enabled = true;
    activeCollider.gameObject.SetActive( true );
    // The timer and particle flag are reset so the state can be entered again.
    timeToDeath = 0;
    particlesPlayed = false;
  }
  
  public override void DoAction ()
  {
    // particlesPlayed makes the particles start only once per entry.
    if( !particlesPlayed )
    {
      if( animator.GetCurrentAnimatorStateInfo( 0 ).IsTag( "Died" ) )
      {
        particlesPlayed = true;
        ParticlesController.Play( particles );
      }
    }

    timeToDeath += NetTime.deltaTime;
    // The check is strictly greater: with secondsToDeath 5, the message goes out on the first call
    // after more than 5 seconds have built up, and again on every later call that still passes the
    // check.
    if( timeToDeath > secondsToDeath )
    {
      ParticlesController.Stop( particles );
      parentStateMachine.ReceiveMessage( "Died" );
    }
  }

  public void DropLoot ()
  {
    // The count starts at zero, so the first drop uses alternateLoot. With a frequency of 4, drops
    // 1, 5, 9 and so on use alternateLoot and the rest use loot; the count is not reset in
    // DoEnable.
    if( ( droppedLootCount % alternateLootFrequency == 0 ) )
    {
      Singleton<LootDropper>.Instance.DropObjects( alternateLoot.DropLocation, alternateLoot.Amount, alternateLoot.Prefab, alternateLoot.DropForce, 0, false );
    }
    else
    {
      Singleton<LootDropper>.Instance.DropObjects( loot.DropLocation, loot.Amount, loot.Prefab, loot.DropForce, 0, false );
    }
    droppedLootCount++;
  }
}
