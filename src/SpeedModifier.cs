/*
 * Holds one public speed value on a GameObject, and no logic here reads or applies it.
 */
using UnityEngine;

public class SpeedModifier : MonoBehaviour
{
    public float value;

}
