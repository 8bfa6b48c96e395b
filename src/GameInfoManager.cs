/*
 * Holds game-wide state that lasts across scenes: the joined players' descriptions, the main
 * camera, the loaded settings, the challenge list and the bookkeeping for additive scene loads.
 * Initialize must run before most other members are used; it creates the camera, subscribes to
 * Rewired controller events, loads or creates settings from disk and writes them back. Scene
 * changes go through LoadScene, which fades to a loading overlay and waits for an additive load,
 * reusing an operation started by PreloadScene when one exists. FinishLoadingScene then unloads or
 * hides the other scenes, can wait for TriggerCompleteEvent, fades back and runs the stored
 * callbacks. Profile saving and slot dropping check draterex online, lobby and flow status.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using Rewired;

/// <summary>
/// Derives from Singleton&lt;GameInfoManager&gt;, and other code reaches it through Instance, as
/// OnApplicationFocus does.
/// </summary>
public class GameInfoManager : Singleton<GameInfoManager>
{
    public const int MaxPlayerCount = 4;

    /// <summary>
    /// Divisor for CurrentActiveEquipmentRankModifier: four players at rank 6 each sum to 24,
    /// giving a modifier of 1.0.
    /// </summary>
    public const int MaxActiveEquipmentRank = 24;

    /// <summary>
    /// These names are passed to SceneManager and compared with Scene.name, so each must equal the
    /// name of a scene the build can load.
    /// </summary>
    public const string SceneCampaignEasy = "Campaign 1";
    public const string SceneCampaignNormal = "Campaign 2";
    public const string SceneCampaignHard = "Campaign 3";
    public const string SceneCampaignImpossible = "Campaign 4";
    public const string SceneCampaignSelect = "CampaignSelect";
    public const string SceneMainMenu = "MainMenu";
    public const string SceneLoadout = "Loadout";
    public const string SceneEditor = "EditorScene";
    public const string SceneHive = "Hive";
    public const string SceneLore = "Lore";
    public const string SceneOptionsMenu = "OptionsMenu";
    public const string SceneLogos = "Logos";
    public const string SceneLoading = "Loading";
    public const string SceneCredits = "Credits";

#region SERIALIZED VARIABLES
    /// <summary>
    /// Both Development and Demo count as non-release in BuildIsNonReleaseType.
    /// </summary>
    [SerializeField]
    private BUILD_TYPE buildType = BUILD_TYPE.Development;

    [SerializeField]
    private DialogueUI dialogueUI;

    [SerializeField]
    private NetControllerImpl netController;

    [SerializeField]
    private GameObject mainCameraPrefab;

    [SerializeField]
    private GameObject miniMapCameraPrefab;

    [SerializeField]
    private Canvas universalCanvas;

    /// <summary>
    /// ProcessLoadingScene and FinishLoadingScene switch the loading overlay on and off only
    /// between a FadeInAsync and the following FadeOutAsync.
    /// </summary>
    [SerializeField]
    private FadeUI universalFadeUI;

    [SerializeField]
    private Challenge[] challenges;

    [SerializeField]
    private string[] languages;
#endregion

#region PRIVATE VARIABLES
    private GAME_TYPE gameType;

    [SerializeField]
    private List<PlayerDescription> playerDescriptions = new List<PlayerDescription>();
    /// <summary>
    /// Keyed by scene name. PreloadScene adds entries, LoadScene reuses them, and entries are
    /// removed whenever their scene is unloaded here.
    /// </summary>
    private Dictionary<string, UnityEngine.AsyncOperation> loadingOperations = new Dictionary<string, UnityEngine.AsyncOperation>();

    private Camera mainCamera;

    private Camera miniMapCamera;

    private GameSettingsData gameSettings;

    public delegate void PlayerLeft(PlayerDescription playerDescription);
    public event PlayerLeft onPlayerLeft;


    private MenuHighlight universalMenuHighlight;

    private bool initialized = false;

    private PlayerDescription localDescription;
    private Challenge currentChallenge;

    /// <summary>
    /// Filled through AddScene and RemoveScene; FindSceneContainer returns the first container with
    /// a matching name, or null.
    /// </summary>
    private List<SceneContainer> scenes = new List<SceneContainer>();

    /// <summary>
    /// Set by TriggerCompleteEvent and consumed by FinishLoadingScene, which clears each callback
    /// after calling it so it runs only once.
    /// </summary>
    private System.Action loadingPreFadeOutCallback;
    private System.Action loadingCompletionCallback;
    /// <summary>
    /// Raised by TriggerCompleteEvent and reset by FinishLoadingScene after it has waited on it.
    /// </summary>
    private bool sceneLoadingCompleted = false;
    private bool loading = false;
    private string[] devSteamIDs = new string[] {   "76561190000000001", "76561190000000002", "76561190000000003",
                                                    "76561190000000004", "76561190000000005", "76561190000000006",
                                                    "76561190000000007", "76561190000000008", "76561190000000009",
                                                    "76561190000000010", "76561190000000011", "76561190000000012",
                                                    "76561190000000013", "76561190000000014", "76561190000000015" };
    /// <summary>
    /// Null until Initialize calls SetupDeveloperSteamIDList.
    /// </summary>
    private List<string> developerSteamIDs;
#endregion

#region PUBLIC PROPERTIES
    public BUILD_TYPE BuildType
    {
        get { return buildType; }
    }

    public bool BuildIsNonReleaseType
    {
        get { return (buildType == BUILD_TYPE.Development || buildType == BUILD_TYPE.Demo); }
    }

    public GAME_TYPE GameType
    {
        get { return gameType; }
        set { gameType = value; }
    }

    public GameSettingsData GameSettings
    {
        get { return gameSettings; }
        set { gameSettings = value; }
    }

    public DialogueUI DialogueUI
    {
        get { return dialogueUI; }
    }

    public Canvas UniversalCanvas
    {
        get { return universalCanvas; }
    }

    public NetControllerImpl NetController
    {
        get { return netController; }
    }

    public Challenge[] Challenges
    {
        get { return challenges; }
    }

    public Challenge CurrentChallenge
    {
        get { return currentChallenge; }
        set { currentChallenge = value; }
    }

    public Camera MainCamera
    {
        get { return mainCamera; }
    }

    public StateMachine MainCameraStateMachine
    {
        // These camera accessors call GetComponent on every read; mainCamera stays null until
        // InitializeCamera runs, so reading them earlier throws.
        get { return mainCamera.GetComponent<StateMachine>(); }
    }

    public CameraSharedData MainCameraSharedData
    {
        get { return mainCamera.GetComponent<CameraSharedData>(); }
    }

    public FollowAveragingTargets MainCameraAveragingTargets
    {
        get { return mainCamera.GetComponent<FollowAveragingTargets>(); }
    }

    public Shake MainCameraShake
    {
        get { return mainCamera.GetComponent<Shake>(); }
    }

    public bool IsChallengeMode
    {
        get { return (gameType == GAME_TYPE.Challenge); }
    }

    public bool IsStarterChallenge
    {
        // The && short-circuits, so currentChallenge is only read in challenge mode and may be
        // null otherwise.
        get { return (gameType == GAME_TYPE.Challenge && currentChallenge.Type == Challenge.TYPE.Starter); }
    }

    public int ActiveEquipmentRank
    {
        get
        {
            // Sums EquipmentRank over every joined player; returns 0 when no one has joined.
            int activeEquipmentRank = 0;
            foreach (PlayerDescription playerDescription in AllPlayerDescriptions)
                activeEquipmentRank += playerDescription.Profile.EquipmentRank;
            return activeEquipmentRank;
        }
    }

    public float CurrentActiveEquipmentRankModifier
    {
        // Float casts avoid integer division: a total of 12 gives 12 / 24 = 0.5. The value exceeds
        // 1 when the total passes 24.
        get { return (float)ActiveEquipmentRank / (float)MaxActiveEquipmentRank; }
    }

    public string[] Languages
    {
        get { return languages; }
    }

    public MenuHighlight UniversalMenuHighlight
    {
        get { return universalMenuHighlight; }
    }

    public List<string> DeveloperSteamIDs
    {
        get { return developerSteamIDs; }
    }
    #endregion

    #region UNITY FUNCTIONS
    public void Initialize()
    {
        // The guard makes repeat calls do nothing, so the controller handlers are subscribed only
        // once and settings load only once.
        if (!initialized)
        {
            InitializeCamera();

            universalMenuHighlight = GetComponent<MenuHighlight>();

            ReInput.ControllerConnectedEvent += ControllerConnected;
            ReInput.ControllerPreDisconnectEvent += ControllerPreDisconnect;
            ReInput.ControllerDisconnectedEvent += ControllerDisconnected;

            // Load game settings.
            if (gameSettings == null)
            {
                string jsonData = SaveLoadUtilities.LoadData(DATA_TYPE.settings);

                // An empty or missing settings file falls back to a default GameSettingsData,
                // which is applied and then written to disk.
                if (String.IsNullOrEmpty(jsonData))
                    gameSettings = new GameSettingsData();
                else
                    gameSettings = JsonUtility.FromJson<GameSettingsData>(jsonData);

                // Load in the data from the GameSettingsData into the game.
                gameSettings.LoadSettings();

                // Save the settings back to disk.
                SaveGameSettings();
            }

            SetupDeveloperSteamIDList();

            initialized = true;
        }
    }

    public void InitializeCamera()
    {
        if (mainCamera == null)
        {
            // The camera is spawned at this manager's position and kept in mainCamera.
            GameObject cameraObject = (GameObject)Instantiate(mainCameraPrefab, transform.position, Quaternion.identity);
            mainCamera = cameraObject.GetComponent<Camera>();

            // Turning the object off and back on runs OnDisable and then OnEnable on the camera's
            // components.
            mainCamera.gameObject.SetActive(false);
            mainCamera.gameObject.SetActive(true);
        }
    }

    public void RemovePlayer(int aPlayerIndex, bool aDispatchEvent = true)
    {
        // Despite the parameter name, this looks the player up by playerNumber, not by list index;
        // when no one matches, null is passed on.
        RemovePlayer(GetPlayerDescriptionByPlayerNumber(aPlayerIndex), aDispatchEvent);
    }

    public void RemovePlayer(PlayerDescription aPlayerDescription, bool aDispatchEvent = true)
    {
        // DEBUG LOG
        Debug.Log("RemovePlayer: " + new System.Diagnostics.StackTrace(2, true));

        // Listeners run before the profile file is deleted and the entry removed, so they still
        // see the description in the list with its profile.
        if (onPlayerLeft != null)
            if (aDispatchEvent)
                onPlayerLeft(aPlayerDescription);

        // Delete profile file.
        if (aPlayerDescription.Profile != null && aPlayerDescription.Profile.Type != PROFILE_TYPE.permanent)
            SaveLoadUtilities.DeleteProfile(aPlayerDescription.Profile.name);



        // Removes by reference; only the first matching entry goes.
        playerDescriptions.Remove(aPlayerDescription);
    }

    public void LogoutProfile(PlayerDescription aPlayerDescription)
    {
        // Logout Profile.
        PlayerDescription description = playerDescriptions.Find(x => x == aPlayerDescription);
        description.Profile = null;
    }

    public PlayerDescription GetPlayerDescription(int aIndex)
    {
        // An index at or past Count returns null instead of throwing.
        if (playerDescriptions.Count <= aIndex)
            return null;

        return playerDescriptions[aIndex];
    }

    public PlayerDescription GetPlayerDescription(NetPlayer aInputDevice)
    {
        // Returns the first description whose InputDevice equals aInputDevice, or null.
        PlayerDescription playerDescription = playerDescriptions.Find(delegate(PlayerDescription p)
        {
            return (p.InputDevice == aInputDevice);
        });

        return playerDescription;
    }

    public PlayerDescription GetPlayerDescriptionByPlayerNumber(int aPlayerNumber)
    {
        return playerDescriptions.Find(delegate(PlayerDescription p)
        {
            return (p.playerNumber == aPlayerNumber);
        });
    }

    public void SetPlayerDescription(PlayerDescription aPlayerDescription)
    {
        // Matches by playerNumber and replaces the matching entry at its own list position.
        PlayerDescription playerDescription = playerDescriptions.Find(delegate(PlayerDescription p)
        {
            return (p.playerNumber == aPlayerDescription.playerNumber);
        });

        // A match is replaced at its own list position, so host order is kept. A new playerNumber
        // is appended, which makes the first one ever added the host.
        if (playerDescription != null)
            playerDescriptions[playerDescriptions.IndexOf(playerDescription)] = aPlayerDescription;
        else
            playerDescriptions.Add(aPlayerDescription);
    }

    public PlayerDescription HostDescription
    {
        get
        {
            if (playerDescriptions.Count > 0)
                return playerDescriptions[0];

            // No players have joined yet.
            return null;
        }
    }

    public List<PlayerDescription> AllPlayerDescriptions
    {
        get { return playerDescriptions; }
    }

    public int PlayerDescriptionCount
    {
        get { return playerDescriptions.Count; }
    }

    public bool IsProfileActive(string aProfileName)
    {
        foreach (PlayerDescription playerDescription in playerDescriptions)
        {
            if (playerDescription.Profile != null && playerDescription.Profile.name == aProfileName)
                return true;
        }

        return false;
    }

    public void SavePlayerProfile(PlayerDescription aPlayerDescription)
    {
        // While online or in a lobby, only the profile in a local slot is written; offline, every
        // profile is saved.
        if (draterex.Status.isOnline || draterex.Lobby.isActive)
        {
            // Only save the profile if the player description is for the local player.
            if (draterex.Slot.isLocal(aPlayerDescription.playerNumber))
            {
                SaveLoadUtilities.SaveProfile(aPlayerDescription.Profile);
            }
        }
        else
            SaveLoadUtilities.SaveProfile(aPlayerDescription.Profile);
    }

    public void SavePlayerProfile(ProfileData aProfile)
    {
        // This overload writes only when fully offline with no active lobby; otherwise it does
        // nothing.
        if (!draterex.Status.isOnline && !draterex.Lobby.isActive)
            SaveLoadUtilities.SaveProfile(aProfile);
    }

    public void ActivateDeveloperParticles()
    {
        foreach (PlayerDescription playerDescription in AllPlayerDescriptions)
        {
            playerDescription.PlayerSharedData.CheckForDeveloperParticles();
        }
    }
#endregion

#region NETWORKING CONTROLLER FUNCTIONS
    void ControllerConnected(ControllerStatusChangedEventArgs args)
    {
        // Finds the first NetPlayer with a joystick whose source controllers include the connected
        // id, marks it connected and stops. If none matches, the event is only logged.
        foreach (NetPlayer localPlayer in NetPlayer.Players)
        {
            if (localPlayer.joystick != null)
            {
                foreach (Controller device in localPlayer.source.controllers.Controllers)
                {
                    if (args.controllerId == device.id)
                    {
                        localPlayer.isConnected = true;
                        return;
                    }
                }
            }
        }

        Debug.Log("[ControllerConnected] No NetPlayer has attached device: " + args.name);
    }

    /// <summary>
    /// Pre-disconnect and disconnect both clear isConnected on the first NetPlayer owning the
    /// controller id, so the flag drops at whichever arrives first.
    /// </summary>
    void ControllerPreDisconnect(ControllerStatusChangedEventArgs args)
    {
        foreach (NetPlayer localPlayer in NetPlayer.Players)
        {
            if (localPlayer.joystick != null)
            {
                foreach (Controller device in localPlayer.source.controllers.Controllers)
                {
                    if (args.controllerId == device.id)
                    {
                        localPlayer.isConnected = false;
                        return;
                    }
                }
            }
        }

        Debug.Log("[ControllerPreDisconnect] No NetPlayer has attached device: " + args.name);
    }

    void ControllerDisconnected(ControllerStatusChangedEventArgs args)
    {
        foreach (NetPlayer localPlayer in NetPlayer.Players)
        {
            if (localPlayer.joystick != null)
            {
                foreach (Controller device in localPlayer.source.controllers.Controllers)
                {
                    if (args.controllerId == device.id)
                    {
                        localPlayer.isConnected = false;
                        return;
                    }
                }
            }
        }

        Debug.Log("[ControllerDisconnect] No NetPlayer has attached device: " + args.name);
    }
#endregion
#region SCENE FUNCTIONS
    public Scene ActiveScene
    {
        get { return SceneManager.GetActiveScene(); }
    }

    public int SceneCount
    {
        get { return SceneManager.sceneCount; }
    }

    public bool IsLoading
    {
        get { return loading; }
    }
    public Scene FindScene(string aSceneName)
    {
        return SceneManager.GetSceneByName(aSceneName);
    }

    public SceneContainer FindSceneContainer(string aSceneName)
    {
        return scenes.Find(s => s.SceneName == aSceneName);
    }

    /// <summary>
    /// Each call replaces any earlier callbacks, and calling it with no arguments clears them. The
    /// flag matters only to scenes with RequiresCompletionEvent, but the callbacks run after every
    /// finished load.
    /// </summary>
    public void TriggerCompleteEvent(System.Action aPreFadeOutCallback = null, System.Action aCompletionCallback = null)
    {
        sceneLoadingCompleted = true;

        loadingPreFadeOutCallback = aPreFadeOutCallback;
        loadingCompletionCallback = aCompletionCallback;
    }

    public void AddScene(SceneContainer aScene)
    {
        scenes.Add(aScene);
    }

    public void RemoveScene(SceneContainer aScene)
    {
        scenes.Remove(aScene);
    }

    public bool LoadingOperationExists(string aSceneName)
    {
        return loadingOperations.ContainsKey(aSceneName);
    }

    public void PreloadScene(string aSceneName)
    {
        // Skipped when the scene's container is already registered. Otherwise the additive load
        // starts at once, and its operation is kept for LoadScene to reuse.
        if (FindSceneContainer(aSceneName) == null)
            loadingOperations[aSceneName] = SceneManager.LoadSceneAsync(aSceneName, LoadSceneMode.Additive);
    }

    public void LoadScene(string aSceneName, bool unloadExisting = false)
    {
        // Stays true until FinishLoadingScene reaches its end.
        loading = true;

        UnityEngine.AsyncOperation asyncOperation = null;
        // Leaves asyncOperation null when the scene was not preloaded; ProcessLoadingScene then
        // starts the load itself.
        loadingOperations.TryGetValue(aSceneName, out asyncOperation);
        StartCoroutine(ProcessLoadingScene(aSceneName, asyncOperation, unloadExisting));
    }

    IEnumerator ProcessLoadingScene(string aSceneName, UnityEngine.AsyncOperation aAsyncOperation, bool unloadExisting = false)
    {
        yield return StartCoroutine(universalFadeUI.FadeInAsync());

        // The loading scene is loaded additively on first use. Its container is expected to be
        // registered by the time that load completes, since its objects are switched on right
        // after.
        SceneContainer loadingScene = FindSceneContainer(SceneLoading);
        if (loadingScene == null)
        {
            yield return SceneManager.LoadSceneAsync(SceneLoading, LoadSceneMode.Additive);
            loadingScene = FindSceneContainer(SceneLoading);
        }

        loadingScene.ObjectsContainer.SetActive(true);

        yield return StartCoroutine(universalFadeUI.FadeOutAsync());

        // unloadExisting throws away any loaded copy and its preload entry, forcing a fresh load
        // below.
        if (unloadExisting)
        {
            SceneManager.UnloadScene(aSceneName);
            loadingOperations.Remove(aSceneName);
            aAsyncOperation = null;
        }

        if (aAsyncOperation == null)
            aAsyncOperation = SceneManager.LoadSceneAsync(aSceneName, LoadSceneMode.Additive);

        // Polled once per frame until the additive load reports done.
        while (!aAsyncOperation.isDone)
        {
            yield return null;
        }

        // Waits half a second through NetWaitFor after the load before finishing.
        yield return NetWaitFor.Seconds(this, 0.5f);

        // Going from Loadout to Hive while online, this only sends the hive-loaded message and
        // does not start FinishLoadingScene. It must be started elsewhere, and IsLoading stays
        // true until it ends.
        if (aSceneName == SceneHive && ActiveScene.name == GameInfoManager.SceneLoadout && draterex.Status.isOnline)
        {
            NetMsg.SendHiveSceneLoaded();
        }
        else
            StartCoroutine(FinishLoadingScene(aSceneName));

        yield break;
    }

    public IEnumerator FinishLoadingScene(string aSceneName)
    {
        yield return new WaitForEndOfFrame();

        // Get the scene that we loaded in.
        SceneContainer scene = FindSceneContainer(aSceneName);

        // Unload or deactivate the other loaded scenes.
        for (int i = SceneManager.sceneCount - 1; i >= 0; i--)
        {
            string activeSceneName = SceneManager.GetSceneAt(i).name;
            if (activeSceneName != aSceneName && activeSceneName != SceneLoading)
            {
                // Scenes named in the target's ScenesToUnload are unloaded and their preload
                // entries dropped. Every other scene stays loaded with its objects hidden, so its
                // container must be registered.
                if (scene.ScenesToUnload != null && Array.Find<string>(scene.ScenesToUnload, s => s == activeSceneName) != null)
                {
                    SceneManager.UnloadScene(activeSceneName);
                    loadingOperations.Remove(activeSceneName);
                }
                else
                {
                    SceneContainer activeScene = FindSceneContainer(activeSceneName);
                    activeScene.ObjectsContainer.SetActive(false);
                }
            }
        }

        // The new scene becomes the active scene before its objects are enabled.
        SceneManager.SetActiveScene(FindScene(aSceneName));

        scene.ObjectsContainer.SetActive(true);

        // For scenes that require it, we wait for the TriggerCompleteEvent to be called.
        if (scene.RequiresCompletionEvent)
        {
            // Checked once per frame until TriggerCompleteEvent is called; if it was called before
            // this point, the wait ends at once.
            while (!sceneLoadingCompleted)
            {
                yield return null;
            }

            // Reset so the next load that needs the event waits again.
            sceneLoadingCompleted = false;
        }

        yield return StartCoroutine(universalFadeUI.FadeInAsync());

        yield return new WaitForEndOfFrame();

        // The overlay is hidden while the screen is faded. The pre-fade-out callback also runs
        // here, before the view is revealed.
        FindSceneContainer(SceneLoading).ObjectsContainer.SetActive(false);

        if (loadingPreFadeOutCallback != null)
        {
            loadingPreFadeOutCallback();
            loadingPreFadeOutCallback = null;
        }

        yield return StartCoroutine(universalFadeUI.FadeOutAsync());

        // Trigger any completion callbacks.
        if (loadingCompletionCallback != null)
        {
            loadingCompletionCallback();
            loadingCompletionCallback = null;
        }

        loading = false;
    }

    public Challenge FindChallenge(string aKey)
    {
        // Returns null when no challenge has that key.
        return Array.Find<Challenge>(challenges, c => c.Key == aKey);
    }
#endregion
#region DOWNLOAD FUNCTIONS
    public void Download(string aFilePath, Action<WWW> aCallback)
    {
        StartCoroutine(ProcessDownload(aFilePath, aCallback));
    }

    IEnumerator ProcessDownload(string aFilePath, Action<WWW> aCallback)
    {
        // The yield resumes when the request finishes, and the callback receives the WWW whether
        // the download succeeded or failed.
        WWW www = new WWW(aFilePath);

        yield return www;

        aCallback(www);
    }

    public void StopDownload()
    {
        // Stops every coroutine on this component, including scene-loading ones, not only
        // downloads.
        StopAllCoroutines();
    }
#endregion
#region SAVE/LOAD FUNCTIONS
    public void SaveGameSettings()
    {
        SaveLoadUtilities.WriteData(gameSettings, DATA_TYPE.settings);
    }
#endregion

#region MENU HELPER FUNCTIONS
    public bool AnyLivingPlayers
    {
        get
        {
            // True as soon as any player is alive or is dead but still beaming; false for an empty
            // list.
            foreach (PlayerDescription playerDescription in playerDescriptions)
            {
                PlayerDeathState playerDeathState = playerDescription.Player.GetComponent<PlayerDeathState>();
                if (!playerDescription.PlayerSharedData.Health.isDead || playerDeathState.IsBeaming)
                    return true;
            }
            return false;
        }
    }

    public GameObject FindBackpack()
    {
        // With no backpack in the hive, or one already held, this returns the Player of the first
        // living player whose PlayerBackpack reports HasBackpack. Otherwise it returns the hive
        // backpack's object.
        if (HiveManager.Instance.Backpack == null || HiveManager.Instance.Backpack.IsHeld)
        {
            return AllPlayerDescriptions.Find(pd => { return !pd.PlayerSharedData.Health.isDead && pd.PlayerSharedData.GetComponent<PlayerBackpack>().HasBackpack; }).Player;
        }
        else
            return HiveManager.Instance.Backpack.gameObject;
    }
#endregion

#region DEVELOPER HELPER FUNCTIONS
    private void SetupDeveloperSteamIDList()
    {
        developerSteamIDs = new List<string>();

        // Copies the fixed array into a fresh list on each call.
        foreach (string aDevSteamID in devSteamIDs)
            developerSteamIDs.Add(aDevSteamID);
    }

    void OnApplicationFocus(bool aFocus)
    {
        // On regaining focus the cursor is confined only if the settings ask for a locked cursor;
        // losing focus always frees it.
        if (aFocus)
            Cursor.lockState = Singleton<GameInfoManager>.Instance.GameSettings.cursorLocked ? CursorLockMode.Confined : CursorLockMode.None;
        else
            Cursor.lockState = CursorLockMode.None;
    }
#endregion

#region APPLICATION FUNCTIONS
    void OnApplicationQuit()
    {
        // Remove non-local profiles from disk.
        if (playerDescriptions != null)
        {
            // Deletes the files of non-permanent profiles, the same rule RemovePlayer applies,
            // before the references are dropped.
            foreach (PlayerDescription description in playerDescriptions)
            {
                if (description.Profile != null && description.Profile.Type != PROFILE_TYPE.permanent)
                    SaveLoadUtilities.DeleteProfile(description.Profile.name);
            }
        }

        dialogueUI = null;
        playerDescriptions = null;
        mainCamera = null;
        netController = null;
    }
#endregion

#region PRIVATE HELPER FUNCTIONS
    public void ClearProfiles(bool aIncludeHost)
    {
        // With aIncludeHost false, the loop stops above index 0 and keeps the host. Walking down
        // means removals never shift entries still to be visited: with three players it removes
        // index 2 and then index 1. Online, the matching slot index is dropped too.
        int lowIndex = (aIncludeHost) ? 0 : 1;
        for (int i = playerDescriptions.Count - 1; i >= lowIndex; i--)
        {
            RemovePlayer(playerDescriptions[i]);

            if (draterex.Status.isOnline)
                draterex.Slot.drop(i);
        }
    }

    public void ClearProfiles(PlayerDescription aPlayerDescriptionToIgnore, bool aDispatchEvent = true)
    {
        for (int i = playerDescriptions.Count - 1; i >= 0; i--)
        {
            // Every description except aPlayerDescriptionToIgnore is removed. The slot drop is
            // skipped while draterex.Flow is active.
            if (aPlayerDescriptionToIgnore != playerDescriptions[i])
            {
                RemovePlayer(playerDescriptions[i], aDispatchEvent);

                if (draterex.Status.isOnline && !draterex.Flow.isActive)
                    draterex.Slot.drop(i);
            }
        }
    }

    public void RevertToLocal(PlayerDescription aLocalPlayerDescription)
    {
        // Restores every NetPlayer's source to the entry in NetPlayer.Sources at its own index,
        // then makes the given description local and renumbers it as player 0.
        foreach (NetPlayer aPlayer in NetPlayer.Players)
            aPlayer.source = NetPlayer.Sources[aPlayer.index];

        aLocalPlayerDescription.RevertToLocalInputDevice();
        aLocalPlayerDescription.playerNumber = 0;
    }
#endregion
}
