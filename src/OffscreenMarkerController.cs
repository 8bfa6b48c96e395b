/*
 * Keeps UI markers at the edge of the camera view for targets that are off camera. There is one
 * marker per player, a last slot for the relic backpack, and a pooled list of temporary sonar
 * markers. Initialize must run first: it caches the camera bounds, sets the player icons, colors
 * and targets, and sets the flag that Update checks. Each frame Update shows or hides each marker
 * and passes the shown ones to DisplayMarker, which clamps the target position into the camera
 * bounds. ActivateSonar runs a coroutine that shows the sonar markers for a set time, and
 * sonarActive lets Update keep moving them meanwhile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class OffscreenMarkerController : MonoBehaviour {

    [System.Serializable]
    public class OffscreenMarker {
        [SerializeField] private string key;
        [SerializeField] private GameObject markerObject;
        [SerializeField] private Transform markerTransform;
        [SerializeField] private Image icon;
        [SerializeField] private Text timer;

        private GameObject target;

        private bool relicRoomOnly;

        /// <summary>
        /// Icon is taken from an Image on the marker object itself, and Timer is left unset.
        /// </summary>
        public OffscreenMarker(GameObject aTarget, GameObject aMarkerObject) {
            target = aTarget;
            markerObject = aMarkerObject;
            markerTransform = aMarkerObject.transform;
            icon = aMarkerObject.GetComponent<Image>();
        }

        /// <summary>
        /// Used for sonar markers. aRelicRoomOnly records whether the marker was created while in
        /// the relic room, which later decides if it stays visible there.
        /// </summary>
        public OffscreenMarker(GameObject aTarget, GameObject aMarkerObject, string aKey, bool aRelicRoomOnly) {
            target = aTarget;
            markerObject = aMarkerObject;
            markerTransform = aMarkerObject.transform;
            icon = aMarkerObject.GetComponent<Image>();

            key = aKey;
            relicRoomOnly = aRelicRoomOnly;
        }

        public string Key {
            get { return key; }
        }

        public GameObject MarkerObject {
            get { return markerObject; }
        }

        public Transform MarkerTransform {
            get { return markerTransform; }
        }

        public Image Icon {
            get { return icon; }
        }

        public Text Timer {
            get { return timer; }
            set { timer = value; }
        }

        public GameObject Target {
            get { return target; }
            set { target = value; }
        }

        public bool RelicRoomOnly {
            get { return relicRoomOnly; }
        }
    }

    /// <summary>
    /// Parent transform for spawned sonar marker objects.
    /// </summary>
    [SerializeField] private GameObject container;
    /// <summary>
    /// Indexed directly by playerNumber, and the last element is reserved for the relic backpack,
    /// so the array needs one slot more than the highest player number.
    /// </summary>
    [SerializeField] private OffscreenMarker[] playerMarkers;
    /// <summary>
    /// World-space margin from the left, right and top camera edges.
    /// </summary>
    [SerializeField] private float offset;

    [SerializeField] [Tooltip("Minimum Y offset. All of the regular offset values work fine except for the minimum Y.")]
    private float sonarMarkersOffset = 0.25f;
    private bool initialized = false;
    private Bounds cameraBounds;

    private List<OffscreenMarker> sonarMarkers = new List<OffscreenMarker>();
    /// <summary>
    /// Only ever incremented, so keys stay unique after markers are removed.
    /// </summary>
    private int sonarMarkerCounter;

    private InitLevelSharedData levelSharedData;

    private Coroutine sonarCoroutine;
    private bool sonarActive;

    private readonly object sonarLock = new object();

    /// <summary>
    /// Runs once per controller, and later calls do nothing. levelSharedData, which the sonar
    /// methods read, is only set here.
    /// </summary>
    public void Initialize() {
        if (!initialized) {
            cameraBounds = CameraUtilities.CameraBounds(); // aspects will not change so we only need to calculate it once per session

            foreach (PlayerDescription description in GameInfoManager.Instance.AllPlayerDescriptions) {
                // A playerNumber at or past the array length throws here.
                OffscreenMarker marker = playerMarkers[description.playerNumber];
                marker.Icon.sprite = description.icon;
                marker.Icon.color = description.palette.primaryColor;
                marker.Target = description.Player;

                // When online, the timer stays hidden until Update shows it for a player marked to
                // teleport.
                if (draterex.Status.isOnline) {
                    marker.Timer.gameObject.SetActive(false);
                }
            }

            // assigning a target to the last marker belonging to the relic since it won't exist during the load
            if (HiveManager.Instance.Backpack != null) {
                // If no backpack exists yet, Update assigns it once it does.
                playerMarkers[playerMarkers.Length - 1].Target = HiveManager.Instance.Backpack.gameObject;
            }

            levelSharedData = HiveManager.Instance.LevelSharedData;
            initialized = true;
        }
    }

    private void Update() {
        if (initialized) {
            foreach (PlayerDescription description in GameInfoManager.Instance.AllPlayerDescriptions) {
                // A null entry has no playerNumber to look up its slot, so it is skipped.
                if (description == null) {
                    continue;
                }
                if (description.PlayerSharedData.Health.isDead) {
                    playerMarkers[description.playerNumber].MarkerObject.SetActive(false);
                }
                else {
                    ReturnToBackpack markerData = description.PlayerSharedData.ReturnToBackpack;

                    OffscreenMarker marker = playerMarkers[description.playerNumber];
        
                    // Shown when the player is off screen or marked to teleport, so a teleport
                    // countdown appears even for a visible player.
                    marker.MarkerObject.SetActive(!markerData.IsVisible || markerData.MarkedToTeleport);
                    if (marker.MarkerObject.activeSelf) {
                        if (draterex.Status.isOnline) {
                            if (markerData.MarkedToTeleport) {
                                marker.Timer.gameObject.SetActive(true);
                                // Marked online players show their timer, and the bottom margin
                                // becomes twice offset.
                                DisplayMarker(marker, offset, markerData.FormattedMarkedTime);
                            }
                            else {
                                marker.Timer.gameObject.SetActive(false);
                                DisplayMarker(marker, sonarMarkersOffset, 0);
                            }
                        }
                        else {
                            // Offline players show their time off screen in the timer text.
                            DisplayMarker(marker, offset, markerData.TimeOffScreen);
                        }
                    }
                }
            }

            // the backpack marker, last one in playerMarkers, might be null, so that's why we need these checks
            HiveManager hiveManager = HiveManager.Instance;
            // The relic marker is shown only while the backpack exists, is alive and not carried,
            // and the level is not in the relic room. Otherwise it is hidden.
            if (hiveManager != null && hiveManager.Backpack != null && !hiveManager.Backpack.IsDead &&
            !hiveManager.Backpack.IsHeld && hiveManager.LevelSharedData != null && !hiveManager.LevelSharedData.InRelicRoom) {
                OffscreenMarker relicMarker = playerMarkers[playerMarkers.Length - 1];
                // Reassigned every frame so a backpack created after Initialize is still followed.
                relicMarker.Target = hiveManager.Backpack.gameObject;
                relicMarker.MarkerObject.SetActive(!HiveManager.Instance.Backpack.IsVisible);
                if (relicMarker.MarkerObject.activeSelf) {
                    DisplayMarker(relicMarker, sonarMarkersOffset, 0);
                }
            }
            else {
                playerMarkers[playerMarkers.Length - 1].MarkerObject.SetActive(false);
            }

            if (sonarActive) {
                // Markers hidden by the relic-room filter are inactive, so they are skipped.
                foreach (OffscreenMarker mkr in sonarMarkers) {
                    if (mkr.MarkerObject.activeSelf) {
                        DisplayMarker(mkr, sonarMarkersOffset, 0);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A call during an active sonar stops the running coroutine, so the time counts again from
    /// this call.
    /// </summary>
    public void ActivateSonar(float aSonarTime) {
        if (sonarCoroutine != null) {
            StopCoroutine(sonarCoroutine);
        }
        sonarCoroutine = StartCoroutine(ProcessSonarActivation(aSonarTime));
    }

    /// <summary>
    /// Acts only if a coroutine was ever started. The reference is not cleared when the coroutine
    /// ends by itself, so a later call still hides the markers.
    /// </summary>
    public void DeactivateSonar() {
        if (sonarCoroutine != null) {
            StopCoroutine(sonarCoroutine);
            sonarCoroutine = null;
            sonarActive = false;
            ActivateSonarMarkers(false);
        }
    }

    /// <summary>
    /// Inside the relic room only relic-room markers are shown, and outside every marker is shown.
    /// Each marker is placed before being activated so it never appears at a stale position, and
    /// the default bottom margin is zero.
    /// </summary>
    private void ActivateSonarMarkers(bool aActivate = true) {
        if (sonarMarkers != null) {
            foreach (OffscreenMarker mkr in sonarMarkers) {
                if (aActivate) {
                    if (levelSharedData.InRelicRoom) {
                        if (mkr.RelicRoomOnly) {
                            DisplayMarker(mkr);
                            mkr.MarkerObject.SetActive(true);
                        }
                        else {
                            mkr.MarkerObject.SetActive(false);
                        }
                    }
                    else {
                        DisplayMarker(mkr);
                        mkr.MarkerObject.SetActive(true);
                    }
                }
                else {
                    mkr.MarkerObject.SetActive(false);
                }
            }
        }
    }

    private IEnumerator ProcessSonarActivation(float aSonarTime) {
        ActivateSonarMarkers();
        sonarActive = true;

        // Marker state stays on for the full wait; DeactivateSonar clears sonarActive and hides
        // the markers.
        yield return NetWaitFor.Seconds(this, aSonarTime);

        sonarActive = false;
        ActivateSonarMarkers(false);
    }

    /// <summary>
    /// Spawns from the pool for the icon's prefab, creating one sized by its
    /// PoolableObject.poolSize if none exists. Keys run "Marker 0", "Marker 1", and so on.
    /// </summary>
    public string AddSonarMarker(GameObject aTarget, Image aIcon) {
        string markerKey;
        lock (sonarLock) {
            ObjectPool pool = HiveManager.Instance.GetPool(aIcon.gameObject);
            if (pool == null) {
                GameObject poolContainer = new GameObject("Marker Pool");
                pool = poolContainer.AddComponent<ObjectPool>();
                pool.Initialize(aIcon.gameObject, aIcon.GetComponent<PoolableObject>().poolSize, false);
            }

            GameObject markerObject = pool.SpawnObject();
            markerObject.transform.SetParent(container.transform, false);
            // Kept hidden until the next ActivateSonar, even if a sonar is running now.
            markerObject.SetActive(false);

            markerKey = string.Format("Marker {0}", sonarMarkerCounter++);

            sonarMarkers.Add(new OffscreenMarker(aTarget, markerObject, markerKey, HiveManager.Instance.LevelSharedData.InRelicRoom));
        }
        return markerKey;
    }

    /// <summary>
    /// An unknown key changes nothing. A found marker is returned to its pool and dropped from the
    /// list.
    /// </summary>
    public void RemoveSonarMarker(string aMarkerKey) {
        OffscreenMarker marker = sonarMarkers.Find((OffscreenMarker m) => {
            return m.Key == aMarkerKey;
        });

        if (marker != null) {
            marker.MarkerObject.GetComponent<PoolableObject>().RePool();
            sonarMarkers.Remove(marker);
        }
    }

    /// <summary>
    /// The cached bounds keep their size, but the center is moved to the camera every call. For
    /// example, with the camera at x 0, a width of 20 and an offset of 1, x is clamped to the range
    /// -9 to 9, so a target at x 15 is drawn at 9.
    /// </summary>
    private void DisplayMarker(OffscreenMarker aMarker, float aMinOffsetY = 0, float aTime = 0) {
        cameraBounds.center = CameraUtilities.CameraTransform.position;
        Vector3 center = aMarker.Target.transform.position;
        center.x = Mathf.Clamp(center.x, cameraBounds.min.x + offset, cameraBounds.max.x - offset);
        center.y = Mathf.Clamp(center.y, cameraBounds.min.y + (aMinOffsetY * 2), cameraBounds.max.y - offset);
        aMarker.MarkerTransform.position = center;

        if (aMarker.Timer != null) {
            // The time is written with default number formatting.
            aMarker.Timer.text = string.Format("{0}", aTime);
        }
    }

    /// <summary>
    /// For a living player, the next Update sets this marker's active state again from the player's
    /// visibility data.
    /// </summary>
    public void HideMarker(PlayerDescription aPlayerDescription) {
        playerMarkers[aPlayerDescription.playerNumber].MarkerObject.SetActive(false);
    }

    public void DisableMarker(GameObject aObject) {
    }

    /// <summary>
    /// Acts only while sonar is active and the level is now in the relic room. In that case it
    /// hides markers not made there and places and shows the rest.
    /// </summary>
    public void OnRelicRoomTransition() {
        foreach (OffscreenMarker mkr in sonarMarkers) {
            if (sonarActive) {
                if (levelSharedData.InRelicRoom) {
                    if (mkr.RelicRoomOnly) {
                        DisplayMarker(mkr);
                        mkr.MarkerObject.SetActive(true);
                    }
                    else {
                        mkr.MarkerObject.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// In the relic room only markers made there are repooled, and otherwise every sonar marker is.
    /// The loop runs backward so removing entries does not shift ones still to be visited.
    /// </summary>
    public void Reset() {
        if (sonarCoroutine != null) {
            StopCoroutine(sonarCoroutine);
            sonarActive = false;
        }
        for (int i = sonarMarkers.Count - 1; i >= 0; --i) {
            OffscreenMarker m = sonarMarkers[i];
            if (levelSharedData.InRelicRoom) {
                if (m.RelicRoomOnly) {
                    m.MarkerObject.GetComponent<PoolableObject>().RePool();
                    sonarMarkers.Remove(m);
                }
            }
            else {
                m.MarkerObject.GetComponent<PoolableObject>().RePool();
                sonarMarkers.Remove(m);
            }
        }
    }

    /// <summary>
    /// The null checks skip marker objects that have already been destroyed.
    /// </summary>
    private void OnDisable() {
        if (playerMarkers != null) {
            foreach (OffscreenMarker marker in playerMarkers) {
                if (marker.MarkerObject != null) {
                    marker.MarkerObject.SetActive(false);
                }
            }
        }

        if (sonarMarkers != null) {
            foreach (OffscreenMarker marker in sonarMarkers) {
                if (marker.MarkerObject != null) {
                    marker.MarkerObject.SetActive(false);
                }
            }
        }

    }

}
