using Steamworks;

namespace draterex.type
{
	/// <summary>
	/// A 64-bit Steam id as two ints: low (account part) and high (universe/type part).
	/// </summary>
	public class SteamID
	{
		public static CSteamID _new(int high, int low)
		{
			return new CSteamID(((ulong) (uint) high << 32) | (uint) low);
		}

		public static int get_low(CSteamID id)
		{
			return (int) (id.m_SteamID & 0xffffffffUL);
		}

		public static int get_high(CSteamID id)
		{
			return (int) (id.m_SteamID >> 32);
		}
	}
}
