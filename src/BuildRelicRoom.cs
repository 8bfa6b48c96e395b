/*
 * Moves the players into a relic room built below the current level, as a state that reports
 * "Finished" to its parent state machine. DoEnable locks players, backpack, input, out-of-bounds
 * checks and AI, then fades the screen in. The fade callback FinishEnable clears AI and pooled
 * objects, caches hive data and calls LoadRelicRoom. LoadRelicRoom builds the room, shifts it
 * down, places players and camera, drops any carried backpack, sets level modifiers and fades out
 * to ExitFadeInComplete. ExitFadeInComplete lifts invincibility, shows the modifier text and sends
 * the transition message.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Rewired;

public class BuildRelicRoom : RebuildLevel
{
  /// <summary>
  /// Taken from the same GameObject in Initialize; it holds the cached hive data, the last backpack
  /// holder, the backpack return position and the level modifiers.
  /// </summary>
  RelicRoomSharedData relicRoomSharedData;
  [SerializeField]
  float yRoomOffset = 150;
  /// <summary>
  /// Newline-joined modifier text built in SetupLevelModifiers and shown once the fade out
  /// finishes; an empty string means no alert.
  /// </summary>
  string alertText;

  public override List<string> SetupTransitionKeys()
  {
    List<string> transitionKeys = new List<string>();
    transitionKeys.Add( "Finished" );
    return transitionKeys;
  }
  
  public override void Initialize()
  {
    base.Initialize();
    
    relicRoomSharedData = gameObject.GetComponent<RelicRoomSharedData>();
  }
  
	public float YRoomOffset
	{ get { return yRoomOffset; } }

  public override void DoEnable()
  {

    sharedData.CurrentLevelType = LEVEL_TYPE.Relic;
    sharedData.MarkPlayersForTransition( true );
    sharedData.MakePlayersInvincible( true );
    sharedData.MakeBackpackInvincible( true );
    sharedData.EnablePlayerInput( false );
    sharedData.EnableBackpackThrow( false );
    sharedData.OutOfBounds.StopCheck();
    sharedData.GameUI.AlertUI.DisableUI();
    sharedData.AIManager.PauseWave( true, true );
    sharedData.AIManager.TurnOffBugSpawning();
    
    // The rest of the setup runs only after the fade-in completes, so the teardown and rebuild
    // happen behind a covered screen.
    sharedData.GameUI.FadeUI.FadeIn( FinishEnable );
  }

  void FinishEnable ()
  {
    sharedData.ReadyPlayersForTransition( true );
    sharedData.AIManager.StopRush();
    HiveManager.Instance.CleanupActivePoolableObjects();
    
    if( sharedData.GameUI.PauseUI.Displayed )
    {
      sharedData.GameUI.PauseUI.ClosePauseMenu();
    }

    // Hive data is cached before ClearAI and the room rebuild, so it still reflects the level
    // being left.
    relicRoomSharedData.CacheHiveData( sharedData );

    sharedData.AIManager.ClearAI( true );
    sharedData.EnablePlayerSpawning( false, false );
    LoadRelicRoom();
  }

  void LoadRelicRoom ()
  {
    // Build the module
    CreateSingleRoom( sharedData.relicModuleLists, sharedData.obstacleLists, sharedData.RelicModuleIndex, sharedData.RelicObstacleIndex );
    // CreateSingleRoom leaves the new room in sharedData.thisLevel; with the default offset of
    // 150, the room ends up 150 units below where it was built.
    sharedData.thisLevel.transform.Translate( Vector3.down * yRoomOffset );
    
    SetRelicRoomCameraBounds();
    
    // Move the players
    MovePlayers( sharedData.startPoint.transform.position + Vector3.down * 0.4f, false, true );
    
    // Move the camera
    sharedData.MoveCamera( Singleton<GameInfoManager>.Instance.MainCamera, sharedData.startPoint.transform.position + Vector3.down * (0.4f), true );

    // Drop the backpack
    foreach( PlayerDescription p in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions )
    {
      if( !p.PlayerSharedData.Health.isDead )
      {
        if( p.PlayerSharedData.PlayerBackpack.HasBackpack )
        {
          // Drop the backpack
          p.PlayerSharedData.PlayerBackpack.DropBackpack( Vector3.zero, true, true );
          relicRoomSharedData.LastBackpackHolder = p;

          // Skip the empty veil fall
          if( HiveManager.Instance.Backpack != null )
          {
            // Putting the dropped backpack straight at ReturnPosition skips its fall into the
            // room.
            HiveManager.Instance.Backpack.transform.position = relicRoomSharedData.ReturnPosition;
          }

          // Offline, the camera anchors on the player who held the backpack; if more than one
          // player had one, the last one in the loop wins.
          if( !draterex.Status.isOnline )
          {
		    Singleton<GameInfoManager>.Instance.MainCameraSharedData.Anchor = p.Player;
          }
        }

        // Every living player is sent "TellToFall", whether or not they carried the backpack.
        p.PlayerSharedData.StateMachine.ReceiveMessage( "TellToFall" );
      }
    }

    SetupLevelModifiers( Generator.LevelModifiers );
    HiveManager.Instance.GameUI.OffscreenMarkerController.OnRelicRoomTransition();
    
    // Music intensity is set to zero for the relic room.
    AudioController.MusicEvent.setParameterValue( "Intensity", 0f );

    sharedData.OutOfBounds.StartCheck( true );
    // The coroutine keeps the door colliders off for the first four seconds after arrival.
    StartCoroutine( DelayEnablingDoors() );
    sharedData.GameUI.FadeUI.FadeOut( ExitFadeInComplete );
  }

  void ExitFadeInComplete ()
  {
    sharedData.MarkPlayersForTransition( false );
    sharedData.MakePlayersInvincible( false );

    sharedData.EnableBackpackThrow( true );

    if( !string.IsNullOrEmpty( alertText ) )
    {
      sharedData.GameUI.AlertUI.DisplayAlert( alertText, false, true );
    }

    parentStateMachine.ReceiveMessage( "Finished" );
  }

  void SetupLevelModifiers (List<LevelModifier> aLevelModifiers)
  {
    relicRoomSharedData.AllLevelModifiers = aLevelModifiers;

    StringBuilder builder = new StringBuilder();
    foreach( LevelModifier mod in relicRoomSharedData.AllLevelModifiers )
    {
      // Each modifier is initialized as it is stored and read.
      mod.Initialize();
      // A separator is added whenever text already exists, even if this modifier has none: texts
      // "A", "", "B" give "A\n\nB".
      if( builder.Length > 0 ) { builder.Append( '\n' ); }
      if( !string.IsNullOrEmpty( mod.DisplayText ) )
      {
        builder.Append( mod.DisplayText );
      }
    }
    alertText = builder.ToString();
  }

  void SetRelicRoomCameraBounds()
  {
    Singleton<GameInfoManager>.Instance.MainCameraSharedData.InitializeCameraBounds(yRoomOffset);
  }

  IEnumerator DelayEnablingDoors ()
  {
    // Disable the two relic room doors
    foreach( GameObject door in HiveManager.Instance.LevelSharedData.RelicRoomDoors )
    {
      door.GetComponent<BoxCollider2D>().enabled = false;
    }

    // The door colliders stay disabled for four seconds before being turned back on.
    yield return NetWaitFor.Seconds( this, 4.0f );

    // Then re-enable them
    foreach( GameObject door in HiveManager.Instance.LevelSharedData.RelicRoomDoors )
    {
      door.GetComponent<BoxCollider2D>().enabled = true;
    }
  }
}
