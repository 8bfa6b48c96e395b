/*
 * Clears the camera's color on its first render, then switches to depth-only clearing unless
 * NoClearAfterStart is set.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class AutoClearRT : MonoBehaviour {

	public bool NoClearAfterStart;

    // Use this for initialization
    void Start () {
		GetComponent<Camera>().clearFlags = CameraClearFlags.Color;
    }
	
	void OnPostRender(){
		if(NoClearAfterStart){ }
		else
            GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;
	}
}
