/*
 * Ends a mission. DoEnable records mission time and stats, pauses players, marks the backpack
 * complete and moves on to FinishEnable, fading in first if needed. In the tutorial, FinishEnable
 * banks the host's goo and loads the next scene at once. Otherwise it computes results, tears down
 * the level and UI, sets the prompt icon, checks achievements and fades out to show the
 * evaluation. DisplayTeamEvaluation, DisplayPlayerEvaluations and DisplayMemorialWall are called
 * from outside; the last one enables input, after which an Accept press calls EndScene to save and
 * load the next scene.
 */
using UnityEngine;
using System.Collections.Generic;
using Rewired;

public class EndOfMission : RebuildLevel
{
  [SerializeField]
  PromptContainer startPrompt;
  /// <summary>
  /// Gates the Accept button and EndScene; it is set true only by DisplayMemorialWall and cleared
  /// by FinishEnable and EndScene.
  /// </summary>
  bool canInput = false;

  public override List<string> SetupTransitionKeys()
  {
    List<string> transitionKeys = new List<string>();
    // There are no transition keys because this state ends by loading a new scene, not by sending
    // a message.
    return transitionKeys;
  }

  public override void DoEnable ()
  {
    sharedData.GameEnding = true;
    // Mission time is the network time elapsed since the hive started; it feeds the stats, the
    // score upload and each profile's TimePlayed.
    HiveManager.Instance.HiveMissionTime = NetTime.time - HiveManager.Instance.HiveStartTime;

    SteamStats.Instance.IncrementStat( "time_InHive", HiveManager.Instance.HiveMissionTime );
    SteamStats.Instance.IncrementStat( "time_InHivePersonal", HiveManager.Instance.HiveMissionTime );

    sharedData.PausePlayers( true );

    if( HiveManager.Instance.Backpack != null )
    {
      HiveManager.Instance.Backpack.missionComplete = true;
      HiveManager.Instance.Backpack.UnloadFMODEvent();
    }

    // When the screen is already covered, FinishEnable runs right away instead of waiting for
    // another fade.
    if( sharedData.GameUI.FadeUI.IsFadedIn )
    {
      // Already fading, just finish
      FinishEnable();
    }
    else
    {
      // Not fading, start
      sharedData.GameUI.FadeUI.FadeIn( FinishEnable );
    }
  }

  void FinishEnable ()
  {
		Singleton<GameInfoManager>.Instance.MainCameraSharedData.Reset( true, true );
		if (Singleton<GameInfoManager>.Instance.GameType == GAME_TYPE.Tutorial) {

			GooManager goo = Singleton<GameInfoManager>.Instance.HostDescription.Player.GetComponent<GooManager> ();
			// Tutorial goo is added only to the host's profile.
			Singleton<GameInfoManager>.Instance.HostDescription.Profile.Goo += goo.goo;

			// The override is needed because canInput is false at this point.
			EndScene( true );
		} else {
			canInput = false;
			
			// Calculate results
			sharedData.StatsManager.CalculateMissionResults();
			// CalculateMissionResults must run first, because ProcessMissionResults copies its won
			// flag into JumpSuccess, which the achievement checks and evaluation steps read later.
			ProcessMissionResults();
			
			// Clean up for transition
			RangeCheck.Instance.Cleanup();
			sharedData.GameUI.DisablePlayerUI();
			sharedData.GameUI.AlertUI.DisableUI();
			sharedData.GameUI.bossUI.DisplayUI = false;
			sharedData.GameUI.BackpackHealthUI.DisplayUI = false;
			sharedData.GameUI.NukeHealthUI.DisplayUI = false;
			// disable offscreen markers
			if (HiveManager.Instance.GameUI != null)
				HiveManager.Instance.GameUI.OffscreenMarkerController.enabled = false;
			sharedData.AIManager.LevelTransitionCleanup();
			sharedData.GameUI.DisplayBackgroundCover = true;
			// The level and the transition room are destroyed behind the background cover turned
			// on just above.
			Destroy( sharedData.thisLevel );
			Destroy( sharedData.TransitionRoom.Container );
			if( sharedData.GameUI.PauseUI.Displayed ) { sharedData.GameUI.PauseUI.ClosePauseMenu(); }
			foreach (PlayerDescription p in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions) {
				p.SetActiveControllerMap( "Default" );
				if (p.PlayerSharedData.PlayerBackpack.HasBackpack) {
					p.PlayerSharedData.PlayerBackpack.UpdateCarryingTime ();
				}
			}
			// The prompt icon comes from the local player's controller: the host when offline, or
			// the player in the local slot when online. If no element maps to the prompt's action,
			// the sprite is left unchanged.
			ActionElementMap button = null;
			PlayerDescription localPlayer =
				!draterex.Status.isOnline ?
		  	Singleton<GameInfoManager>.Instance.HostDescription :
		  	Singleton<GameInfoManager>.Instance.GetPlayerDescriptionByPlayerNumber (draterex.Slot.findLocal ());
			button = localPlayer.InputDevice.source.controllers.maps.GetFirstElementMapWithAction(startPrompt.ActionKey, true);
			if (button != null) {
				startPrompt.Icon.sprite = InputPromptManager.GetPromptSprite (localPlayer.InputDevice.deviceGUID, button.elementIdentifierName);
			}

			//UPDATE THE BACKGROUND
			sharedData.GameUI.evaluationUI.UpdateBackground( this.sharedData.StatsManager.Rank );

			// Achievements are checked after ProcessMissionResults so that JumpSuccess is already
			// set.
			UpdateAchievements();

			sharedData.GameUI.FadeUI.FadeOut( FinishedFadeOut );
		}
  }

  public override void DoAction()
  {
    if( canInput )
    {
      if( Singleton<GameInfoManager>.Instance.IsChallengeMode )
      {
        // In challenge mode the prompt is hidden while a score upload runs, and Accept is ignored
        // then because the press below requires the prompt to be active.
        startPrompt.gameObject.SetActive( !sharedData.GameUI.UploadUI.IsUploading );
      }
      else
      {
        startPrompt.gameObject.SetActive( true );
      }
      
      foreach( PlayerDescription p in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions )
      {
        if( p.InputDevice.GetButtonUp( "Accept" ) )
        {
          // When online, presses from players that are not in a local slot are skipped.
          if( draterex.Status.isOnline )
          {
            if( !draterex.Slot.isLocal( p.playerNumber ) )
              continue;
          }

          if( startPrompt.gameObject.activeSelf )
          {
            AudioController.PlayOneShot( "event:/UI/BTN_Start", transform.position );
            EndScene();
            // Only the first accepted press is handled; EndScene has already cleared canInput.
            break;
          }
        }
      }
    }
  }

  public void DisplayTeamEvaluation ()
  {
    Animator animator = sharedData.GameUI.evaluationUI.Animator;
    
    // Send the mission outcome
    if( HiveManager.Instance.JumpSuccess ) { animator.SetBool( "Success", true ); }
    else { animator.SetBool( "Success", false ); }
    animator.SetTrigger( "Display Team" );

    HiveManager.Instance.InitLevel.SetLevelLighting( LightingPalette.LightType.Normal, false, true );
  }

  public void DisplayPlayerEvaluations ()
  {
    Animator animator = sharedData.GameUI.evaluationUI.Animator;
    
    // Send the active players and their ranks
    for( int i = 0; i < 4; ++i )
    {
      // Players are looked up by numbers 0 to 3, while the animator parameters count from 1 to 4,
      // so player 0 drives "Player 1 Active".
      PlayerDescription description = Singleton<GameInfoManager>.Instance.AllPlayerDescriptions.Find( p => { return p.playerNumber == i; } );
      if( description != null )
      {
        if( HiveManager.Instance.JumpSuccess )
        {
          GooManager goo = description.Player.GetComponent<GooManager>();
          // These goo and win or loss changes to the profiles are written to disk later by the
          // save loop in EndScene.
          description.Profile.Goo += goo.goo;
          description.Profile.Stats.MissionsWon += 1;
        }
        else
        {
          description.Profile.Stats.MissionsLost += 1;
        }
        animator.SetBool( string.Format( "Player {0} Active", i + 1 ), true );
      }
      else
      {
        animator.SetBool( string.Format( "Player {0} Active", i + 1 ), false );
      }
    }

    animator.SetBool( "Is Online", draterex.Status.isOnline );
    animator.SetTrigger( "Display Players" );
  }

  public void DisplayMemorialWall ()
  {
    // The memorial animation plays only if at least one jumper was lost.
    if( sharedData.StatsManager.JumpersLost.Count > 0 )
    {
      sharedData.GameUI.evaluationUI.Animator.SetTrigger( "Display Memorial" );
    }

    canInput = true;
  }

  void FinishedFadeOut ()
  {
    if( Singleton<GameInfoManager>.Instance.IsChallengeMode )
    {
      // The score is uploaded on a win, or on a loss when the challenge allows uploads on failure.
      if( sharedData.StatsManager.won || Singleton<GameInfoManager>.Instance.CurrentChallenge.UploadOnFailure )
      {
        sharedData.GameUI.UploadUI.gameObject.SetActive( true );
        sharedData.GameUI.UploadUI.UploadScore( sharedData.StatsManager.MissionScore, sharedData.CurrentLevel, HiveManager.Instance.HiveMissionTime );
      }
    }

    sharedData.GameUI.evaluationUI.DisplayUI = true;
  }

  void EndScene (bool aOverride = false)
  {
    if( canInput || aOverride )
    {
      canInput = false;
      // Reset the Ability Anchor to null for any new scene
      GameInfoManager gameInfo = Singleton<GameInfoManager>.Instance;
      gameInfo.MainCameraSharedData.Reset( true );
      
      if( draterex.Status.isOnline )
      {
        // When online, the local player's description is passed to ClearProfiles and
        // RevertToLocal, and the multiplayer session is reset before the save loop runs over the
        // remaining descriptions.
        PlayerDescription localPlayerDescription = gameInfo.GetPlayerDescriptionByPlayerNumber( draterex.Slot.findLocal() );
        gameInfo.ClearProfiles( localPlayerDescription );
        gameInfo.RevertToLocal( localPlayerDescription );
		draterex.MP.reset();
      }

      // Save player profiles
      foreach( PlayerDescription description in gameInfo.AllPlayerDescriptions )
      {
        // Every saved profile gets the full mission time added.
        description.Profile.Stats.TimePlayed += HiveManager.Instance.HiveMissionTime;
        gameInfo.SavePlayerProfile( description );
      }

      SteamStats.Instance.Sync();

      // Clear up resources in order to not cross scene boundaries that are hard to see to inspect.
      HiveManager.Instance.Clear();
      if( gameInfo.GameType == GAME_TYPE.Campaign )
      {
        // Campaign runs load the scene for the host profile's current campaign level; every other
        // game type goes to the main menu.
        gameInfo.LoadScene( HiveJump.Campaign.CampaignInfo.GetSceneName( gameInfo.HostDescription.Profile.campaignData.campaignLevel ) );
      }
      else
      {
        // Load the main menu scene
        gameInfo.LoadScene( "MainMenu" );
      }
    }
  }

  void ProcessMissionResults()
  {
    // JumpSuccess is set here from the results, and the evaluation, the achievement checks and the
    // goo rewards all read it afterwards.
    HiveManager.Instance.JumpSuccess = sharedData.StatsManager.won;
    SteamStats.Instance.IncrementStat( "missions_Attempt", 1 );

    if( HiveManager.Instance.JumpSuccess )
    {
      SteamStats.Instance.IncrementStat( "missions_Won", 1 );
	    SteamStats.Instance.IncrementStat( "missions_WonPersonal", 1 );
      AudioController.PlayTrack( AudioController.MusicTrackList.MissionComplete );
    }
    else
    {
      SteamStats.Instance.IncrementStat( "missions_Lost", 1 );
      AudioController.PlayTrack( AudioController.MusicTrackList.MissionFailed );
    }

    //*** CHALLENGES
    if( Singleton<GameInfoManager>.Instance.CurrentChallenge != null )
    {
      // update lifetime stats
      string challengeStat = null;
      switch( Singleton<GameInfoManager>.Instance.CurrentChallenge.Type )
      {
        case Challenge.TYPE.Starter:
          // Starter challenges are split by duration into daily or weekly won or lost stats; the
          // other challenge types each count one stat whatever the outcome.
          if( Singleton<GameInfoManager>.Instance.CurrentChallenge.Duration == 0 )
          {
            challengeStat = HiveManager.Instance.JumpSuccess ? "challenges_daily_won" : "challenges_daily_lost";
          }
          else if( Singleton<GameInfoManager>.Instance.CurrentChallenge.Duration == Challenge.DURATION.Weekly )
          {
            challengeStat = HiveManager.Instance.JumpSuccess ? "challenges_weekly_won" : "challenges_weekly_lost";
          }
          break;
        case Challenge.TYPE.Speedrun:
          challengeStat = "challenges_Speedrun";
          break;
        case Challenge.TYPE.Hardcore:
          challengeStat = "challenges_Hardcore";
          break;
        case Challenge.TYPE.Endless:
          challengeStat = "challenges_Endless";
          break;
        case Challenge.TYPE.Dark:
          challengeStat = "challenges_Dark";
          break;
      }
      SteamStats.Instance.IncrementStat( challengeStat, 1 );
    }
    
    // Refresh the stat display
    SteamStats.Instance.DeltaEventCreate();
  }

  void UpdateAchievements ()
  {
    // All four achievement checks run only after a won mission.
    if( HiveManager.Instance.JumpSuccess )
    {
      UnlockHardLoneWolfAchievement();
      UnlockWinBackpackFull();
      UnlockFourFriendsAchievement();
      UnlockPlayerNeverFiresAchievement();
    }
  }

  void UnlockWinBackpackFull()
  {
		// Requires that the backpack still exists and is at full health.
		if( HiveManager.Instance.Backpack != null &&
			HiveManager.Instance.Backpack.health.health == HiveManager.Instance.Backpack.health.maxHealth )
	  {
			SteamAchievements.Instance.TriggerAndUnlock( SteamAchievements.Achievement.ACH_WIN_BACKPACK_FULL );
	  }
  }

  void UnlockHardLoneWolfAchievement()
  {
		// Requires exactly one player description and hard, impossible or insane difficulty.
		if( Singleton<GameInfoManager>.Instance.PlayerDescriptionCount == 1 )
		{
			if( HiveManager.Instance.Difficulty == DIFFICULTY.hard ||
				HiveManager.Instance.Difficulty == DIFFICULTY.impossible ||
				HiveManager.Instance.Difficulty == DIFFICULTY.insane )
			{
				SteamAchievements.Instance.TriggerAndUnlock( SteamAchievements.Achievement.ACH_COMPLETE_HARD_HIVE_ALONE );
			}
		}
  }

  void UnlockFourFriendsAchievement()
  {
    if( Singleton<GameInfoManager>.Instance.PlayerDescriptionCount == 4 )
    {
      int checkNum = 0;
      // Each immediate Steam friend's persona name is compared with the aliases of slots 1 to 3,
      // and every match adds one. For example, friends named like the aliases of slots 1, 2 and 3
      // give a count of 3.
      for( int i = 0; i < Steamworks.SteamFriends.GetFriendCount ( Steamworks.EFriendFlags.k_EFriendFlagImmediate ); i++ )
      {
        var friendPersonaName = Steamworks.SteamFriends.GetFriendPersonaName( Steamworks.SteamFriends.GetFriendByIndex( i, Steamworks.EFriendFlags.k_EFriendFlagImmediate ) );

        for( int playerNum = 1; playerNum <= 3; playerNum++ )
        {
          if( string.Equals( friendPersonaName, draterex.Slot.getAlias( playerNum ) ) )
          {
            checkNum++;
          }
        }
      }
            
      if( checkNum == 3 )
      {
        SteamAchievements.Instance.TriggerAndUnlock( SteamAchievements.Achievement.ACH_WIN_4PLAYER );
      }
    }
  }

  void UnlockPlayerNeverFiresAchievement()
  {
    foreach( var desc in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions )
    {
      PlayerStats stats = desc.Player.GetComponent<PlayerStats>();
      // The unlock call is made once for each player with zero TotalKills, so two such players
      // call it twice.
      if( stats.TotalKills == 0 )
      {
        SteamAchievements.Instance.TriggerAndUnlock( SteamAchievements.Achievement.ACH_MULTIPLAYER_NEVER_FIRE );
      }
    }
  }
}
