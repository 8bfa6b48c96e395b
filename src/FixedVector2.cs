using System;
using UnityEngine;

/// <summary>
/// 2D vector of Fixed32 for lockstep movement. Engine vectors convert in implicitly; going back
/// to a Vector2 is implicit, to a Vector3 explicit, so the float and fixed Launch overloads of
/// Projectile stay apart.
/// </summary>
[Serializable]
public struct FixedVector2 : IEquatable<FixedVector2>
{
    public Fixed32 x;
    public Fixed32 y;

    public FixedVector2(Fixed32 aX, Fixed32 aY) { x = aX; y = aY; }

    public static FixedVector2 zero { get { return new FixedVector2(0, 0); } }
    public static FixedVector2 up { get { return new FixedVector2(0, 1); } }
    public static FixedVector2 down { get { return new FixedVector2(0, -1); } }
    public static FixedVector2 left { get { return new FixedVector2(-1, 0); } }
    public static FixedVector2 right { get { return new FixedVector2(1, 0); } }

    public Fixed32 sqrMagnitude { get { return x * x + y * y; } }
    public Fixed32 magnitude { get { return FixedMath.Sqrt(sqrMagnitude); } }
    public FixedVector2 normalized { get { return Normalize(this); } }

    public static FixedVector2 Normalize(FixedVector2 aVector)
    {
        Fixed32 length = aVector.magnitude;
        return length.RawValue == 0 ? zero : new FixedVector2(aVector.x / length, aVector.y / length);
    }

    /// <summary>Unit vector at an angle in radians, optionally scaled.</summary>
    public static FixedVector2 InDirection(Fixed32 aRadians)
    {
        return new FixedVector2(FixedMath.Cos(aRadians), FixedMath.Sin(aRadians));
    }

    public static FixedVector2 InDirection(Fixed32 aRadians, Fixed32 aMagnitude)
    {
        return InDirection(aRadians) * aMagnitude;
    }

    /// <summary>Turns the vector counter-clockwise by an angle in degrees.</summary>
    public static FixedVector2 Rotate(FixedVector2 aVector, Fixed32 aDegrees)
    {
        Fixed32 radians = aDegrees * FixedMath.PI / 180;
        Fixed32 cos = FixedMath.Cos(radians), sin = FixedMath.Sin(radians);
        return new FixedVector2(aVector.x * cos - aVector.y * sin, aVector.x * sin + aVector.y * cos);
    }

    public FixedVector2 Rotate(Fixed32 aDegrees) { return Rotate(this, aDegrees); }

    public static Fixed32 Dot(FixedVector2 a, FixedVector2 b) { return a.x * b.x + a.y * b.y; }

    public static FixedVector2 Reflect(FixedVector2 aDirection, FixedVector2 aNormal)
    {
        return aDirection - 2 * Dot(aDirection, aNormal) * aNormal;
    }

    public static Fixed32 Distance(FixedVector2 a, FixedVector2 b) { return (a - b).magnitude; }

    public static FixedVector2 MoveTowards(FixedVector2 aCurrent, FixedVector2 aTarget, Fixed32 aMaxDistanceDelta)
    {
        FixedVector2 delta = aTarget - aCurrent;
        Fixed32 distance = delta.magnitude;
        if (distance <= aMaxDistanceDelta || distance.RawValue == 0) return aTarget;
        return aCurrent + delta / distance * aMaxDistanceDelta;
    }

    public static FixedVector2 operator +(FixedVector2 a, FixedVector2 b) { return new FixedVector2(a.x + b.x, a.y + b.y); }
    public static FixedVector2 operator -(FixedVector2 a, FixedVector2 b) { return new FixedVector2(a.x - b.x, a.y - b.y); }
    public static FixedVector2 operator -(FixedVector2 a) { return new FixedVector2(-a.x, -a.y); }
    public static FixedVector2 operator *(FixedVector2 a, Fixed32 f) { return new FixedVector2(a.x * f, a.y * f); }
    public static FixedVector2 operator *(Fixed32 f, FixedVector2 a) { return new FixedVector2(a.x * f, a.y * f); }
    public static FixedVector2 operator /(FixedVector2 a, Fixed32 f) { return new FixedVector2(a.x / f, a.y / f); }
    public static bool operator ==(FixedVector2 a, FixedVector2 b) { return a.x == b.x && a.y == b.y; }
    public static bool operator !=(FixedVector2 a, FixedVector2 b) { return !(a == b); }

    public static implicit operator FixedVector2(Vector2 v) { return new FixedVector2(v.x, v.y); }
    public static implicit operator FixedVector2(Vector3 v) { return new FixedVector2(v.x, v.y); }
    public static implicit operator Vector2(FixedVector2 v) { return new Vector2((float)v.x, (float)v.y); }
    public static explicit operator Vector3(FixedVector2 v) { return new Vector3((float)v.x, (float)v.y, 0f); }

    public bool Equals(FixedVector2 aOther) { return this == aOther; }
    public override bool Equals(object aOther) { return aOther is FixedVector2 && this == (FixedVector2)aOther; }
    public override int GetHashCode() { return x.GetHashCode() * 31 + y.GetHashCode(); }
    public override string ToString() { return "(" + x + ", " + y + ")"; }
}
