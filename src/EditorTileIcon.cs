/*
 * Holds one sprite, assigned in the inspector, as public data for other code to read.
 */
using UnityEngine;

public class EditorTileIcon : MonoBehaviour
{
    public Sprite icon;
}
