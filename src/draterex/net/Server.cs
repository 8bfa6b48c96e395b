using System;
using draterex.core;
using draterex.net._Packet;
using haxe.lang;
using haxe.root;

namespace draterex.net
{
	/// <summary>
	/// The host's side of the lobby: accepting peers, slot requests from clients, departures, and
	/// the start handshake (250 out, 250 back from every peer, then 251 with a per-peer wait so
	/// that all peers start together).
	/// </summary>
	public class Server : HxObject
	{
		/// <summary>Timer value (ms) when the start request went out.</summary>
		public static double start_offset;

		static System.Collections.Generic.Dictionary<int, int> startReplies = new System.Collections.Generic.Dictionary<int, int>();

		public Server(EmptyObject empty)
		{
		}

		public Server()
		{
		}

		public static int findEmpty()
		{
			for (int i = 0; i < Player.list.length; i++)
				if (Player.list[i] == null)
					return i;
			return -1;
		}

		static void sendOthers(Buffer o, NetLink except)
		{
			for (int i = 0; i < Link.list.length; i++)
			{
				var l = (NetLink) Link.list[i];
				if (l != except)
					l.send(o);
			}
		}

		static void peerInfo(Buffer o, NetLink about, bool shouldPing)
		{
			o.position = 0;
			o.writeByteUnsigned(210);
			o.writeIntSigned(about.uid);
			o.writeString(about.url);
			o.writeIntSigned(about.port);
			o.writeString(about.alias);
			o.writeByteUnsigned(shouldPing ? 1 : 0);
		}

		/// <summary>
		/// Welcomes an authorised peer: uids, slots, the other peers (each side learns of the
		/// other), a free slot for it, the input delay, and the lobby.
		/// </summary>
		public static void accept(NetLink link)
		{
			var o = MpTools.@out;
			Link.add(link);
			o.position = 0;
			o.writeByteUnsigned(241);
			o.writeIntSigned(MP.uid);
			o.writeIntSigned(link.uid);
			o.writeString(Player.localAlias);
			link.send(o);
			Packet_Impl_._slot_count(o, Player.list.length);
			link.send(o);
			for (int i = 0; i < Player.list.length; i++)
			{
				if (Player.list[i] == null)
					continue;
				Packet_Impl_._slot_update(o, i);
				link.send(o);
			}
			for (int i = 0; i < Link.list.length; i++)
			{
				var other = (NetLink) Link.list[i];
				if (other == link)
					continue;
				peerInfo(o, other, true);
				link.send(o);
				peerInfo(o, link, false);
				other.send(o);
			}
			int slot = findEmpty();
			if (slot >= 0)
			{
				var p = new Player();
				p.uid = link.uid;
				p.alias = link.alias;
				Player.list[slot] = p;
				Action<int> onChange = Player.onChange;
				if (onChange != null)
					onChange(slot);
				Packet_Impl_._slot_update(o, slot);
				Link.send(o);
			}
			Packet_Impl_._delay_change_write(o, Flow.delay);
			link.send(o);
			o.position = 0;
			o.writeByteUnsigned(243);
			link.send(o);
			Client.accept(link);
			if (Debug.state)
				Debug.log("State", "Accepted " + link.print() + " in slot " + (slot + 1) + ".");
			Action<int> onArrival = Lobby.onArrival;
			if (onArrival != null)
				onArrival(link.uid);
		}

		/// <summary>A peer is gone: its slots are released and the others are told (245).</summary>
		public static void drop(NetLink link)
		{
			int uid = link.uid;
			Action<int> onDeparture = Lobby.onDeparture;
			if (onDeparture != null)
				onDeparture(uid);
			Link.remove(link);
			if (!link.isDestroyed)
				link.destroy(false);
			if (!Flow.isActive)
				for (int i = 0; i < Player.list.length; i++)
				{
					var p = (Player) Player.list[i];
					if (p != null && p.uid == uid)
						Slot.release(i);
				}
			var o = MpTools.@out;
			o.position = 0;
			o.writeByteUnsigned(245);
			o.writeIntSigned(uid);
			Link.send(o);
		}

		static bool owns(NetLink link, int slot)
		{
			var p = (Player) Player.list[slot];
			return p != null && p.uid == link.uid;
		}

		public static void handle(NetLink link, Buffer buf)
		{
			int cmd = buf.readByteUnsigned();
			var o = MpTools.@out;
			int slot;
			switch (cmd)
			{
				case 200:
					slot = buf.readByteUnsigned();
					if (slot < Player.list.length && (Player.list[slot] == null || owns(link, slot)) && !Lobby.isLocked)
					{
						var p = new Player();
						p.uid = link.uid;
						p.alias = link.alias;
						if (Player.list[slot] != null)
							((Player) Player.list[slot]).destroy();
						Player.list[slot] = p;
						Action<int> onChange = Player.onChange;
						if (onChange != null)
							onChange(slot);
						Packet_Impl_._slot_update(o, slot);
						Link.send(o);
					}
					break;
				case 201:
					slot = buf.readByteUnsigned();
					if (slot < Player.list.length && owns(link, slot))
						Slot.release(slot);
					break;
				case 204:
				{
					slot = buf.readByteUnsigned();
					string alias = buf.readString();
					if (slot < Player.list.length && owns(link, slot))
					{
						((Player) Player.list[slot]).alias = alias;
						link.alias = alias;
						Action<int> onChange = Player.onChange;
						if (onChange != null)
							onChange(slot);
						Packet_Impl_._slot_alias(o, slot, alias);
						sendOthers(o, link);
					}
					break;
				}
				case 205:
				{
					int from = buf.readByteUnsigned();
					int to = buf.readByteUnsigned();
					if (from < Player.list.length && to < Player.list.length && (owns(link, from) || owns(link, to)))
						Slot.swap(from, to);
					break;
				}
				case 244:
					if (Debug.state)
						Debug.log("State", link.print() + " left.");
					drop(link);
					break;
				case 250:
					startReply(link);
					break;
				default:
					Shared.handle(link, cmd, buf);
					break;
			}
		}

		/// <summary>
		/// Once every peer has answered the start request, each gets 251 with the time to wait so
		/// that it starts when the farthest peer does; the host waits for that peer too.
		/// </summary>
		static void startReply(NetLink link)
		{
			int now = (int) MpTools.getTimer();
			startReplies[link.uid] = (int) (now - start_offset);
			for (int i = 0; i < Link.list.length; i++)
				if (!startReplies.ContainsKey(((NetLink) Link.list[i]).uid))
					return;
			int wait = 0;
			foreach (int rtt in startReplies.Values)
				wait = System.Math.Max(wait, rtt / 2);
			var o = MpTools.@out;
			for (int i = 0; i < Link.list.length; i++)
			{
				var l = (NetLink) Link.list[i];
				o.position = 0;
				o.writeByteUnsigned(251);
				o.writeIntSigned(wait - startReplies[l.uid] / 2);
				o.writeIntSigned(Flow.initialSeed);
				o.writeString(Flow.dumpPrefix);
				l.send(o);
			}
			startReplies.Clear();
			Lobby.isLocked = true;
			int start = (int) MpTools.getTimer();
			while (MpTools.getTimer() - start < wait)
			{
			}
			if (Flow.syncStart)
				Flow.syncStartFlag = true;
			else
				Flow.start();
		}
	}
}
