/*
 * Moves a beam sprite straight up until it has risen a set distance or is told to stop early, then
 * runs an optional callback and destroys itself. While it is alive, a looping FMOD sound follows
 * its position each frame, and that sound is stopped when the object is destroyed. StartBeamOut
 * must be called to begin the climb, since it sets the target height and starts the coroutine.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using FMOD.Studio;

public class BeamOut : MonoBehaviour {

    [SerializeField]
    float beamSpeed;

    [SerializeField]
    SpriteRenderer spriteRenderer;

    [SerializeField]
    Light beamLight;

	[SerializeField, Header("FMOD")]
	[FMODUnity.EventRef]
	string beamStartSoundPath;

    [SerializeField]
    [FMODUnity.EventRef]
    string beamLoopSoundPath;

    Vector3 tempBeamPosition;
    Vector3 endPosition;
    /// <summary>
    /// Checked before each step of the climb, so setting it true ends the climb on the next frame;
    /// the callback and destruction still run.
    /// </summary>
    bool destroyEarly;
    EventInstance beamSoundLoop;

    public bool DestroyEarly
    {
        get { return destroyEarly; }
        set { destroyEarly = value; }
    }


	void OnEnable()
	{
		//do sound shit on spawn
		AudioController.PlayOneShot(beamStartSoundPath, transform.position);
        beamSoundLoop = FMODUnity.RuntimeManager.CreateInstance(beamLoopSoundPath);
        AudioController.Start(beamSoundLoop);
	}


    public void StartBeamOut(Action callback = null, float aOverridingY = -1) 
    {
        endPosition = transform.position;
        // A value of -1 means no override and gives a 250-unit climb, so -1 itself can't be used
        // as a distance. Starting at y = 10 gives a target of 260, or 40 with an override of 30.
        endPosition.y += aOverridingY == -1 ? 250 : aOverridingY;
        StartCoroutine(Beam(callback));
    }

    void Update()
    {
        if(beamSoundLoop != null)
        {
            AudioController.Set3DAttributes(beamSoundLoop, FMODUnity.RuntimeUtils.To3DAttributes(transform.position));    
        }
    }
    IEnumerator Beam(Action callback)
    {
        // The loop can overshoot by one frame's step, because it only checks the height before
        // each move.
        while(!destroyEarly && endPosition.y > transform.position.y)
        { 
            transform.Translate(Vector3.up * (beamSpeed * NetTime.deltaTime));
            yield return null;    
        }

        if(callback != null)
        {
            callback();
        }

        // Destroying the object triggers OnDestroy, which stops the loop sound.
        Cleanup();

    }
    public void ColorizeBeamEffects(Material colorizedMaterial, Color lightColor)
    {
        spriteRenderer.material = colorizedMaterial;
        beamLight.color = lightColor;
    }

    void Cleanup()
    {
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        UnloadFMODEvent();
    }


    void UnloadFMODEvent()
    {
        if(beamSoundLoop != null)
        {
            // IMMEDIATE cuts the loop off at once instead of letting it fade.
            AudioController.Stop(beamSoundLoop, null, 0f, STOP_MODE.IMMEDIATE);
        }
    }
}
