/*
 * Orders Vector2 values by y and then by x, using Mathf.Approximately to treat near-equal
 * coordinates as ties. The non-generic overload unboxes its arguments and forwards them, so any
 * argument that is not a Vector2 throws.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Compares Vector2 objects
/// Used to sort Vector2 objects
/// </summary>
public class Vector2Comparer : System.Collections.IComparer, System.Collections.Generic.IComparer<Vector2>
{
    public int Compare(object x, object y)
    {
        return Compare((Vector2)x, (Vector2)y);
    }

    public int Compare(Vector2 a, Vector2 b)
    {
        // The strict less-than test comes before the approximate tie test. Comparing (1,2) with
        // (0,2) ties on y, fails the x test, and returns 1.
        if (a.y < b.y)
        {
            return -1;
        }
        if (Mathf.Approximately(a.y, b.y))
        {
            if (Mathf.Approximately(a.x, b.x))
            {
                return 0;
            }
            else if (a.x < b.x)
            {
                return -1;
            }
        }
        return 1;
    }
}
