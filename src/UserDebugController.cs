/*
 * Exposes the assigned debug UI read-only and shows or hides its FPS counter when F is pressed
 * with either Control key held.
 */
using UnityEngine;

public class UserDebugController : MonoBehaviour
{
    [SerializeField]
    private UserDebugUI debugUI;
    public UserDebugUI DebugUI
    {
        get
        {
            return this.debugUI;
        }
    }
    private void Update()
    {
        // GetKeyDown is true only on the frame F goes down, so holding the keys toggles the
        // counter once.
        if(Input.GetKeyDown(KeyCode.F))
        {
            if(Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                this.debugUI.FPSCounter.gameObject.SetActive(!this.debugUI.FPSCounter.gameObject.activeSelf);
            }
        }
    }

}
