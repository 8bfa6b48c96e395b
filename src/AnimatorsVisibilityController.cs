/*
 * Keeps the listed animators off until a renderer on this GameObject becomes visible to a camera,
 * and turns them off again when it stops being visible, so they only run while seen.
 */
using UnityEngine;

public class AnimatorsVisibilityController : MonoBehaviour
{
    [SerializeField]
    private Animator[] animators = null;

    /// <summary>
    /// Starts with every animator disabled, so nothing animates until the first visibility
    /// callback.
    /// </summary>
    void Start()
    {
        for (int i = 0; i < animators.Length; i++)
        {
            animators[i].enabled = false;
        }
    }

    private void OnBecameVisible()
    {
        for (int i = 0; i < animators.Length; i++)
        {
            animators[i].enabled = true;
        }
    }

    private void OnBecameInvisible()
    {
        for (int i = 0; i < animators.Length; i++)
        {
            animators[i].enabled = false;
        }
    }
}
