/*
 * Holds the minimap prefab and colour settings, and publishes itself through a static instance
 * field; Start keeps its object alive across scene loads.
 */
using UnityEngine;

public class MiniMapController : MonoBehaviour {
	
	public static MiniMapController instance;

	public GameObject miniMapEntityPrefab;

    public Color miniMapColorPlayer;
    public Color miniMapColorTerrain;
    public Color miniMapColorBreakable;
    public Color miniMapColorEnemy;
    public Color miniMapColorCollectible;
    public Color miniMapColorDoor;

	private void Awake () 
	{
		// Each Awake overwrites this field, so if several controllers exist the last one to wake
		// is the one reachable.
		instance = this;
	}
	
	private void Start () 
	{
        DontDestroyOnLoad(this);

		UpdateGamePadDisplayMode();
	}

	public void UpdateGamePadDisplayMode()
	{
	}
}
