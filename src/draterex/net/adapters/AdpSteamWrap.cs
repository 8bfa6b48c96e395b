using draterex.steam;
using draterex.type;
using Steamworks;

namespace draterex.net.adapters
{
	/// <summary>
	/// The default adapter. While Steam is active, hosting makes a Steam lobby (capacity members)
	/// and packets go over Steam peer-to-peer: the adapter itself is the socket of such links, and
	/// a peer's Steam id stands in its address (low half) and port (high half), as
	/// NetLink.fromSteamID makes them. Otherwise it carries packets over UDP; the small port
	/// numbers the game hosts on (Steam channels) listen on the default game port.
	/// </summary>
	public class AdpSteamWrap : AdpUdp
	{
		public override object host(int port, int capacity)
		{
			if (Steam.isActive)
			{
				return SteamLobby.create(SteamLobby.lobbyType, capacity, Player.localAlias + "'s game") ? this : null;
			}
			return base.host(port < 1024 ? 5394 : port, capacity);
		}

		public override object join(string url, int port)
		{
			return Steam.isActive ? this : base.join(url, port);
		}

		public override bool send(object skt, string url, int port, Buffer buffer, int size)
		{
			if (skt != this)
			{
				return base.send(skt, url, port, buffer, size);
			}
			return SteamNetworking.SendP2PPacket(SteamID._new(port, URL.toInt(url)), buffer.b, (uint)size, EP2PSend.k_EP2PSendUnreliable);
		}

		public override void update()
		{
			base.update();
			uint size;
			while (Steam.isActive && SteamNetworking.IsP2PPacketAvailable(out size))
			{
				Buffer buf = new Buffer((int)size);
				CSteamID from;
				SteamNetworking.ReadP2PPacket(buf.b, size, out size, out from);
				packet(URL.fromInt(SteamID.get_low(from)), SteamID.get_high(from), this, buf, (int)size);
			}
		}
	}
}
