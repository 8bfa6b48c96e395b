/*
 * When a GameInfoManager instance exists and its settings have lighting off, Start disables this
 * object's Light and enables the first MeshRenderer found on it or its children.
 */
using UnityEngine;

public class LightsController : MonoBehaviour {

    [SerializeField]
    private bool disableOnWiiU = true;

    private void Start()
    {
        if (Singleton<GameInfoManager>.Instance != null && !Singleton<GameInfoManager>.Instance.GameSettings.lightingEnabled)
        {
            Light light = GetComponent<Light>();
            light.enabled = false;

            MeshRenderer parentLightMesh = GetComponentInChildren<MeshRenderer>();
            if(parentLightMesh != null)
            {
                parentLightMesh.enabled = true;
            }
        }
    }
}
