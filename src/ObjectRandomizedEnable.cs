/*
 * Shows a child object only while a collider on the target layers is within vicinityRadius. The
 * check runs every vicinityCheckRate seconds instead of every frame. On entering, the object is
 * switched on after a random delay of up to maxDelay; on leaving, it is switched off at once.
 */
using UnityEngine;
using System.Collections;
/// <summary>
/// Used for enabling objects randomly between 0 and a specified max time. Useful for grass and other ambient ground effects.
/// </summary>
public class ObjectRandomizedEnable : MonoBehaviour
{
    [SerializeField]
    private GameObject obj;
    [SerializeField]
    private float maxDelay;

    [SerializeField]
    private LayerMask targetLayers;
    [Header("Vicinity Fields")]
    [SerializeField]
    private float vicinityRadius = 12f;
    [SerializeField]
    private float vicinityCheckRate = 0.125f;

    private float currentVicinityCheckTime;
    private bool inActiveVicinity = false;

    void Update()
    {
        // The timer starts at zero, so the first check happens on the first frame.
        currentVicinityCheckTime -= NetTime.deltaTime;
        if (currentVicinityCheckTime <= 0f)
        {
            bool inVicinity = NetPhysics.OverlapCircleAny(transform.position, vicinityRadius, targetLayers);
            if (inVicinity)
            {
                // The flag lets only the first check after entering start the coroutine.
                if (!inActiveVicinity)
                {
                    inActiveVicinity = true;
                    StartCoroutine(DelayedStart());
                }
            }
            else
            {
                inActiveVicinity = false;
                obj.SetActive(false);
            }
            currentVicinityCheckTime = vicinityCheckRate;
        }
    }

    IEnumerator DelayedStart()
    {
        yield return NetWaitFor.Seconds(this, NetRandom.Range(0f, maxDelay));
        obj.SetActive(true);
    }
}
