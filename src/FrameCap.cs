using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Limits the framerate to the target framerate specified in editor
/// </summary>
public class FrameCap : MonoBehaviour
{
    [SerializeField]
    private int             targetFrameRate         =       30;
    
    private void Start()
    {
    }

    //It needed to apply after start ends, so it ends up doing this
    private IEnumerator ChangeFrameFrate()
    {
        yield return new WaitForSeconds(1.0f);
        Application.targetFrameRate        =       targetFrameRate;
    }
}
