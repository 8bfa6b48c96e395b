/*
 * Ten consecutive codes, 230 to 239, each map to a fixed message. getText turns any other number
 * into "Unknown error" followed by that number, so every code yields some text.
 */
namespace draterex.net._NetError
{
	/// <summary>
	/// Error codes sent in packet 229 and their texts.
	/// </summary>
	public sealed class NetError_Impl_
	{
		public const int WrongGame = 230;
		public const int WrongVersion = 231;
		public const int WrongPassword = 232;
		public const int Refused = 233;
		public const int Full = 234;
		public const int Started = 235;
		public const int Kicked = 236;
		/// <summary>
		/// Shared also raises this code locally when the server link sends packet 244.
		/// </summary>
		public const int HostLeft = 237;
		public const int Timeout = 238;
		public const int CantConnect = 239;

		public static string getText(int code)
		{
			switch (code)
			{
				case WrongGame: return "Wrong game";
				case WrongVersion: return "Wrong game version";
				case WrongPassword: return "Wrong password";
				case Refused: return "Join refused";
				case Full: return "Lobby is full";
				case Started: return "Game already started";
				case Kicked: return "Kicked from the game";
				case HostLeft: return "Host left the game";
				case Timeout: return "Connection timed out";
				case CantConnect: return "Can't connect";
				default: return "Unknown error " + code;
			}
		}
	}
}
