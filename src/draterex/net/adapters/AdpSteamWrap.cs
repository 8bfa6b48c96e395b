namespace draterex.net.adapters
{
	/// <summary>
	/// The default adapter. Steam peer-to-peer is not present here, so it carries packets over UDP;
	/// the small port numbers the game hosts on (Steam channels) listen on the default game port.
	/// </summary>
	public class AdpSteamWrap : AdpUdp
	{
		public override object host(int port, int capacity)
		{
			return base.host(port < 1024 ? 5394 : port, capacity);
		}
	}
}
