/*
 * Turns this object's MeshRenderer on at startup when the active scene is not the editor scene and
 * game settings disable lighting.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ApertureController : MonoBehaviour {

	// Use this for initialization
	void Start () {
        if (SceneManager.GetActiveScene().name != "EditorScene" && !Singleton<GameInfoManager>.Instance.GameSettings.lightingEnabled) {
            MeshRenderer mr = GetComponent<MeshRenderer>();
            if (mr != null) {
                mr.enabled = true;
            }
        }
    }
	
}
