/*
 * Routes datagrams from the adapter to links and keeps those links alive. handle picks the link
 * for each datagram, opening a pending one for a fresh join; preHandle answers those pending links
 * by refusing them, answering a status query or handing them to Server.accept. update, called
 * repeatedly, ticks every link (resends and acks), drops silent pending links, pings established
 * ones and reports them lost after lobbyTimeout outside the flow. reset tears all of this down
 * except the hub's socket.
 */
using System;
using System.Collections.Generic;
using draterex.collections;
using draterex.core;
using draterex.net._NetError;
using draterex.net._Packet;
using haxe.lang;
using haxe.root;

namespace draterex.net
{
	/// <summary>
	/// The network root: the host or join socket, dispatch of incoming datagrams to their links,
	/// links that are still authorising (CTR_PRE), acks, pings and lobby timeouts.
	/// </summary>
	public class NetCore : HxObject
	{
		public static bool isOnline = false;
		public static bool isServer = false;
		public static NetLink serverLink;
		public static object serverSocket;
		public static string password = "";
		/// <summary>
		/// Links still authorising; they leave this list when accepted, refused, or timed out in
		/// update.
		/// </summary>
		public static Array<object> pending;

		public static int pingInterval = 1000;
		public static int lobbyTimeout = 15000;
		public static int connectTimeout = 5000;

		/// <summary>
		/// The idIn last acknowledged for each link, so tick sends an ack only when idIn has moved.
		/// </summary>
		static Dictionary<NetLink, int> acked = new Dictionary<NetLink, int>();
		/// <summary>
		/// Every socket opened by host or join, plus the hub's, which reset keeps while destroying
		/// the rest.
		/// </summary>
		static List<object> sockets = new List<object>();

		public NetCore(EmptyObject empty)
		{
		}

		public NetCore()
		{
		}

		public static void init()
		{
			Link.init();
			pending = ArrayList._new<object>();
		}

		/// <summary>Leaves every link (telling it) and closes the sockets opened here (the hub's stays).</summary>
		public static void reset()
		{
			Link.clear(true);
			for (int i = 0; i < pending.length; i++)
				((NetLink) pending[i]).destroy(false);
			pending.splice(0, pending.length);
			acked.Clear();
			object hubSocket = Hub.link != null ? Hub.link.socket : null;
			foreach (object s in sockets)
				if (s != hubSocket)
					MpTools.adapter.destroySocket(s);
			sockets.Clear();
			if (hubSocket != null)
				sockets.Add(hubSocket);
			serverLink = null;
			serverSocket = null;
			isServer = false;
			isOnline = Hub.isActive && Hub.link != null;
		}

		public static bool host(int port)
		{
			object s = MpTools.adapter.host(port);
			if (s == null)
				return false;
			sockets.Add(s);
			serverSocket = s;
			isOnline = true;
			isServer = true;
			if (Debug.state)
				Debug.log("State", "Hosting on port " + port + ".");
			return true;
		}

		public static bool join(string url, int port)
		{
			object s = MpTools.adapter.join(url, port);
			if (s == null)
				return false;
			sockets.Add(s);
			var link = new NetLink(s, url, port);
			link.isConnecting = true;
			link.container = NetLink.CTR_CURRENT;
			serverLink = link;
			isServer = false;
			isOnline = true;
			Link.add(link);
			var o = MpTools.@out;
			// The auth is sent at once; the link stays isConnecting, and update reports
			// CantConnect while it is still connecting more than connectTimeout after link.time.
			Packet_Impl_._auth(o, default(Null<int>));
			link.send(o);
			var onConnect = Lobby.onConnect;
			if (onConnect != null)
				onConnect(url, port, null);
			return true;
		}

		public static void update()
		{
			MpTools.adapter.update();
			double now = MpTools.getTimer();
			var o = MpTools.@out;
			if (Hub.link != null)
				tick(Hub.link);
			// Walks backwards so that splice(i, 1) does not skip the next pending link.
			for (int i = pending.length - 1; i >= 0; i--)
			{
				var link = (NetLink) pending[i];
				tick(link);
				// A pending link destroyed while ticking, or silent for longer than
				// connectTimeout, is removed from both pending and acked.
				if (link.isDestroyed || now - link.receiveTime > connectTimeout)
				{
					pending.splice(i, 1);
					acked.Remove(link);
					if (!link.isDestroyed)
						link.destroy(false);
				}
			}
			// Iterates over a copy because lost and the error handling can remove links from
			// Link.list.
			var links = Link.list.copy();
			for (int i = 0; i < links.length; i++)
			{
				var link = (NetLink) links[i];
				if (link.isDestroyed)
					continue;
				tick(link);
				if (link.isConnecting)
				{
					// Only the server link of a join reports a connect failure; other connecting
					// links just keep waiting.
					if (now - link.time > connectTimeout && link == serverLink)
						Client.handleError(link, NetError_Impl_.CantConnect, null);
					continue;
				}
				// A ping goes out only when hiTime is -1 and pingInterval has passed since
				// link.time, which is then reset.
				if (link.hiTime == -1 && now - link.time >= pingInterval)
				{
					Packet_Impl_._rtt(o, link);
					link.send(o);
					link.time = now;
				}
				// The silence timeout applies only outside the flow; during it, Flow.update drops
				// missing players through its own timeout.
				if (!Flow.isActive && now - link.receiveTime > lobbyTimeout)
					lost(link);
			}
		}

		/// <summary>Runs the link's own resend logic, then acks what arrived since the last ack.</summary>
		static void tick(NetLink link)
		{
			link.update();
			int last;
			// No ack when nothing has arrived yet (idIn <= 0) or when idIn is unchanged since the
			// last ack.
			if (link.isDestroyed || link.idIn <= 0 || (acked.TryGetValue(link, out last) && last == link.idIn))
				return;
			acked[link] = link.idIn;
			var o = MpTools.@out;
			o.position = 0;
			o.writeByteUnsigned(173);
			// The ack carries idIn - 1; with idIn 5, it sends 4.
			o.writeIntUnsigned(link.idIn - 1);
			link.sendRaw(o);
		}

		/// <summary>A link went silent: for a client the server is gone, for the server a peer.</summary>
		public static void lost(NetLink link)
		{
			if (Debug.state)
				Debug.log("State", "Lost " + link.print());
			if (link == serverLink)
				Client.handleError(link, NetError_Impl_.Timeout, null);
			else if (Status.isServer)
				Server.drop(link);
			else
			{
				Link.remove(link);
				link.destroy(false);
			}
		}

		/// <summary>
		/// Finds the link a datagram belongs to: a known peer, the hub, or one still authorising.
		/// The first reliable packet (number 0, as a join's auth) from an unknown address opens a new
		/// authorising link; a later one (a leave sent after a refusal) is ignored.
		/// </summary>
		public static void handle(int count, string url, int port, object socket, Buffer buf, int size)
		{
			NetLink link = Link.findEndpoint(url, port);
			if (link != null)
				link.container = NetLink.CTR_CURRENT;
			else if (Hub.link != null && Hub.link.@is(socket, url, port))
			{
				link = Hub.link;
				link.container = NetLink.CTR_HUB;
			}
			else
			{
				for (int i = 0; i < pending.length && link == null; i++)
					if (((NetLink) pending[i]).@is(socket, url, port))
						link = (NetLink) pending[i];
				if (link == null)
				{
					int start = buf.position;
					// Peeks one byte and one int (hence size >= 5), then restores position so that
					// link.handle sees the whole datagram.
					bool first = size >= 5 && buf.readByteUnsigned() == 171 && buf.readIntUnsigned() == 0;
					buf.position = start;
					if (!first)
					{
						if (Debug.rel)
							Debug.log("Rel", "Ignored a packet from unknown " + url + ":" + port);
						return;
					}
					link = new NetLink(socket, url, port);
					link.container = NetLink.CTR_PRE;
					pending.push(link);
				}
			}
			link.handle(buf, size);
		}

		/// <summary>
		/// Packets of links that are not peers yet: the server's side of the join (auth), and the
		/// answer to a hub list ping (242).
		/// </summary>
		public static void preHandle(NetLink link, Buffer buf)
		{
			int cmd = buf.readByteUnsigned();
			var o = MpTools.@out;
			switch (cmd)
			{
				case 240:
				{
					string game = buf.readString();
					int version = buf.readIntSigned();
					string pass = buf.readString();
					string alias = buf.readString();
					int code = buf.readIntSigned();
					if (!isServer || !isOnline)
					{
						dropPending(link);
						return;
					}
					// Code -2 is a status query: the reply carries the active and total slot
					// counts, and the link is dropped without joining.
					if (code == -2)
					{
						o.position = 0;
						o.writeByteUnsigned(242);
						o.writeIntSigned(Slot.countActive());
						o.writeIntSigned(Slot.countTotal());
						link.send(o);
						dropPending(link);
						return;
					}
					// The checks run in order and the first failure wins: a wrong game with a
					// wrong password reports WrongGame. onJoinRequested is asked only when code is
					// -1 and every earlier check has passed.
					int error = 0;
					Func<bool> onJoinRequested = Lobby.onJoinRequested;
					if (game != MP.gameName)
						error = NetError_Impl_.WrongGame;
					else if (version != MP.gameVersion)
						error = NetError_Impl_.WrongVersion;
					else if (pass != password)
						error = NetError_Impl_.WrongPassword;
					else if (Flow.isActive || Lobby.isLocked)
						error = NetError_Impl_.Started;
					else if (!Lobby.isActive || (code == -1 && onJoinRequested != null && !onJoinRequested()))
						error = NetError_Impl_.Refused;
					else if (Server.findEmpty() < 0 && !Lobby.allowViewers)
						error = NetError_Impl_.Full;
					// The refused client gets the reason as an error byte before its pending link
					// is dropped.
					if (error != 0)
					{
						if (Debug.state)
							Debug.log("State", "Refused " + link.print() + ": " + NetError_Impl_.getText(error));
						o.position = 0;
						o.writeByteUnsigned(229);
						o.writeByteUnsigned(error);
						link.send(o);
						dropPending(link);
						return;
					}
					// An accepted link leaves pending without being destroyed, gets a fresh uid
					// and becomes current before Server.accept.
					pending.remove(link);
					link.uid = haxe.root.dp.UID.create();
					link.alias = alias;
					link.container = NetLink.CTR_CURRENT;
					Server.accept(link);
					break;
				}
				case 242:
				{
					int taken = buf.readIntSigned();
					int total = buf.readIntSigned();
					for (int i = 0; i < Hub.entries.length; i++)
					{
						var entry = (HubEntry) Hub.entries[i];
						if (entry.url == link.url && entry.port == link.port)
						{
							// The round trip is measured from the entry's rtt_time and kept at
							// least 1 ms; every hub entry with this address is updated.
							entry.rtt = System.Math.Max(1, (int) (MpTools.getTimer() - entry.rtt_time));
							entry.slotsTaken = taken;
							entry.slotsTotal = total;
						}
					}
					dropPending(link);
					break;
				}
				// An unexpected packet leaves the link pending; update removes it once its
				// receiveTime is older than connectTimeout.
				default:
					if (Debug.warnings)
						Debug.log("Warning", "Unexpected packet " + cmd + " from " + link.print());
					break;
			}
		}

		static void dropPending(NetLink link)
		{
			pending.remove(link);
			acked.Remove(link);
			link.destroy(false);
		}
	}
}
