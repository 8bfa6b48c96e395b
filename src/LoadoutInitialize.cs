/*
 * Builds the loadout room and then hands control to the online, challenge or local state.
 * Initialize prepares the game info manager, the per-player UI controllers and the camera. Setup
 * then runs one frame later: it builds the colliders, floor tiles, four jumper stations and a row
 * of walls around a central exit door. After that it binds every known player description to its
 * station's UI. Stations must exist before players are added, because each player's
 * PlayerSharedData comes from the jumper that CreateJumperStations hands to the matching PlayerUI
 * entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoadoutInitialize : State {
  [SerializeField]
  private GameObject borderTile;
  
  [SerializeField]
  private GameObject floorTile;
  
  [SerializeField]
  private GameObject jumperPrefab;
  [SerializeField]
  private GameObject jumperPlatformPrefab;
  
  [SerializeField]
  private GameObject doorOverlayPrefab;
  [SerializeField]
  private GameObject doorUnderlayPrefab;
  
  [SerializeField]
  private GameObject wallPrefab;
  [SerializeField]
  private GameObject exitDoorPrefab;
  [SerializeField]
  private GameObject spaceBackgroundPrefab;
  
  [SerializeField]
  private GameObject[] disableOnWiiU;
  
  private LoadoutSharedData loadoutSharedData; 
  
  /// <summary>
  /// Every transition FinishSetup can send must appear in this list.
  /// </summary>
  public override List<string> SetupTransitionKeys() {
    List<string> transitionKeys = new List<string>();
    transitionKeys.Add("Local");
    transitionKeys.Add("Online");
    transitionKeys.Add("Challenge");
    return transitionKeys;
  }
  
  public override void Initialize() {
    base.Initialize();
    
    // The game info manager is initialized before anything below reads host, player or challenge
    // data from it.
    Singleton<GameInfoManager>.Instance.Initialize();
    
    this.loadoutSharedData = this.GetComponent<LoadoutSharedData>();
    InitializePlayerUI();
    
    CameraUtilities.AttachCameraToCanvas(this.loadoutSharedData.MainCanvas);
  }
  
  public override void DoEnable() {
    base.DoEnable();
    
    StartCoroutine(Setup());
  }
  
  private IEnumerator Setup() {
    // The rest of the setup waits until the end of the first frame after enabling.
    yield return new WaitForEndOfFrame();
    
    HiveManager.Instance.JumpStarted = false;
    
    PlayerVotingManager.Instance.EnableVoting(true);
    this.loadoutSharedData.LoadoutUI.ChatUI.Initialize(); 
    this.loadoutSharedData.NameGenerator.InitializeNamesList();
    
    CreateRoom();
    CreateJumperStations();
    CreateBackground();
    
    // Each existing description is added after CreateJumperStations, so its PlayerUI slot already
    // holds a jumper.
    foreach (PlayerDescription description in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions) {
      AddExistingPlayer(description);
    }
    
    
    SceneContainer loadoutContainer = Singleton<GameInfoManager>.Instance.FindSceneContainer("Loadout");
    // If the loadout scene container asks for a completion event, FinishSetup runs as that event's
    // callback instead of immediately.
    if (loadoutContainer != null && loadoutContainer.RequiresCompletionEvent) {
      Singleton<GameInfoManager>.Instance.TriggerCompleteEvent(FinishSetup);
    } else {
      FinishSetup();
    }
    
    // Hive is preloaded in both cases. It is the scene the challenge countdown loads.
    Singleton<GameInfoManager>.Instance.PreloadScene("Hive");
    
    AudioController.PlayTrack(AudioController.MusicTrackList.Loadout);
  }
  
  private void FinishSetup() {
    // Online mode is chosen only when a lobby is active and at least one slot is remote. Otherwise
    // the challenge flag decides between the challenge and local states.
    if (draterex.Lobby.isActive && draterex.Slot.countRemote() > 0) {
      NetMsg.BlockLodaoutInfo = false;
      NetMsg.SendLoadoutInfo(Singleton<GameInfoManager>.Instance.HostDescription);
      
      // Slots 0 to 3 are scanned, and each remote slot is asked for its loadout after the host's
      // own loadout has been sent.
      for (int x = 0; x < 4; x++) {
        if (draterex.Slot.isRemote(x)) {
          NetMsg.SendLoadoutRequest(x);
        }
      }
      
      this.loadoutSharedData.SwitchLobbyMode(false);
      
      // Campaign games hide the matchmaker button in online mode.
      if (Singleton<GameInfoManager>.Instance.GameType == GAME_TYPE.Campaign) {
        this.loadoutSharedData.LoadoutUI.MatchmakerButton.gameObject.SetActive(false);
      }
      
      this.parentStateMachine.ReceiveMessage("Online");
    } else if (Singleton<GameInfoManager>.Instance.IsChallengeMode) {
      this.parentStateMachine.ReceiveMessage("Challenge");
    } else {
      this.parentStateMachine.ReceiveMessage("Local");
    }
  }
  
  private void InitializePlayerUI() {
    foreach (LoadoutUIController ui in this.loadoutSharedData.PlayerUI) {
      ui.Initialize(this.loadoutSharedData);
    }
  }
  
  private void CreateRoom() {
    // Setup the floor.
    Bounds floorBounds = borderTile.GetComponent<Renderer>().bounds;
    Vector3 floorSize = floorBounds.size;
    
    // Setup the borders.
    Vector3 cameraBounds = Singleton<GameInfoManager>.Instance.MainCamera.ViewportToWorldPoint(new Vector3(1.1f, 1.1f, 0));
    
    // Left.
    Vector3 borderPosition = Singleton<GameInfoManager>.Instance.MainCamera.ViewportToWorldPoint(new Vector3(0, 0.5f, 0));
    borderPosition.x -= floorSize.x / 2;
    
    GameObject leftBorder = Instantiate(borderTile, borderPosition, Quaternion.identity) as GameObject;
    // Borders act only as colliders, so their sprites are hidden.
    leftBorder.GetComponent<SpriteRenderer>().enabled = false;
    
    BoxCollider2D leftCollider = leftBorder.GetComponent<BoxCollider2D>();
    leftCollider.size = new Vector2(leftCollider.bounds.size.x, cameraBounds.y * 2);
    
    // Right.
    borderPosition = Singleton<GameInfoManager>.Instance.MainCamera.ViewportToWorldPoint(new Vector3(1, 0.5f, 0));
    borderPosition.x += floorSize.x / 2;
    
    GameObject rightBorder = Instantiate(borderTile, borderPosition, Quaternion.identity) as GameObject;
    rightBorder.GetComponent<SpriteRenderer>().enabled = false;
    
    BoxCollider2D rightCollider = rightBorder.GetComponent<BoxCollider2D>();
    rightCollider.size = new Vector2(rightCollider.bounds.size.x, cameraBounds.y * 2);
    
    rightBorder.GetComponent<SpriteRenderer>().enabled = false;
    
    // Ceiling.
    borderPosition = Singleton<GameInfoManager>.Instance.MainCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.325f, 0));
    borderPosition.y += floorSize.y / 2;
    
    GameObject topBorder = Instantiate(borderTile, borderPosition, Quaternion.identity) as GameObject;
    topBorder.GetComponent<SpriteRenderer>().enabled = false;
    
    BoxCollider2D topCollider = topBorder.GetComponent<BoxCollider2D>();
    topCollider.size = new Vector2(cameraBounds.x * 2, topCollider.bounds.size.y);
    
    // Add the floor.
    float tileWidth = floorTile.GetComponent<Renderer>().bounds.size.x;
    // Floor tiles start at 8.25% across and 2.45% up the viewport.
    Vector3 tilePosition = Singleton<GameInfoManager>.Instance.MainCamera.ViewportToWorldPoint(new Vector3(0.0825f, 0.0245f, 0));
    Vector3 tilePortPos = Singleton<GameInfoManager>.Instance.MainCamera.WorldToViewportPoint(tilePosition);
    // The test uses the viewport position of the tile just placed, so placement stops only after
    // one tile lies past the right edge. For example, if a tile spans 0.25 of the viewport, tiles
    // land at 0.0825, 0.3325, 0.5825, 0.8325 and 1.0825, and the loop ends.
    while (tilePortPos.x <= 1) {
      tilePortPos = Singleton<GameInfoManager>.Instance.MainCamera.WorldToViewportPoint(tilePosition);
      
      Instantiate(floorTile, tilePosition, Quaternion.identity);
      tilePosition.x = tilePosition.x + tileWidth;
    }
  }
  
  private void CreateJumperStations() {
    // Station centers are the midpoints of four equal quarters of the screen. They fall between
    // the walls that CreateBackground places at 0, 0.25, 0.75 and 1.0.
    float[] spawnPositions = new float[] { 0.125f, 0.375f, 0.625f, 0.875f };
    float platformHeight = 0.07025f;
    float jumperHeight = 0.155f;
    float doorHeight = 0.19f;
    
    // Create Jumpers for all players.
    for (int x = 0; x < 4; x++) {
      Vector3 position = Vector3.zero;
      position.x = spawnPositions[x];
      position.y = platformHeight;
      position = Singleton<GameInfoManager>.Instance.MainCamera.ViewportToWorldPoint(position);
      
      GameObject platform = Instantiate(jumperPlatformPrefab, position, Quaternion.identity) as GameObject;
      
      position = new Vector3(spawnPositions[x], jumperHeight, 0);
      position = Singleton<GameInfoManager>.Instance.MainCamera.ViewportToWorldPoint(position);
      
      GameObject jumper = Instantiate(jumperPrefab, position, Quaternion.identity) as GameObject;
      jumper.SetActive(true);
      // Jumpers are named from 1, while their index into PlayerUI starts at 0.
      jumper.name = "Player " + (x + 1);
      
      position = Vector3.zero;
      position.x = spawnPositions[x];
      position.y = doorHeight;
      position = Singleton<GameInfoManager>.Instance.MainCamera.ViewportToWorldPoint(position);
      
      GameObject doorOverlay = Instantiate(doorOverlayPrefab, position, Quaternion.identity) as GameObject;
      GameObject doorUnderlay = Instantiate(doorUnderlayPrefab, position, Quaternion.identity) as GameObject;
      
      // Loadout jumpers can't be killed. They are initialized without a description and left
      // idling in direction 2.
      jumper.GetComponent<Health>().isInvincible = true;
      jumper.GetComponent<PlayerSharedData>().Initialize(null);
      jumper.GetComponent<PlayerSharedData>().IdleInDirection(2, true, true);
      
      // PlayerUI must hold at least four entries. Entry x receives the platform, jumper and both
      // door layers of station x.
      loadoutSharedData.PlayerUI[x].InitializeJumper(jumper, platform, doorOverlay, doorUnderlay);
    }
  }
  
  private void CreateBackground() {
    GameObject background = new GameObject("Background");
    
    float doorHeight = 0.19f;
    
    GameObject leaveDoor = null;
    for (int x = 0; x < 5; x++) {
      Vector3 position = Vector3.zero;
      // Five evenly spaced columns run from the left edge (0) to the right edge (1). Column 2, the
      // screen center, gets the exit door; the other four get a wall with a space backdrop.
      position.x = 0.25f * x;
      position.y = doorHeight;
      position = Singleton<GameInfoManager>.Instance.MainCamera.ViewportToWorldPoint(position);
      
      if (x == 2) {
        leaveDoor = Instantiate(exitDoorPrefab, position, Quaternion.identity) as GameObject;
        leaveDoor.transform.parent = background.transform;
        
        loadoutSharedData.SetupLoadoutDoor(leaveDoor);
      } else {
        GameObject wall = Instantiate(wallPrefab, position, Quaternion.identity) as GameObject;
        
        // The space backdrop is offset half a world unit above its wall.
        position.y += 0.5f;
        GameObject space = Instantiate(spaceBackgroundPrefab, position, Quaternion.identity) as GameObject;
        
        wall.transform.parent = background.transform;
        space.transform.parent = background.transform;
      }
    }
  }
  
  private void AddTestPlayer() {
  }
  
  private void AddExistingPlayer(PlayerDescription aPlayerDescription) {
    // Player number 0 is treated as the host. Each host prompt icon shows the element mapped first
    // to its action, and a prompt is skipped when there is no mapping or no icon.
    if (aPlayerDescription.playerNumber == 0) {
      foreach (PromptContainer prompt in this.loadoutSharedData.HostInputPrompts) {
        Rewired.ActionElementMap map = aPlayerDescription.InputDevice.source.controllers.maps.GetFirstElementMapWithAction(prompt.ActionKey, true);
        
        if (map != null && prompt.Icon != null) {
          prompt.Icon.sprite = InputPromptManager.GetPromptSprite(aPlayerDescription.InputDevice.deviceGUID, map.elementIdentifierName);
        }
      }
    }
    
    // Every returning player starts unready.
    aPlayerDescription.Ready = false;
    
    // playerNumber indexes PlayerUI directly, so it must be within that array. The description is
    // then bound to the jumper that station already holds.
    this.loadoutSharedData.PlayerUI[aPlayerDescription.playerNumber].PlayerDescription = aPlayerDescription;
    aPlayerDescription.PlayerSharedData = this.loadoutSharedData.PlayerUI[aPlayerDescription.playerNumber].Jumper.GetComponent<PlayerSharedData>();
    
    // When online, menu mouse input is on for every player. Offline, it is on only for devices
    // that have a mouse or are a Wii U GamePad.
    if (draterex.Status.isOnline) {
      this.loadoutSharedData.PlayerUI[aPlayerDescription.playerNumber].omniUI.EnableMenusMouseInput(true);
    } else {
      this.loadoutSharedData.PlayerUI[aPlayerDescription.playerNumber].omniUI.EnableMenusMouseInput(aPlayerDescription.InputDevice.hasMouse || aPlayerDescription.InputDevice.isWiiUGamePad);
    }
    
    // The player's UI state machine gets "Finished" only after the description and input settings
    // are in place.
    this.loadoutSharedData.PlayerUI[aPlayerDescription.playerNumber].StateMachine.ReceiveMessage("Finished");
  }
}
