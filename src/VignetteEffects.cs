/*
 * Shows a full-screen vignette in either a given color or defaultColor. With auto-hide, a fade is
 * started that lowers the vignette's alpha from 1 to 0 over fadeTime. ResetVignette stops that
 * fade and sets the alpha to 0; if no fade was ever started, it changes nothing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class VignetteEffects : MonoBehaviour
{
    public Image vignette;
    public Color defaultColor;
    public float fadeTime;
    private Coroutine vignetteCoroutine;

    public void DisplayVignette(Color aColor, bool aAutoHide = false)
    {
        vignette.color = aColor;
        vignette.gameObject.SetActive(true);
        if (aAutoHide)
        {
            vignetteCoroutine = StartCoroutine(FadeVignette(1, 0));
        }
    }
    public void DisplayVignette(bool aAutoHide = false)
    {
        vignette.color = defaultColor;
        vignette.gameObject.SetActive(true);
        if (aAutoHide)
        {
            vignetteCoroutine = StartCoroutine(FadeVignette(1, 0));
        }
    }
    public void ResetVignette()
    {
        if (vignetteCoroutine != null)
        {
            StopCoroutine(vignetteCoroutine);
            Color vignetteAlpha = vignette.color;
            vignetteAlpha.a = 0;
            vignette.color = vignetteAlpha;
            vignetteCoroutine = null;
        }
    }

    /// <summary>
    /// Each frame sets alpha to Lerp(startTime, endTime, elapsed / fadeTime), advancing time by
    /// NetTime.deltaTime. For example, with fadeTime 0.5 the alpha is 0.5 after 0.25 s. The loop
    /// ends once the elapsed time passes fadeTime.
    /// </summary>
    private IEnumerator FadeVignette(float startTime, float endTime)
    {
        float elapsedTime = 0;
        float transitionTime = 0;
        float currentTransitionValue = 0;
        while (elapsedTime <= fadeTime)
        {
            transitionTime = elapsedTime / fadeTime;
            currentTransitionValue = Mathf.Lerp(startTime, endTime, transitionTime);
            Color tempFadeColor = vignette.color;
            tempFadeColor.a = currentTransitionValue;
            vignette.color = tempFadeColor;
            elapsedTime += NetTime.deltaTime;
            yield return null;
        }
    }
}
