namespace draterex.type
{
	/// <summary>
	/// IPv4 address text and its int form (first octet in the low byte), so an address can travel
	/// in the low half of a Steam id.
	/// </summary>
	public class URL
	{
		public static string fromInt(int v)
		{
			return (v & 255) + "." + ((v >> 8) & 255) + "." + ((v >> 16) & 255) + "." + ((v >> 24) & 255);
		}

		/// <summary>0 when url is not a dotted IPv4 address.</summary>
		public static int toInt(string url)
		{
			string[] parts = (url ?? string.Empty).Split('.');
			if (parts.Length != 4)
				return 0;
			int v = 0;
			for (int i = 3; i >= 0; i--)
			{
				byte b;
				if (!byte.TryParse(parts[i], out b))
					return 0;
				v = (v << 8) | b;
			}
			return v;
		}
	}
}
