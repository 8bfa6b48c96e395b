/*
 * Handles the packets that the host and the clients share, and each reply is written into the
 * common MpTools.@out buffer from position 0. A pong (217) sets the link's rtt and its rolling
 * average att, recomputes its MTT, and then sends this side's own round-trip table to every peer.
 * The tables that arrive in 219 are stored per sender in reports, where updateMTT reads them. Call
 * reset to clear those tables.
 */
using System;
using System.Collections.Generic;
using draterex.core;
using draterex.net._Packet;
using haxe.lang;

namespace draterex.net
{
	/// <summary>
	/// Packets every peer handles, host or client: pings (216/217) and the peer reports behind
	/// MTT (219), chat (253), user buffers (254), alias changes (204) and view masks (248).
	/// </summary>
	public class Shared : HxObject
	{
		/// <summary>Per peer uid, the round trips it last reported to the other peers.</summary>
		static Dictionary<int, Dictionary<int, int>> reports = new Dictionary<int, Dictionary<int, int>>();

		public Shared(EmptyObject empty)
		{
		}

		public Shared()
		{
		}

		public static void handle(NetLink link, int cmd, Buffer buf)
		{
			var o = MpTools.@out;
			switch (cmd)
			{
				case 216:
				{
					// The sender's own timestamp is echoed back unchanged, so the sender can
					// subtract it from its timer and get the round trip.
					int time = buf.readIntSigned();
					o.position = 0;
					o.writeByteUnsigned(217);
					o.writeIntSigned(time);
					link.send(o);
					break;
				}
				case 217:
				{
					// A negative difference is clamped to 0, so rtt is never below zero after a
					// pong.
					int rtt = System.Math.Max(0, (int) MpTools.getTimer() - buf.readIntSigned());
					link.rtt = rtt;
					int max = NetLink.ATT_MAX;
					// attList is a ring of the last ATT_MAX samples. For example, with a max of 4,
					// the fifth sample overwrites index 0.
					link.attList[link.attNum % max] = rtt;
					link.attNum++;
					// Until the ring is full, n counts only the filled entries. So pongs of 30 and
					// 50 give n = 2 and att = 40, not an average diluted by empty entries.
					int n = System.Math.Min(link.attNum, max), sum = 0;
					for (int i = 0; i < n; i++)
						sum += link.attList[i];
					link.att = sum / n;
					updateMTT(link);
					Action<int, int> onPing = Link.onPing;
					if (onPing != null)
						onPing(link.uid, rtt);
					// Every pong broadcasts a fresh table, so the other peers' reports follow each
					// new measurement.
					report();
					break;
				}
				case 219:
				{
					int count = buf.readByteUnsigned();
					var table = new Dictionary<int, int>();
					for (int i = 0; i < count; i++)
					{
						int uid = buf.readIntSigned();
						table[uid] = buf.readIntSigned();
					}
					// A new report replaces the sender's whole previous table rather than merging
					// into it.
					reports[link.uid] = table;
					updateMTT(link);
					break;
				}
				case 204:
				{
					int slot = buf.readByteUnsigned();
					string alias = buf.readString();
					// An alias for a slot that is out of range or empty is ignored.
					if (slot < Player.list.length && Player.list[slot] != null)
					{
						((Player) Player.list[slot]).alias = alias;
						Action<int> onChange = Player.onChange;
						if (onChange != null)
							onChange(slot);
					}
					break;
				}
				case 248:
					link.viewedPlayers = buf.readIntUnsigned();
					break;
				case 253:
				{
					int slot = buf.readByteUnsigned();
					string text = buf.readString();
					Action<string, int, int> onMessage = Lobby.onMessage;
					if (onMessage != null)
						onMessage(text, slot == 255 ? -1 : slot, link.uid);
					break;
				}
				case 254:
				{
					int slot = buf.readByteUnsigned();
					int size = buf.readIntUnsigned();
					// Exactly size bytes are copied into a new Buffer, so the handler gets data
					// separate from the incoming one.
					var data = new Buffer(size);
					buf.readBuffer(data, 0, size);
					Action<Buffer, int, int, int> onBuffer = Lobby.onBuffer;
					if (onBuffer != null)
						onBuffer(data, size, slot == 255 ? -1 : slot, link.uid);
					break;
				}
				case 244:
					// A 244 from the server link means the host has left and is reported as the
					// HostLeft error. From any other link, only that peer is removed.
					if (link == NetCore.serverLink)
						Client.handleError(link, _NetError.NetError_Impl_.HostLeft, buf);
					else
					{
						if (Lobby.onDeparture != null)
							Lobby.onDeparture(link.uid);
						Link.remove(link);
						link.destroy(false);
					}
					break;
				default:
					// Unknown commands are otherwise ignored.
					if (Debug.warnings)
						Debug.log("Warning", "Unknown packet " + cmd + " from " + link.print());
					break;
			}
		}

		/// <summary>Tells every peer the round trips measured here (219).</summary>
		static void report()
		{
			var o = MpTools.@out;
			// The count goes out as one byte, so only the first 255 links are listed.
			int n = System.Math.Min(Link.list.length, 255);
			o.position = 0;
			o.writeByteUnsigned(219);
			o.writeByteUnsigned(n);
			for (int i = 0; i < n; i++)
			{
				var l = (NetLink) Link.list[i];
				o.writeIntSigned(l.uid);
				o.writeIntSigned(l.rtt);
			}
			Link.send(o);
		}

		/// <summary>
		/// MTT of a peer: the longest round trip between it and anyone in the session, or -1 while
		/// it has not reached one of the peers known here.
		/// </summary>
		static void updateMTT(NetLink link)
		{
			int mtt = link.rtt;
			Dictionary<int, int> table;
			// With a negative own rtt, or with no report yet from this peer, mtt stays equal to
			// link.rtt.
			if (mtt >= 0 && reports.TryGetValue(link.uid, out table))
			{
				for (int i = 0; i < Link.list.length && mtt >= 0; i++)
				{
					int uid = ((NetLink) Link.list[i]).uid;
					int rtt;
					if (uid == link.uid)
						continue;
					// A missing or negative entry makes mtt -1 and ends the loop. For example, own
					// rtt 40 with a table {B: 60, C: -1} gives 60 after B, then -1 at C.
					if (!table.TryGetValue(uid, out rtt) || rtt < 0)
						mtt = -1;
					else
						mtt = System.Math.Max(mtt, rtt);
				}
			}
			link.mtt = mtt;
		}

		public static void reset()
		{
			reports.Clear();
		}
	}
}
