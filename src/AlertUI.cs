/*
 * Drives one on-screen alert panel through an Animator, showing plain alerts, red warnings and a
 * running countdown, each with an optional callback when it finishes. All three display methods
 * share the single alertCoroutine slot. Each one clears pending Fade Out and Hide triggers, stops
 * whatever alert coroutine is running and starts its own, so a new alert always replaces the
 * current one. Initialize must run first, because the display and hide paths use the cached
 * Animator. FadeOutAlert and HideAlert end an alert early through the same slot.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using SmartLocalization;

public class AlertUI : BaseUIController
{
    [SerializeField]
    private Text description;
    [SerializeField]
    private Text timer;
    [SerializeField]
    private float defaultDisplayTime;
    [SerializeField, FMODUnity.EventRef] string alertSoundName;
    [SerializeField, FMODUnity.EventRef] string warningSoundName;
    /// <summary>
    /// Remaining countdown seconds, written only by ProcessCountdown and left slightly below zero
    /// after a finished count until the next countdown starts.
    /// </summary>
    private double time;

    private Animator animator;
    private Coroutine alertCoroutine;

    public float TimeLeft { get { return (float)time; } }
    /// <summary>
    /// True while a display coroutine runs; each coroutine clears the slot itself just before
    /// calling its callback, and the fade started by FadeOutAlert is not tracked here.
    /// </summary>
    public bool IsAlertActive { get { return alertCoroutine != null; } }

    public void Initialize()
    {
        animator = GetComponent<Animator>();
    }

    public void DisplayAlert(string aAlertText, bool aLocalizeText = false, bool aAutoHide = true, float aDisplayTime = -1f, Action aCallback = null)
    {
        // Clears any Fade Out or Hide trigger still pending from an earlier alert, so it cannot
        // fire against the alert being shown now.
        animator.ResetTrigger("Fade Out");
        animator.ResetTrigger("Hide");

        if (alertCoroutine != null)
        {
            StopCoroutine(alertCoroutine);
            alertCoroutine = null;
        }

        if (aLocalizeText)
        {
            aAlertText = LanguageManager.Instance.GetTextValue(aAlertText);
        }

        description.text = aAlertText;
        timer.text = string.Empty;

        // Any value of zero or less, including the default -1, falls back to defaultDisplayTime;
        // 2.5 stays 2.5.
        var displayTime = aDisplayTime > 0 ? aDisplayTime : defaultDisplayTime;
        alertCoroutine = StartCoroutine(ProcessAlert(displayTime, aAutoHide, aCallback));
    }

    private IEnumerator ProcessAlert(float aDisplayTime, bool aAutoHide, Action aCallback)
    {
        animator.SetBool("Flash After Display", false);
        animator.SetTrigger("Display White");
        AudioController.PlayOneShot(alertSoundName, Vector3.zero);

        yield return NetWaitFor.Seconds(this, aDisplayTime);

        // Without auto-hide the panel stays on screen and the callback runs right after the wait.
        if (aAutoHide)
        {
            animator.SetTrigger("Fade Out");

            // The fade animation is waited for only when there is a callback to run after it.
            if (aCallback != null)
            {
                yield return StartCoroutine(MecanimAnimator.WaitForAnimationByTag(animator, "Fade", 0, null, this));
            }
        }

        // Cleared before the callback, so an alert that the callback starts keeps its own handle
        // in the slot.
        alertCoroutine = null;

        if (aCallback != null)
        {
            aCallback();
        }
    }

    public void FadeOutAlert(Action aCallback = null)
    {
        if (alertCoroutine != null)
        {
            StopCoroutine(alertCoroutine);
            alertCoroutine = null;
        }

        // With a callback the fade runs in its own untracked coroutine, so IsAlertActive reads
        // false during it and a later display or hide will not stop it.
        if (aCallback != null)
        {
            StartCoroutine(ProcessFadeOut(aCallback));
        }
        else
        {
            animator.SetTrigger("Fade Out");
        }
    }

    private IEnumerator ProcessFadeOut(Action aCallback)
    {
        animator.SetTrigger("Fade Out");
        yield return StartCoroutine(MecanimAnimator.WaitForAnimationByTag(animator, "Fade", 0, null, this));

        if (aCallback != null)
        {
            aCallback();
        }
    }

    public void HideAlert()
    {
        if (alertCoroutine != null)
        {
            StopCoroutine(alertCoroutine);
            alertCoroutine = null;
        }

        // Hide is triggered directly, with no fade and no wait.
        animator.SetTrigger("Hide");
    }

    public void DisplayWarning(string aWarningText, bool aLocalizeText, Action aWarningCallback, float aWarningTime = 0, bool isSilent = false)
    {
        animator.ResetTrigger("Fade Out");
        animator.ResetTrigger("Hide");

        if (alertCoroutine != null)
        {
            StopCoroutine(alertCoroutine);
            alertCoroutine = null;
        }

        alertCoroutine = StartCoroutine(ProcessWarning(aWarningText, aLocalizeText, aWarningTime, aWarningCallback, isSilent));
    }

    private IEnumerator ProcessWarning(string aWarningText, bool aLocalizeText, float aWarningTime, Action aWarningCallback, bool isSilent = false)
    {
        description.text = aLocalizeText ? LanguageManager.Instance.GetTextValue(aWarningText) : aWarningText;
        timer.text = string.Empty;

        if (!isSilent)
        {
            AudioController.PlayOneShot(warningSoundName, Vector3.zero);
        }
        
        animator.SetBool("Flash After Display", true);
        animator.SetTrigger("Display Red");

        // As in DisplayAlert, zero or less means the default time; unlike DisplayAlert, a warning
        // always fades out and waits for the fade before its callback.
        if (aWarningTime <= 0)
        {
            aWarningTime = defaultDisplayTime;
        }

        yield return NetWaitFor.Seconds(this, aWarningTime);

        animator.SetTrigger("Fade Out");

        yield return StartCoroutine(MecanimAnimator.WaitForAnimationByTag(animator, "Fade", 0, null, this));

        alertCoroutine = null;

        if (aWarningCallback != null)
        {
            aWarningCallback();
        }
    }

    public void DisplayCountdown(string aCountdownText, bool aLocalizeText, int aCountdownTime, Action aCountdownCallback)
    {
        animator.ResetTrigger("Fade Out");
        animator.ResetTrigger("Hide");

        if (alertCoroutine != null)
        {
            StopCoroutine(alertCoroutine);
            alertCoroutine = null;
        }

        alertCoroutine = StartCoroutine(ProcessCountdown(aCountdownText, aLocalizeText, aCountdownTime, aCountdownCallback));
    }

    private IEnumerator ProcessCountdown(string aCountdownText, bool aLocalizeText, int aCountdownTime, Action aCountdownCallback)
    {
        description.text = aLocalizeText ? LanguageManager.Instance.GetTextValue(aCountdownText) : aCountdownText;

        time = aCountdownTime;
        timer.text = ConvertTime(time);

        animator.SetBool("Flash After Display", false);
        animator.SetTrigger("Display White");

        // Subtracts network delta time each frame and exits as soon as time drops below zero; a 3
        // second count shows 00:03 first and ends on the frame it passes 00:00.
        while (time >= 0)
        {
            yield return null;
            time -= NetTime.deltaTime;
            timer.text = ConvertTime(time);
        }

        animator.SetTrigger("Fade Out");
        yield return StartCoroutine(MecanimAnimator.WaitForAnimationByTag(animator, "Fade", 0, null, this));

        alertCoroutine = null;

        if (aCountdownCallback != null)
        {
            aCountdownCallback();
        }
    }

    private string ConvertTime(double aTime)
    {
        // Only the minutes and seconds parts are printed, so 75.4 s gives 01:15 and 3700 s gives
        // 01:40 because the hour is dropped.
        TimeSpan timeSpan = TimeSpan.FromSeconds(aTime);
        return string.Format("{0:00}:{1:00}", timeSpan.Minutes, timeSpan.Seconds);
    }

    public void DisableUI()
    {
        // Hides through the Hide trigger rather than deactivating the GameObject.
        HideAlert();
    }
}
