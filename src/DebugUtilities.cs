using UnityEngine;

public static class DebugUtilities
{
    public static void DrawArrow(bool aAsGizmo, Vector3 aPosition, Vector3 aDirection, float aLength = 1f, float aHeadLength = 0.25f, float aHeadAngle = 20f)
    {
        DrawArrow(aAsGizmo, aPosition, aDirection, Color.white, aLength, aHeadLength, aHeadAngle);
    }

    /// <summary>
    /// Draws a line from aPosition along aDirection (scaled by aLength) with a two-stroke head,
    /// as gizmos (from OnDrawGizmos) or as debug lines.
    /// </summary>
    public static void DrawArrow(bool aAsGizmo, Vector3 aPosition, Vector3 aDirection, Color aColor, float aLength = 1f, float aHeadLength = 0.25f, float aHeadAngle = 20f)
    {
        Vector3 shaft = aDirection * aLength;
        Vector3 tip = aPosition + shaft;
        Vector3 back = -shaft.normalized * aHeadLength;
        Vector3 headA = Quaternion.Euler(0f, 0f, aHeadAngle) * back;
        Vector3 headB = Quaternion.Euler(0f, 0f, -aHeadAngle) * back;
        if (aAsGizmo)
        {
            Gizmos.color = aColor;
            Gizmos.DrawLine(aPosition, tip);
            Gizmos.DrawLine(tip, tip + headA);
            Gizmos.DrawLine(tip, tip + headB);
        }
        else
        {
            Debug.DrawRay(aPosition, shaft, aColor);
            Debug.DrawRay(tip, headA, aColor);
            Debug.DrawRay(tip, headB, aColor);
        }
    }
}
