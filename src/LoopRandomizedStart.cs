/*
 * Starts the named animator state on Start. By default it begins at a random normalized time
 * between 0 and 1, so several copies play out of step.
 */
using UnityEngine;

public class LoopRandomizedStart : MonoBehaviour {

    public bool randomizeStartFrame = true;
    public string animStartName = "Loop";

	// Use this for initialization
	void Start ()
    {
        Animator anim = GetComponent<Animator>();

        if (!randomizeStartFrame)
        {
            anim.Play(animStartName);
        }
        else
        {
            float startFrame = NetRandom.Range(0f, 1f);
            anim.Play(animStartName, -1, startFrame);
        }
	}
}
