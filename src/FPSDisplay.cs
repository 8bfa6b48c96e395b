/*
 * Counts the frames rendered and, about once per wall-clock second, shows that count as the FPS
 * label.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FPSDisplay : MonoBehaviour
{
    [SerializeField] private Text counterDisplay = null;

    /// <summary>
    /// Starts at DateTime's default value, so the very first Update publishes and shows FPS: 1.
    /// </summary>
    private DateTime lastTime;
    private int framesRendered;
    private int fps;

    // Update is called once per frame
    void Update()
    {
        framesRendered++;

        if ((DateTime.Now - lastTime).TotalSeconds >= 1)
        {
            fps = framesRendered;
            framesRendered = 0;
            lastTime = DateTime.Now;
        }

        counterDisplay.text = "FPS: " + fps;
    }
}
