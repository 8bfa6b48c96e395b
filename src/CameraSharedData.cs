/*
 * Holds the state that camera-following code reads: an anchor to centre on, an optional locked
 * anchor, a clamping rectangle, a 2D offset, per-axis locks and the smoothing rate. Setting the
 * Anchor property notifies onAnchorUpdate subscribers, while ChangeAnchorToPlayer and Reset write
 * the field directly and raise nothing. InitializeCameraBounds derives the rectangle from the
 * level data and the main camera's current size, so it must run after both are set. Coroutines
 * stepped by NetTime.deltaTime drive timed changes of orthographic size and of vignette, motion
 * blur and fisheye strength.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using System.Collections;

/// <summary>
/// Entity that governs the center of camera focus <br />
/// Separates the logical functions of CameraController of tracking between targets
/// </summary>
public class CameraSharedData : MonoBehaviour
{
    public delegate void AnchorUpdate();

	[SerializeField, Header("Anchors")]
	private float xAnchorLimit;				/// <summary>The distance allowed away from the bounds on the X Axis</summary>
	[SerializeField]
	private float yAnchorLimit;				/// <summary>The distance allowed away from the bounds on the Y Axis</summary>

	[SerializeField, Header("Dark Level Components")]
	private GameObject darkLevelCamera;		/// <summary>Special camera overlay used exclusively in Dark Levels</summary>
	[SerializeField]
	private GameObject darkLevelMask;		/// <summary>Mask object used to simulate darkness in Dark Levels</summary>

	private VignetteAndChromaticAberration vignetteAndChromaticAberration;	/// <summary>Script for viginet and chromatic aberration darkening</summary>
	private MotionBlur motionBlur;											/// <summary>Script for motion blur</summary>
	private Fisheye fisheye;												/// <summary>Script for fisheye</summary>

	private GameObject anchor;						/// <summary>The object that the camera is centered at</summary> 
	private GameObject focusedAnchor;				/// <summary>The object that the camera focus is locked to, set to null to depend on the normal anchor</summary>

	[SerializeField, Tooltip("Amount at which the camera will smooth out its movement. The higher the more delay in camera follow")]
	private float smoothRate = 6.0f;
	private Vector2 offset = Vector3.zero;			/// <summary>Offset of the camera at the player</summary>
	private Rect bounds;							/// <summary>Bounds in which the anchor must remain inside</summary> 
	/// <summary>
	/// Backing delegate for onAnchorUpdate; it is null with no subscribers, which the Anchor setter
	/// checks before invoking.
	/// </summary>
	private AnchorUpdate tb;
	private bool lockX;
	private bool lockY;

    public event AnchorUpdate onAnchorUpdate {
		add { tb += value; } remove { tb -= value; }
    }  

    public float SmoothRate {
        get { return smoothRate; }
    }

    public Vector2 Offset {
        get { return offset; }
    }

    public bool LockX {
		get{ return lockX; }
	}
	
	public bool LockY {
		get{ return lockY; }
	}

	public Rect Bounds {
		get{ return bounds; }
	}

	public GameObject Anchor {
		get { return anchor; }
		set{ 
			anchor = value;
			if( tb != null )
			{
				tb();
			}
		}
	}

	public GameObject LockedAnchor {
		get { return focusedAnchor; }
		set { focusedAnchor = value; }
	}

	public float AnchorLimitX {
		get { return xAnchorLimit; }
	} 

	public float AnchorLimitY {
		get { return yAnchorLimit; }
	} 
	
	public void Start()
	{
		// Keeps this component's GameObject across scene loads, so anchors and offsets persist
		// until Reset or Clear changes them.
		DontDestroyOnLoad(this);

		// The effect components are cached only here, and the Enable methods dereference them, so
		// those methods need Start to have run.
		vignetteAndChromaticAberration = GetComponent<VignetteAndChromaticAberration>();
		vignetteAndChromaticAberration.Initialize(false);
		motionBlur = GetComponent<MotionBlur>();
		motionBlur.Initialize(false);
		fisheye = GetComponent<Fisheye>();
		fisheye.Initialize(false);
	}

	public void InitializeCameraBounds( float yOffset = 0f)
	{
        InitLevelSharedData lLevelSharedData = HiveManager.Instance.LevelSharedData;
		// orthographicSize is already half the view height, so doubling and then halving leaves
		// the half extents; width follows from the aspect ratio.
		float lFrustumHeight = 2.0f * Singleton<GameInfoManager>.Instance.MainCamera.orthographicSize;
		float lFrustumWidth = lFrustumHeight * Singleton<GameInfoManager>.Instance.MainCamera.aspect;
		lFrustumHeight /= 2.0f;
		lFrustumWidth /= 2.0f;

		bounds = new Rect();
		// The level is treated as running right along +x and down along -y, with BorderDepth
		// border tiles on each side. xMin receives the largest allowed camera x and xMax the
		// smallest, both shifted half a tile toward -x.
		bounds.xMin = ((lLevelSharedData.numOfTilesWide) * lLevelSharedData.widthOfTile) + lLevelSharedData.BorderDepth*2 * lLevelSharedData.widthOfTile - lFrustumWidth - ( lLevelSharedData.widthOfTile / 2.0f);
		bounds.xMax = lFrustumWidth - (lLevelSharedData.widthOfTile / 2.0f);
		// Likewise yMin holds the highest allowed camera y and yMax the lowest; both then move by
		// yOffset.
		bounds.yMin = -lFrustumHeight + (lLevelSharedData.widthOfTile / 2.0f);
		bounds.yMax = -( lLevelSharedData.numOfTilesHigh * lLevelSharedData.widthOfTile ) - lLevelSharedData.BorderDepth*2 * lLevelSharedData.widthOfTile + lFrustumHeight + (lLevelSharedData.widthOfTile / 2.0f);
		bounds.yMin -= yOffset;
		bounds.yMax -= yOffset;

		// If the level is narrower than the view the limits cross and both collapse to their
		// midpoint. Example, half width 8, tile width 1, 10 tiles wide, border 1: xMin = 10 + 2 -
		// 8 - 0.5 = 3.5, xMax = 7.5, delta -4, both become 5.5.
		float lXDelta = bounds.xMin - bounds.xMax;
		if (lXDelta < 0)
		{
			bounds.xMax += lXDelta / 2;
			bounds.xMin -= lXDelta / 2;
		}

		// Same centring on y, where crossing means yMax exceeds yMin.
		float lYDelta = bounds.yMax - bounds.yMin;
		if (lYDelta > 0)
		{
			bounds.yMin += lYDelta / 2;
			bounds.yMax -= lYDelta / 2;
		}
	}

	public void SetCameraSize(float aNewSize)
	{
		GetComponent<Camera>().orthographicSize = aNewSize;
	}

	public void TransitionCameraSize(float aNewSize, float aTransitionTime = 1.0f)
	{
		// Each call starts its own coroutine without stopping earlier ones.
		StartCoroutine(ProcessCameraSizeTransition(aNewSize, aTransitionTime)); 
	}

	private IEnumerator ProcessCameraSizeTransition(float aNewSize, float aTransitionTime = 1.0f)
	{
		Camera lCamera = GetComponent<Camera>();
		float lOriginalSize = lCamera.orthographicSize;
		float lCurrentTime = 0;
		// Mathf.Lerp clamps its factor at 1, so once elapsed time reaches aTransitionTime the size
		// equals aNewSize exactly and the loop ends.
		while( lCamera.orthographicSize != aNewSize ) 
		{
			lCurrentTime += NetTime.deltaTime;
			lCamera.orthographicSize = Mathf.Lerp( lOriginalSize, aNewSize, lCurrentTime/aTransitionTime);
			yield return null;
		}
	}

	public void SetCameraLocks(bool aLockX = false, bool aLockY = false)
	{
		lockX = aLockX;
		lockY = aLockY;
	}

	public void SetOffset(float aOffsetX = 0.0f, float aOffsetY = 0.0f, float aOffsetZ = 0.0f)
	{
		offset.x = aOffsetX;
		offset.y = aOffsetY;
	}

	public void SetOffsetX( float aOffsetX)
	{
		offset.x = aOffsetX;
	}
	
	public void SetOffsetY( float aOffsetY)
	{
		offset.y = aOffsetY;
	}

	public void SetOffset(Vector2 aOffset, float aChangeRate = 0.0f)
	{
		offset = aOffset;
	}

	public void ToggleDarkLevelComponents(bool isDarkLevel)
	{
		darkLevelMask.SetActive( isDarkLevel);
		darkLevelCamera.SetActive( isDarkLevel);
	}

	public void ChangeAnchorToPlayer()
	{
		// The first living player in list order wins and ends the search. A dead player counts
		// only while beaming, and the search continues past it, so a later living or beaming
		// player replaces it. With no such player the anchor stays unchanged.
		foreach (PlayerDescription description in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions) {
			if (description.PlayerSharedData.Health.isDead) {
				PlayerDeathState playerDeathState = description.Player.GetComponent<PlayerDeathState>();

				if (playerDeathState.IsBeaming) {
					anchor = description.Player;
				}
			} else {
				anchor = description.Player;
				break;
			}
		}
	}

	// aEnable - TRUE to enable vignetting AND chromatic abberation, FALSE to remove
	public void EnableVignette(bool aEnable, float aTimeToFullStrength = 0.0f)
	{
		if( aEnable )
		{
			// Fades from zero up to the strengths recorded on the effect component; disabling runs
			// the same fade in reverse.
			StartCoroutine(ProcessVignetteEnabling(0.0f, 0.0f, vignetteAndChromaticAberration.OriginalBlur, vignetteAndChromaticAberration.OriginalChromaticAberration, aTimeToFullStrength));
		}
		else
		{
			StartCoroutine(ProcessVignetteEnabling(vignetteAndChromaticAberration.OriginalBlur, vignetteAndChromaticAberration.OriginalChromaticAberration, 0.0f, 0.0f, aTimeToFullStrength));
		}
	}

	private IEnumerator ProcessVignetteEnabling( float aStartBlur, float aStartAberration, float aEndBlur, float aEndAberration, float aTimeToFullStrength)
	{
		float time = 0.0f;
		vignetteAndChromaticAberration.enabled = true;
		vignetteAndChromaticAberration.blur = aStartBlur;
		vignetteAndChromaticAberration.chromaticAberration = aStartAberration;
		// With the default time of zero, 0/0 is NaN, the comparison fails and the loop is skipped,
		// so the end values apply at once. The motion blur and fisheye fades below time the same
		// way.
		while (time/aTimeToFullStrength < 1.0f)
		{
			time += NetTime.deltaTime;
			vignetteAndChromaticAberration.blur = Mathf.Lerp( aStartBlur, aEndBlur, time/aTimeToFullStrength);
			vignetteAndChromaticAberration.chromaticAberration = Mathf.Lerp( aStartAberration, aEndAberration, time/aTimeToFullStrength);
			yield return null;
		}
		vignetteAndChromaticAberration.blur = aEndBlur;
		vignetteAndChromaticAberration.chromaticAberration = aEndAberration;
		// The component is switched off only after fading fully out; fading in leaves it enabled.
		if( aEndBlur == 0.0f && aEndAberration == 0.0f ) vignetteAndChromaticAberration.enabled = false;
	}

	// aEnable - TRUE to enable motion blur, FALSE to remove
	public void EnableMotionBlur(bool aEnable, float aTimeToFullStrength = 0.0f)
	{
		if( aEnable )
		{
			StartCoroutine(ProcessMotionBlurEnabling( 0.0f, motionBlur.OriginalBlurAmount, aTimeToFullStrength));
		}
		else
		{
			StartCoroutine(ProcessMotionBlurEnabling( motionBlur.OriginalBlurAmount, 0.0f, aTimeToFullStrength));
		}
	}
	
	private IEnumerator ProcessMotionBlurEnabling( float aStart, float aEnd, float aTimeToFullStrength)
	{
		float time = 0.0f;
		motionBlur.enabled = true;
		motionBlur.blurAmount = aStart;
		while (time/aTimeToFullStrength < 1.0f)
		{
			time += NetTime.deltaTime;
			motionBlur.blurAmount = Mathf.Lerp( aStart, aEnd, time/aTimeToFullStrength);
			yield return null;
		}
		motionBlur.blurAmount = aEnd;
		if( aEnd == 0.0f ) motionBlur.enabled = false;
	}

	// aEnable - TRUE to enable fisheye effect, FALSE to remove
	public void EnableFisheye(bool aEnable, float aTimeToFullStrength = 0.0f)
	{
		if( aEnable )
		{
			StartCoroutine(ProcessFisheyeEnabling( 0.0f, 0.0f, fisheye.OriginalStrengthX, fisheye.OriginalStrengthY, aTimeToFullStrength));
		}
		else
		{
			StartCoroutine(ProcessFisheyeEnabling( fisheye.OriginalStrengthX, fisheye.OriginalStrengthY, 0.0f, 0.0f, aTimeToFullStrength));
		}
	}
	
	private IEnumerator ProcessFisheyeEnabling( float aStartX, float aStartY, float aEndX, float aEndY, float aTimeToFullStrength)
	{
		float time = 0.0f;
		fisheye.enabled = true;
		fisheye.strengthX = aStartX;
		fisheye.strengthY = aStartY;
		while (time/aTimeToFullStrength < 1.0f)
		{
			time += NetTime.deltaTime;
			fisheye.strengthX = Mathf.Lerp( aStartX, aEndX, time/aTimeToFullStrength);
			fisheye.strengthY = Mathf.Lerp( aStartY, aEndY, time/aTimeToFullStrength);
			yield return null;
		}
		fisheye.strengthX = aEndX;
		fisheye.strengthY = aEndY;
		if( aEndX == 0.0f && aEndY == 0.0f ) fisheye.enabled = false;
	}

	// Call to completely clear any and all camera bindings
	public void Reset(bool aResetAnchors = false, bool aIncludeState = false)
	{
		if (aIncludeState)
        {
            Singleton<GameInfoManager>.Instance.MainCameraStateMachine.ReceiveMessage("Reset");
        }

		// reset anchors if we keep them (initialization is handled in cameracontroller)
		if (aResetAnchors)
		{
			anchor = null;
			focusedAnchor = null;
		}

		// Stopping the shake restores the pose captured when it began; the default size then goes
		// to the main camera rather than to this object's Camera.
		GetComponent<FollowAveragingTargets>().ResetTargetsList();
		GetComponent<Shake>().StopShake();
		Singleton<GameInfoManager>.Instance.MainCamera.orthographicSize = DefaultCameraSize;
		offset = Vector2.zero;
        lockX = lockY = false;
    }

	// Call to clear out all camera manipulations
	public void Clear(bool aSlowOffsetClear = false)
	{
		// Lighter than Reset: anchors, targets, camera size and shake are kept.
		lockX = lockY = false;
		if( aSlowOffsetClear ){ StartCoroutine( ProcessOffsetClearing() );}
		else { offset = Vector2.zero; }
	}

	public const float DefaultCameraSize = 4.5f;

	/// <summary>
	/// Waits a frame before each step. The Lerp factor is total elapsed time, so each step removes
	/// a growing share of the remaining offset; once time reaches 1 Lerp returns zero and the loop
	/// ends.
	/// </summary>
	private IEnumerator ProcessOffsetClearing()
	{
		float time = 0.0f;
		do
		{
			yield return null;
			time += NetTime.deltaTime;
			offset = Vector2.Lerp( offset, Vector3.zero, time);
		} while( offset != Vector2.zero );
	}
}
