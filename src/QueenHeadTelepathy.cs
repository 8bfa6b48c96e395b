/*
 * A queen head state that triggers the "Fright" animation and, through StartEffects, turns on a
 * set of inspector-chosen disturbances for effectsLength seconds. These can include inverted input
 * for every player, motion blur, vignette and fisheye on the main camera, and a "Fright" music
 * parameter. After that time, ProcessEffects turns them off again, and Cleanup stops that timer
 * and switches them off at once. "Finished" is the only transition key.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QueenHeadTelepathy : State
{
    public override List <string> SetupTransitionKeys ()
    {
        List <string> list = new List <string> ();
        list.Add ("Finished");

        return list;
    }

    public override void Initialize ()
    {
        base.Initialize ();

        extension = GetComponent <QueenExtension> ();
    }

    public override void DoEnable ()
    {
        base.DoEnable ();

        foreach (var animator in extension.SharedData.Animators)
        {
            animator.SetTrigger (extension.AnimationPrefix + "Fright");
        }
    }

    public void StartEffects ()
    {
        StartCoroutine (ProcessEffects ());
    }

    private IEnumerator ProcessEffects ()
    {
        // Turns the effects on, waits effectsLength seconds, then turns them off through the same
        // method.
        EnableEffects (true);

        yield return NetWaitFor.Seconds (this, effectsLength);
        EnableEffects (false);
    }

    private void EnableEffects (bool aEnable)
    {
        if (invertInput)
        {
            foreach (var description in GameInfoManager.Instance.AllPlayerDescriptions)
            {
                // Inversion is applied to every player description, living or not.
                description.InvertInputDevice (aEnable);
            }
        }

        var cameraEffects = GameInfoManager.Instance.MainCameraSharedData;
        if (applyMotionBlur)
        {
            // The same timeToFullStrength is used for easing in and for easing out.
            cameraEffects.EnableMotionBlur (aEnable, timeToFullStrength);
        }

        if (applyVignetteAndChromaticAbberation)
        {
            cameraEffects.EnableVignette (aEnable, timeToFullStrength);
        }

        if (applyFisheye)
        {
            cameraEffects.EnableFisheye (aEnable, timeToFullStrength);
        }

        if (applyMusicDistortion)
        {
            if (aEnable)
            {
                // The "Fright" music parameter is set to 1 while the effects are on and back to 0
                // when they are off.
                AudioController.MusicEvent.setParameterValue ("Fright", 1);
            }
            else
            {
                AudioController.MusicEvent.setParameterValue ("Fright", 0);
            }
        }
    }

    public void Cleanup ()
    {
        // Cancels any pending ProcessEffects first, so its delayed switch-off does not run after
        // Cleanup.
        StopAllCoroutines ();
        EnableEffects (false);
    }

    [SerializeField]
    private float effectsLength;

    private QueenExtension extension;

    [Header ("Effects")]
    [SerializeField]
    private bool invertInput = true;

    [Tooltip ("How long it takes for the camera effects and distortions to reach full strength (or to break away from full strength)")]
    [SerializeField]
    private float timeToFullStrength = 1.0f;
    [SerializeField]
    private bool applyVignetteAndChromaticAbberation = true;
    [SerializeField]
    private bool applyMotionBlur                     = true;
    [SerializeField]
    private bool applyFisheye                        = true;
    [SerializeField]
    private bool applyMusicDistortion                = true;
}
