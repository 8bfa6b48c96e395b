/*
 * Fades a CanvasGroup's alpha over a fixed time with coroutines, then shows or hides the object to
 * match. The public fade methods first activate the object, since coroutines need an active
 * object, then start ProcessFade. ProcessFade sets the inProgress flag, animates alpha and, on
 * ending at exactly 1 or 0, hands off to DisplayObject to set the active state, alpha and raycast
 * blocking. The Async versions yield on the fade, so a calling coroutine resumes only once it has
 * finished.
 */
using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class FadeUI : MonoBehaviour
{
    [Tooltip("The amount of time the fade will take in seconds")]
    [SerializeField] private float defaultFadeTime = 1f;

    [SerializeField, Tooltip("Default value to fade out to when using partial fading")] private float partialOutDefault = 0f;
    [SerializeField, Tooltip("Default value to fade into when using partial fading")] private float partialInDefault = 1f;

    private CanvasGroup canvasGroup;

    private bool inProgress;

    private void Awake()
    {
        Initialize();
    }

    public void Initialize()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    public bool FadeInProgress { get { return inProgress; } }
    /// <summary>
    /// True only when alpha is exactly 1 and the object is active, so a panel shown with a
    /// partialInDefault below 1 reports false.
    /// </summary>
    public bool IsFadedIn { get { return canvasGroup != null && canvasGroup.alpha == 1 && gameObject.activeSelf == true; } }

    public void FadeIn()
    {
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        StartCoroutine(ProcessFade(0f, 1f));
    }

    public void FadeIn(Action aCallback)
    {
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        StartCoroutine(ProcessFade(0f, 1f, 0f, aCallback));
    }

    public IEnumerator FadeInAsync()
    {
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        yield return StartCoroutine(ProcessFade(0f, 1f));
    }

    public void FadeOut()
    {
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        StartCoroutine(ProcessFade(1f, 0f));
    }

    public void FadeOut(Action aCallback)
    {
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        StartCoroutine(ProcessFade(1f, 0f, 0f, aCallback));
    }

    public IEnumerator FadeOutAsync()
    {
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        yield return StartCoroutine(ProcessFade(1f, 0f));
    }

    /// <summary>
    /// Starts from the current alpha when asked, otherwise from fully opaque, and ends at
    /// partialOutDefault; with the default of 0 the object is hidden and deactivated when the fade
    /// ends.
    /// </summary>
    public void FadeOutPartial(bool aStartFromExistingFade = false)
    {
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        float startFadeValue;

        if (aStartFromExistingFade)
            startFadeValue = canvasGroup.alpha;
        else
            startFadeValue = 1f;

        StartCoroutine(ProcessFade(startFadeValue, partialOutDefault));
    }

    IEnumerator ProcessFade(float aStart, float aEnd, float aDelay = 0, Action aCallback = null)
    {
        inProgress = true;

        // Alpha jumps to the start value at once, so fading out a half-visible panel first snaps
        // it to opaque.
        canvasGroup.alpha = aStart;

        if(aDelay > 0)
            yield return NetWaitFor.Seconds(this, aDelay);

        float currentTime = 0;
        while (currentTime < defaultFadeTime)
        {
            currentTime += NetTime.deltaTime;

            // Alpha moves linearly over defaultFadeTime seconds; Mathf.Lerp clamps t to 1, so
            // alpha lands exactly on aEnd once that time has passed. With a 1 second fade at 0.02 s per
            // frame it takes about 50 steps.
            canvasGroup.alpha = Mathf.Lerp(aStart, aEnd, currentTime / defaultFadeTime);
            yield return null;
        }
        canvasGroup.alpha = aEnd;

        // One extra frame passes at the final alpha before the callback runs.
        yield return null;

        if (aCallback != null)
            aCallback.Invoke();

        // Only exact end values of 1 or 0 change visibility; a partial end value leaves the object
        // active and its raycast settings unchanged.
        if (aEnd == 1f)
            DisplayObject(aDisplay: true);
        else if (aEnd == 0f)
            DisplayObject(aDisplay: false);

        inProgress = false;
    }

    public void DisplayObject(bool aDisplay, bool aUsePartialValues = false, bool aStopCoroutines = false)
    {
        // A partial hide keeps the object active so its reduced alpha stays visible; every other
        // case sets the active state to aDisplay.
        if(aDisplay || !aUsePartialValues)
            gameObject.SetActive(aDisplay);

        if (aDisplay)
        {
            if (aUsePartialValues)
                SetAlpha(partialInDefault);
            else
                SetAlpha(1f);
        }
        else
        {
            if (aUsePartialValues)
                SetAlpha(partialOutDefault);
            else
                SetAlpha(0f);
        }


        // Hidden panels stop catching clicks, and shown ones ignore alpha and interactivity limits
        // set by parent CanvasGroups.
        canvasGroup.blocksRaycasts = aDisplay;
        canvasGroup.ignoreParentGroups = aDisplay;

        if (aStopCoroutines)
            StopAllCoroutines();
    }

    public void SetAlpha(float aAlphaValue)
    {
        if(canvasGroup == null)
            canvasGroup = GetComponent<CanvasGroup>();

        canvasGroup.alpha = aAlphaValue;
    }
}
