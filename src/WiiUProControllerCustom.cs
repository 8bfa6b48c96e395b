using UnityEngine;
using console = cakeslice.DebugConsole;

/// <summary>
/// Only holds data: a player number and a tag naming the controller.
/// </summary>
public class WiiUProControllerCustom : MonoBehaviour
{
    // Tag to identify the controller and reference specific player
    public int m_nIDPlayer = 0;
    public string m_strControllerTag = "NONE";
}
