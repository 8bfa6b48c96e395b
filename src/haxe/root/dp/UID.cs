namespace haxe.root.dp
{
	/// <summary>
	/// Hands out peer uids: the host takes 1, each joining peer the next.
	/// </summary>
	public class UID
	{
		public static int next = 1;

		public static int create()
		{
			return next++;
		}
	}
}
