/// <summary>
/// Animator WalkDirection values usable as ints; values below 2 face left, 2 and above right.
/// </summary>
public static class ANGLE_4
{
	public const int LEFT = 1;
}
