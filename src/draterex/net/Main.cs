/*
 * Client-side networking: `Adapter` is a base transport whose `packet` rewinds a received buffer
 * and passes it to `NetCore.handle`, while its other members are empty defaults returning null or
 * false. `Client.handle` reads a leading command byte and dispatches on it. Slot commands update
 * `Player.list` and fire `Player` callbacks, and peer commands add or remove `NetLink` entries in
 * both `Link.list` and `Link.map`. Other commands drive `Lobby`, `Hub`, `Flow` and `Replay` state,
 * and any unmatched command falls through to `Shared.handle`. Replies are built in the shared
 * `MpTools.out` buffer.
 */
using draterex.core;
using draterex.input;
using draterex.net._NetError;
using haxe.lang;
using System;
using haxe.root;

namespace draterex.net {
    public class Adapter {
		public virtual void packet(string url, int port, object socket, Buffer buffer, int size) {
			// Rewinds so the handler parses the payload from its first byte.
			buffer.position = 0;
			NetCore.handle(1, url, port, socket, buffer, size);
		}
		public virtual void update() {
		}
		public virtual object host(int port) {
			// Hosting without a capacity uses 32.
			return this.host(port, 32);
		}
		public virtual object host(int port, int capacity) {
			return null;
		}
		public virtual object join(string url, int port) {
			return null;
		}
		public virtual bool send(object skt, string url, int port, Buffer buffer, int size) {
			return false;
		}
		public virtual void destroyServer(object skt) {
		}
		public virtual void destroySocket(object skt) {
		}
    }

    public class Client : HxObject {
		public Client(EmptyObject empty) {
		}
		public Client() {
			__hx_ctor_dp_net_Client(this);
		}
		public static void __hx_ctor_dp_net_Client(Client __hx_this) {
		}
		/// <summary>
		/// Turns the error code into text and reports it with the link's url and port to
		/// `Lobby.onError` if one is set. The lobby is closed only when `Flow` is not active.
		/// </summary>
		public static void handleError(NetLink link, int error, Buffer buf) {
			Action<string, string, int> a = Lobby.onError;
			string b = _NetError.NetError_Impl_.getText(error);
			string c = link.url;
			int e = link.port;
			if (!Runtime.eq(a, null)) {
				a.Invoke(b, c, e);
			}
			if (!Flow.isActive) {
				Lobby.close();
			}
		}
		public static void handle(NetLink link, Buffer buf) {
			// Every later read depends on this command byte, so each case must read fields in
			// exactly the order the sender wrote them.
			int cmd = buf.readByteUnsigned();
			Buffer o = MpTools.@out;
			NetLink otherLink = default(NetLink);
			string url = default(string);
			int port = 0;
			int uid = 0;
			int otherUID = 0;
			int slot = 0;
			int dslot = 0;
			int count = 0;
			Player player = null;
			Array<object> slots;
			Player slot1;
			string aliasRead;
			double time1;
			switch (cmd) {
				// Slot release: destroys and clears the player only if the slot holds one. The log
				// is one-based, so slot 0 prints as "Slot 1".
				case 201:
					slot = buf.readByteUnsigned();
					player = (Player)Player.list[slot];
					if (!Runtime.eq(player, null)) {
						player.destroy();
						Player.list[slot] = null;
						Action<int> onChange2 = Player.onChange;
						if (!Runtime.eq(onChange2, null)) {
							onChange2.Invoke(slot);
						}
					}
					if (Debug.state) {
						Debug.log("State", "Slot " + (slot + 1) + " was released.");
					}
					break;
				// Slot assignment overwrites the entry without destroying any player already
				// there. When the uid matches `MP.uid`, the local alias is applied to that slot.
				case 202:
					slot = buf.readByteUnsigned();
					player = new Player();
					player.uid = buf.readIntSigned();
					player.alias = buf.readString();
					Player.list[slot] = player;
					if (player.uid == MP.uid) {
						Slot.setAlias(slot, Player.localAlias);
					}
					Action<int> onChange3 = Player.onChange;
					if (!Runtime.eq(onChange3, null)) {
						onChange3.Invoke(slot);
					}
					if (Debug.state) {
						Debug.log("State", "Slot " + (slot + 1) + " is now occupied by " + player.uid);
					}
					break;
				case 203:
					count = buf.readByteUnsigned();
					Player.set_count(count);
					if (Debug.state) {
						Debug.log("State", "Slot count set to " + count + ".");
					}
					break;
				// Swaps two entries; equal indices leave the list unchanged but still fire
				// `onSwap`.
				case 205:
					slot = buf.readByteUnsigned();
					dslot = buf.readByteUnsigned();
					slots = Player.list;
					slot1 = (Player)slots[slot];
					slots[slot] = (Player)slots[dslot];
					slots[dslot] = slot1;
					Action<int, int> onSwap2 = Player.onSwap;
					if (!Runtime.eq(onSwap2, null)) {
						onSwap2.Invoke(slot, dslot);
					}
					break;
				case 210:
					// Peer introduction: the new link reuses the server link's socket, is
					// registered in both list and map, and is greeted with a 211 packet.
					otherUID = buf.readIntSigned();
					url = buf.readString();
					port = buf.readIntSigned();
					aliasRead = buf.readString();
					otherLink = new NetLink(NetCore.serverLink.socket, url, port);
					otherLink.uid = otherUID;
					otherLink.alias = aliasRead;
					Link.list.push(otherLink);
					Link.map[otherLink.uid] = otherLink;
					o.position = 0;
					o.writeByteUnsigned(211);
					if (otherLink.sendRaw(o)) {
						// Current time in ms on the shared clock plus one second. For example,
						// 12.5 s after `haxeTimeOffset` with a `timeOffset` of 500 gives 12000, so
						// `hiTime` is 13000.
						otherLink.hiTime = (int) ((Sys.time() - MpTools.haxeTimeOffset) * 1000) - MpTools.timeOffset + 1000;
						if (Debug.state) {
							Debug.log("State", "Connecting to " + otherLink.print());
						}
					} else if (Debug.state) {
						Debug.log("State", "Couldn\'t connect to " + otherLink.print());
					}
					NetLink node = otherLink;
					int shouldPing;
					// Optional trailing byte: any nonzero value enables pinging, and an absent
					// byte disables it.
					if (buf.position < buf.length) {
						byte[] _this = buf.b;
						int index;
						buf.position = (index = buf.position) + 1;
						shouldPing = _this[index];
					} else {
						shouldPing = 0;
					}
					node.shouldPing = (shouldPing == 0) == false;
					Action<int> onArrival2 = Lobby.onArrival;
					if (!Runtime.eq(onArrival2, null)) {
						onArrival2.Invoke(otherUID);
					}
					break;
				case 211:
					if (Debug.state) {
						Debug.log("State", "Got UDP hi from " + link.print());
					}
					break;
				case 240:
					if (Debug.state) {
						Debug.log("State", "Got auth from " + link.print());
					}
					break;
				case 241:
					// Auth reply: the server link leaves list and map under its old uid before
					// being re-added under the uid read here. After that, the local uid and the
					// server alias are read.
					if (link.isConnecting) {
						link.isConnecting = false;
					}
					otherLink = NetCore.serverLink;
					if (otherLink == null) {
						break;
					}
					if (otherLink != null) {
						Link.list.remove(otherLink);
						Link.map.Remove(otherLink.uid);
					}
					otherLink.uid = buf.readIntSigned();
					Link.list.push(otherLink);
					Link.map[otherLink.uid] = otherLink;
					MP.uid = buf.readIntSigned();
					otherLink.alias = buf.readString();
					if (Debug.state) {
						Debug.log("State", "UID is " + Std.@string(MP.uid) + ", server UID is " + NetCore.serverLink.uid);
					}
					break;
				case 243:
					Lobby.open();
					break;
				// Hub takeover runs only while no hub is active. The link gets uid -9000, leaves
				// `Link.list` and stops being the server link.
				case 180:
					if (!Hub.isActive) {
						link.uid = -9000;
						link.remind = false;
						Hub.link = link;
						if (link != null) {
							Link.list.remove(link);
							Link.map.Remove(link.uid);
						}
						NetCore.serverLink = null;
						Hub.localUID = buf.readIntSigned();
						Hub.isActive = true;
						Action onStart = Hub.onStart;
						if (!Runtime.eq(onStart, null)) {
							onStart.Invoke();
						}
						Hub.refreshEntries();
					}
					break;
				case 252:
					_Packet.Packet_Impl_._delay_change_read(buf);
					break;
				case 245:
					// `onDeparture` fires before the link is unregistered and destroyed, so
					// handlers can still find it. An unknown uid is ignored.
					uid = buf.readIntSigned();
					otherLink = draterex.collections._Dictionary.Dictionary_Impl_.nget<int, NetLink>(Link.map, uid);
					if (otherLink != null) {
						Action<int> onDeparture2 = Lobby.onDeparture;
						if (!Runtime.eq(onDeparture2, null)) {
							onDeparture2.Invoke(uid);
						}
						if (otherLink != null) {
							Link.list.remove(otherLink);
							Link.map.Remove(otherLink.uid);
						}
						otherLink.destroy();
					}
					break;
				case 250:
					if (Debug.state) {
						Debug.log("State", "Got start-request.");
					}
					// Answers a start-request by echoing command 250 back to the sender.
					o.position = 0;
					o.writeByteUnsigned(250);
					link.send(o);
					break;
				case 251:
					count = buf.readIntSigned();
					Flow.initialSeed = buf.readIntSigned();
					Flow.dumpPrefix = buf.readString();
					if (Debug.state) {
						Debug.log("State", "Starting in " + count + "ms.");
					}
					// Busy-waits on the same millisecond clock until `count` ms pass, blocking
					// this thread. For example, 300 spins about 0.3 s before starting.
					time1 = (int) ((Sys.time() - MpTools.haxeTimeOffset) * 1000) - MpTools.timeOffset;
					do {
					} while (((int) ((Sys.time() - MpTools.haxeTimeOffset) * 1000) - MpTools.timeOffset - time1) < count);
					if (Flow.syncStart) {
						Flow.syncStartFlag = true;
					} else {
						Flow.start();
					}
					break;
				case 247:
					// Replay header: frame count, viewed uid and delay, read in that order.
					Replay.isPlaying = true;
					Replay.frames = buf.readIntUnsigned();
					Replay.viewUID = buf.readIntSigned();
					Replay.fileDelay = buf.readByteUnsigned();
					break;
				case 229:
					handleError(link, buf.readByteUnsigned(), buf);
					break;
				case 215:
					// Sends an rtt packet to the link with this uid, if one is registered.
					uid = buf.readIntSigned();
					otherLink = draterex.collections._Dictionary.Dictionary_Impl_.nget<int, NetLink>(Link.map, uid);
					if (otherLink != null) {
						_Packet.Packet_Impl_._rtt(o, otherLink);
						otherLink.send(o);
					}
					break;
				default:
					Shared.handle(link, cmd, buf);
					break;
			}
		}
		/// <summary>
		/// Greets a newly accepted link with an rtt packet and stamps `time` with the current clock
		/// value in ms.
		/// </summary>
		public static void accept(NetLink link) {
			Buffer o = MpTools.@out;
			_Packet.Packet_Impl_._rtt(o, link);
			link.send(o);
			link.time = (int) ((Sys.time() - MpTools.haxeTimeOffset) * 1000) - MpTools.timeOffset;
		}
    }
}
