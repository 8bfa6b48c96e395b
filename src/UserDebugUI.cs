/*
 * Exposes the serialized FPS display reference read-only to other code.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserDebugUI : MonoBehaviour
{
    [SerializeField]
    FPSDisplay fpsCounter;

    public FPSDisplay FPSCounter
    {
        get { return fpsCounter; }
    }
}
