/*
 * Counts down whole seconds on a localized label, showing the panel on start and running a
 * callback once the count reaches zero; StopCountdown ends it early without the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using SmartLocalization;

public class CountdownTimerUI : BaseUIController
{
    [SerializeField]
    private Text countdownTextField;
    [SerializeField]
    private int startingCountdown;

    private Coroutine countdownCoroutine;
    private bool inProgress;
    public bool InProgress { get { return inProgress; } }

    private int currentCountdown;

    /// <summary>
    /// The coroutine handle is stored, so StopCountdown hides the UI and halts the count
    /// before the callback runs.
    /// </summary>
    public void StartCountdown(Action aCallback)
    {
        DisplayUI = true;
        inProgress = true;

        // A starting value of 3 shows 3, then 2, 1 and 0 one second apart before the callback
        // runs.
        currentCountdown = startingCountdown;
        countdownTextField.text = LanguageManager.Instance.GetTextValue("CountdownDescription") + " " + currentCountdown.ToString();

        countdownCoroutine = StartCoroutine(ProcessCountdown(aCallback));
    }

    private IEnumerator ProcessCountdown(Action aCallback)
    {
        // The do-while always waits and decrements at least once, so a starting value of zero or
        // less shows one step lower and then finishes.
        do
        {
        yield return NetWaitFor.Seconds(this, 1);
            currentCountdown--;
            countdownTextField.text = LanguageManager.Instance.GetTextValue("CountdownDescription") + " " + currentCountdown.ToString();
        }
        while (currentCountdown > 0);

        countdownCoroutine = null;

        if (aCallback != null)
        {
            aCallback();
        }

        // InProgress stays true while the callback runs and turns false only after it returns.
        inProgress = false;
    }

    public void StopCountdown()
    {
        if (countdownCoroutine != null)
        {
            StopCoroutine(countdownCoroutine);
        }

        DisplayUI = false;
        inProgress = false;
    }
}
