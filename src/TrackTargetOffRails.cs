/*
 * Tracking variant whose per-tick attacking step is empty.
 */
using UnityEngine;

public class TrackTargetOffRails : TrackTarget
{
    protected override void Attacking()
    {
    }
}
