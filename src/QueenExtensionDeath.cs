using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds no behaviour.
/// </summary>
public class QueenExtensionDeath : MonoBehaviour
{
    // Use this for initialization
    private void Start ()
    {
    }

    // Update is called once per frame
    private void Update ()
    {
    }
}
