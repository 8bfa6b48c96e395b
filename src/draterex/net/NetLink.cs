/*
 * Implements a reliable, ordered message channel to one remote peer over an unreliable datagram
 * adapter. Outgoing messages go through send, which splits them into checksummed frames of at most
 * 1024 data bytes with rising ids. It keeps each accepted frame for retransmission and queues the
 * frames the adapter refused; update then retries that queue, repeats handshake hellos and asks
 * the peer to resend gaps. Incoming datagrams enter handle, which passes data frames to readData
 * and applies the peer's resend and acknowledgement requests to the sent list. readData checks
 * both checksums, parks early frames until the gap fills, reassembles multi-frame messages and
 * hands complete ones to the handler chosen by container.
 */
using System;
using System.Collections.Generic;
using Steamworks;
using draterex.core;
using draterex.type;
using draterex.steam;
using draterex.collections;
using haxe.lang;
using haxe.root;

namespace draterex.net {
	/// <summary>
	/// Both directions share state in public fields. idOut, sent, sentId and unsent track outgoing
	/// frames, and idIn, unread, unreadIds and acc track incoming ones. The clock fields drive
	/// update's timers. The reflection overrides at the end expose the same fields and methods to
	/// the Haxe runtime by hashed name.
	/// </summary>
	public class NetLink : HxObject {
		
		/// <summary>
		/// Runs none of the initialization below, so every field keeps its CLR default: lists,
		/// dictionary and buffers are null and counters and timers are zero.
		/// </summary>
		public NetLink( EmptyObject empty ) {
		}
		
		/// <summary>
		/// Builds a link with no socket, an empty url and port -1. sendRaw on such a link logs a
		/// warning and returns false.
		/// </summary>
		public NetLink() {
			global::draterex.net.NetLink.__hx_ctor_dp_net_NetLink(this);
		}
		
		
		/// <summary>
		/// Uses the given socket with an empty url and port -1.
		/// </summary>
		public NetLink( object socket ) {
			global::draterex.net.NetLink.__hx_ctor_dp_net_NetLink(this, socket);
		}
		
		
		/// <summary>
		/// Uses the given socket and url; port stays -1.
		/// </summary>
		public NetLink( object socket, string url ) {
			global::draterex.net.NetLink.__hx_ctor_dp_net_NetLink(this, socket, url);
		}
		
		
		/// <summary>
		/// Fills socket, url and port from the arguments.
		/// </summary>
		public NetLink( object socket, string url, int port ) {
			global::draterex.net.NetLink.__hx_ctor_dp_net_NetLink(this, socket, url, port);
		}
		
		
		/// <summary>
		/// The four __hx_ctor_dp_net_NetLink bodies differ only in how they fill socket, url and
		/// port. Both id counters start at zero, so the first frame sent and the first frame
		/// expected are both id 0. rtt starts at -1 and uid at -5.
		/// </summary>
		public static void __hx_ctor_dp_net_NetLink( global::draterex.net.NetLink __hx_this, object socket, string url ) {
			__hx_this.isDestroyed = false;
			__hx_this.container = 0;
			__hx_this.unreadIds = global::draterex.collections.ArrayList.@_new<int>();
			global::System.Collections.Generic.Dictionary<int, global::draterex.net.LinkRelPacket> _tmp = default(global::System.Collections.Generic.Dictionary<int, global::draterex.net.LinkRelPacket>);
			_tmp = new global::System.Collections.Generic.Dictionary<int, global::draterex.net.LinkRelPacket>();
			__hx_this.unread = _tmp;
			__hx_this.remindTime = ((double) (0) );
			__hx_this.remind = true;
			__hx_this.receiveTime = ((double) (0) );
			__hx_this.resend = 0;
			__hx_this.unsent = global::draterex.collections.ArrayList.@_new<object>();
			__hx_this.sentId = 0;
			__hx_this.sent = global::draterex.collections.ArrayList.@_new<object>();
			__hx_this.accLast = default(global::draterex.Buffer);
			__hx_this.accLength = 0;
			__hx_this.acc = default(global::draterex.Buffer);
			__hx_this.idOut = 0;
			__hx_this.idIn = 0;
			// A hiTime of -1 keeps update from sending hellos until hiTime holds a clock value.
			__hx_this.hiTime = ((double) (-1) );
			__hx_this.shouldPing = false;
			__hx_this.isConnecting = false;
			__hx_this.startTime = ((double) (-1) );
			__hx_this.attNum = 0;
			// attList holds ATT_MAX + 1 ints, which is 11 with the static value, all zero.
			__hx_this.attList = global::draterex.collections._Vector.Vector_Impl_.@_new<int>(( global::draterex.net.NetLink.ATT_MAX + 1 ), 0);
			__hx_this.att = 0;
			__hx_this.mtt = 0;
			__hx_this.rtt = -1;
			__hx_this.viewedPlayers = 0;
			__hx_this.alias = "";
			__hx_this.uid = ((int) (-5) );
			__hx_this.socket = socket;
			__hx_this.url = url;
			__hx_this.port = -1;
			if (global::draterex.core.Debug.state) {
				global::draterex.core.Debug.log("State", global::haxe.lang.Runtime.concat("Created ", __hx_this.print()));
			}
			
			// Clock in milliseconds: seconds since haxeTimeOffset times 1000, truncated to int,
			// minus timeOffset. For example, 12.3456 s gives 12345, and with a timeOffset of 45
			// the stamp is 12300. Setting receiveTime and remindTime here makes update measure
			// silence from creation rather than from zero.
			double _tmp1 = default(double);
			_tmp1 = ( ((double) ((int) (( ( global::haxe.root.Sys.time() - global::draterex.core.MpTools.haxeTimeOffset ) * 1000.0 )) ) ) - ((double) (global::draterex.core.MpTools.timeOffset) ) );
			__hx_this.time = _tmp1;
			__hx_this.receiveTime = _tmp1;
			__hx_this.remindTime = __hx_this.receiveTime;
		}
		
		
		/// <summary>
		/// Same initialization with an empty url and port -1.
		/// </summary>
		public static void __hx_ctor_dp_net_NetLink( global::draterex.net.NetLink __hx_this, object socket ) {
			__hx_this.isDestroyed = false;
			__hx_this.container = 0;
			__hx_this.unreadIds = global::draterex.collections.ArrayList.@_new<int>();
			global::System.Collections.Generic.Dictionary<int, global::draterex.net.LinkRelPacket> _tmp = default(global::System.Collections.Generic.Dictionary<int, global::draterex.net.LinkRelPacket>);
			_tmp = new global::System.Collections.Generic.Dictionary<int, global::draterex.net.LinkRelPacket>();
			__hx_this.unread = _tmp;
			__hx_this.remindTime = ((double) (0) );
			__hx_this.remind = true;
			__hx_this.receiveTime = ((double) (0) );
			__hx_this.resend = 0;
			__hx_this.unsent = global::draterex.collections.ArrayList.@_new<object>();
			__hx_this.sentId = 0;
			__hx_this.sent = global::draterex.collections.ArrayList.@_new<object>();
			__hx_this.accLast = default(global::draterex.Buffer);
			__hx_this.accLength = 0;
			__hx_this.acc = default(global::draterex.Buffer);
			__hx_this.idOut = 0;
			__hx_this.idIn = 0;
			__hx_this.hiTime = ((double) (-1) );
			__hx_this.shouldPing = false;
			__hx_this.isConnecting = false;
			__hx_this.startTime = ((double) (-1) );
			__hx_this.attNum = 0;
			__hx_this.attList = global::draterex.collections._Vector.Vector_Impl_.@_new<int>(( global::draterex.net.NetLink.ATT_MAX + 1 ), 0);
			__hx_this.att = 0;
			__hx_this.mtt = 0;
			__hx_this.rtt = -1;
			__hx_this.viewedPlayers = 0;
			__hx_this.alias = "";
			__hx_this.uid = ((int) (-5) );
			__hx_this.socket = socket;
			__hx_this.url = "";
			// With no url given, print shows nothing between the @ and the colon.
			__hx_this.port = -1;
			if (global::draterex.core.Debug.state) {
				global::draterex.core.Debug.log("State", global::haxe.lang.Runtime.concat("Created ", __hx_this.print()));
			}
			
			double _tmp1 = default(double);
			_tmp1 = ( ((double) ((int) (( ( global::haxe.root.Sys.time() - global::draterex.core.MpTools.haxeTimeOffset ) * 1000.0 )) ) ) - ((double) (global::draterex.core.MpTools.timeOffset) ) );
			__hx_this.time = _tmp1;
			__hx_this.receiveTime = _tmp1;
			__hx_this.remindTime = __hx_this.receiveTime;
		}
		
		
		/// <summary>
		/// Same initialization with no socket, so every send on this link fails until socket is
		/// set.
		/// </summary>
		public static void __hx_ctor_dp_net_NetLink( global::draterex.net.NetLink __hx_this ) {
			__hx_this.isDestroyed = false;
			__hx_this.container = 0;
			__hx_this.unreadIds = global::draterex.collections.ArrayList.@_new<int>();
			global::System.Collections.Generic.Dictionary<int, global::draterex.net.LinkRelPacket> _tmp = default(global::System.Collections.Generic.Dictionary<int, global::draterex.net.LinkRelPacket>);
			_tmp = new global::System.Collections.Generic.Dictionary<int, global::draterex.net.LinkRelPacket>();
			__hx_this.unread = _tmp;
			__hx_this.remindTime = ((double) (0) );
			__hx_this.remind = true;
			__hx_this.receiveTime = ((double) (0) );
			__hx_this.resend = 0;
			__hx_this.unsent = global::draterex.collections.ArrayList.@_new<object>();
			__hx_this.sentId = 0;
			__hx_this.sent = global::draterex.collections.ArrayList.@_new<object>();
			__hx_this.accLast = default(global::draterex.Buffer);
			__hx_this.accLength = 0;
			__hx_this.acc = default(global::draterex.Buffer);
			__hx_this.idOut = 0;
			__hx_this.idIn = 0;
			__hx_this.hiTime = ((double) (-1) );
			__hx_this.shouldPing = false;
			__hx_this.isConnecting = false;
			__hx_this.startTime = ((double) (-1) );
			__hx_this.attNum = 0;
			__hx_this.attList = global::draterex.collections._Vector.Vector_Impl_.@_new<int>(( global::draterex.net.NetLink.ATT_MAX + 1 ), 0);
			__hx_this.att = 0;
			__hx_this.mtt = 0;
			__hx_this.rtt = -1;
			__hx_this.viewedPlayers = 0;
			__hx_this.alias = "";
			__hx_this.uid = ((int) (-5) );
			// A null socket makes sendRaw refuse, so frames passed to send pile up in unsent.
			__hx_this.socket = default(object);
			__hx_this.url = "";
			__hx_this.port = -1;
			if (global::draterex.core.Debug.state) {
				global::draterex.core.Debug.log("State", global::haxe.lang.Runtime.concat("Created ", __hx_this.print()));
			}
			
			double _tmp1 = default(double);
			_tmp1 = ( ((double) ((int) (( ( global::haxe.root.Sys.time() - global::draterex.core.MpTools.haxeTimeOffset ) * 1000.0 )) ) ) - ((double) (global::draterex.core.MpTools.timeOffset) ) );
			__hx_this.time = _tmp1;
			__hx_this.receiveTime = _tmp1;
			__hx_this.remindTime = __hx_this.receiveTime;
		}
		
		
		/// <summary>
		/// Same initialization with socket, url and port all taken from the arguments.
		/// </summary>
		public static void __hx_ctor_dp_net_NetLink( global::draterex.net.NetLink __hx_this, object socket, string url, int port ) {
			__hx_this.isDestroyed = false;
			__hx_this.container = 0;
			__hx_this.unreadIds = global::draterex.collections.ArrayList.@_new<int>();
			global::System.Collections.Generic.Dictionary<int, global::draterex.net.LinkRelPacket> _tmp = default(global::System.Collections.Generic.Dictionary<int, global::draterex.net.LinkRelPacket>);
			_tmp = new global::System.Collections.Generic.Dictionary<int, global::draterex.net.LinkRelPacket>();
			__hx_this.unread = _tmp;
			__hx_this.remindTime = ((double) (0) );
			__hx_this.remind = true;
			__hx_this.receiveTime = ((double) (0) );
			__hx_this.resend = 0;
			__hx_this.unsent = global::draterex.collections.ArrayList.@_new<object>();
			__hx_this.sentId = 0;
			__hx_this.sent = global::draterex.collections.ArrayList.@_new<object>();
			__hx_this.accLast = default(global::draterex.Buffer);
			__hx_this.accLength = 0;
			__hx_this.acc = default(global::draterex.Buffer);
			__hx_this.idOut = 0;
			__hx_this.idIn = 0;
			__hx_this.hiTime = ((double) (-1) );
			__hx_this.shouldPing = false;
			__hx_this.isConnecting = false;
			__hx_this.startTime = ((double) (-1) );
			__hx_this.attNum = 0;
			__hx_this.attList = global::draterex.collections._Vector.Vector_Impl_.@_new<int>(( global::draterex.net.NetLink.ATT_MAX + 1 ), 0);
			__hx_this.att = 0;
			__hx_this.mtt = 0;
			__hx_this.rtt = -1;
			__hx_this.viewedPlayers = 0;
			__hx_this.alias = "";
			__hx_this.uid = ((int) (-5) );
			__hx_this.socket = socket;
			__hx_this.url = url;
			__hx_this.port = port;
			if (global::draterex.core.Debug.state) {
				global::draterex.core.Debug.log("State", global::haxe.lang.Runtime.concat("Created ", __hx_this.print()));
			}
			
			double _tmp1 = default(double);
			_tmp1 = ( ((double) ((int) (( ( global::haxe.root.Sys.time() - global::draterex.core.MpTools.haxeTimeOffset ) * 1000.0 )) ) ) - ((double) (global::draterex.core.MpTools.timeOffset) ) );
			__hx_this.time = _tmp1;
			__hx_this.receiveTime = _tmp1;
			__hx_this.remindTime = __hx_this.receiveTime;
		}
		
		
		/// <summary>
		/// Sizes attList to ATT_MAX + 1 entries; the static constructor sets it to 10.
		/// </summary>
		public static int ATT_MAX;
		
		/// <summary>
		/// Values for container. readData hands completed messages to Link.handle for 1, Hub.handle
		/// for 2 and NetCore.preHandle for 3; 0 or any other value only logs a warning.
		/// </summary>
		public static int CTR_NONE;
		
		public static int CTR_CURRENT;
		
		public static int CTR_HUB;
		
		public static int CTR_PRE;
		
		/// <summary>
		/// Packs a Steam ID into the url and port fields. The low 32 bits become url through
		/// URL.fromInt and the high 32 bits become port. The shared MpTools.adapter is the socket.
		/// toSteamID and isServer read the pair back the same way.
		/// </summary>
		public static global::draterex.net.NetLink fromSteamID( global::Steamworks.CSteamID id ) {
			return new global::draterex.net.NetLink(global::draterex.core.MpTools.adapter, global::draterex.type.URL.fromInt(global::draterex.type.SteamID.get_low(id)), global::draterex.type.SteamID.get_high(id));
		}
		
		
		/// <summary>
		/// Read-only; it is computed on every access by _get_isServer.
		/// </summary>
		public bool isServer {
			get {
				return this._get_isServer();
			}
		}
		
		
		/// <summary>
		/// Rebuilds the ID from port and URL.toInt(url), the two halves that fromSteamID stored.
		/// </summary>
		public virtual Steamworks.CSteamID toSteamID() {
			return draterex.type.SteamID._new(((int) (port) ), ((int) (global::draterex.type.URL.toInt(url)) ));
		}
		
		
		/// <summary>
		/// With Steam, the link counts as the server only when url matches the lobby owner's low
		/// half and port matches the high half. Without Steam, it compares uid against
		/// NetCore.serverLink, so serverLink must be set.
		/// </summary>
		private bool _get_isServer() {
			if (global::draterex.MP.hasSteam) {
				Steamworks.CSteamID _this = draterex.steam.SteamLobby.getOwner();
				bool _tmp = false;
				if (global::draterex.type.URL.toInt(url) == draterex.type.SteamID.get_low(_this)) {
					_tmp = ((int) (port) ) == draterex.type.SteamID.get_high(_this);
				}
				
				return _tmp;
			}
			
			return this.uid == global::draterex.net.NetCore.serverLink.uid;
		}
		
		
		/// <summary>
		/// Closes the link without notifying the peer.
		/// </summary>
		public virtual void destroy() {
			this.destroy(false);
		}
		
		
		/// <summary>
		/// A second call only logs a warning. With tell, the closing notice goes out before
		/// isDestroyed is set, so send treats it as a normal frame. The loops below then destroy it
		/// along with every other held frame, so it is sent once and never retransmitted.
		/// </summary>
		public virtual void destroy( bool tell ) {
			if (this.isDestroyed) {
				if (global::draterex.core.Debug.warnings) {
					global::draterex.core.Debug.log("Warning", "Trying to destroy a Link for a second time.");
				}
				
				return;
			}
			
			if (global::draterex.core.Debug.state) {
				global::draterex.core.Debug.log("State", global::haxe.lang.Runtime.concat("Closing ", this.print()));
			}
			
			if (tell) {
				// The notice is byte 244 followed by MP.currentFrame when Flow is active, or 0
				// otherwise. It is built in the shared MpTools.out scratch buffer from position 0.
				global::draterex.Buffer _out = global::draterex.core.MpTools.@out;
				_out.position = 0;
				_out.writeByteUnsigned(((int) (244) ));
				int frame = 0;
				if (global::draterex.Flow.isActive) {
					frame = global::draterex.MP.currentFrame;
				}
				
				_out.writeIntUnsigned(frame);
				this.send(_out);
			}
			
			// From here on, send keeps no frames, and handle and update ignore the link.
			this.isDestroyed = true;
			int i = 0;
			int n = 0;
			global::haxe.root.Array<object> ary = default(global::haxe.root.Array<object>);
			{
				// Runs two passes: f 0 empties sent and f 1 empties unsent. Each LinkRelPacket is
				// destroyed before its array is cleared and then dropped.
				int _g = 0;
				while (( _g < 2 )) {
					int f = _g++;
					if (f == 0) {
						ary = this.sent;
					}
					 else {
						ary = this.unsent;
					}
					
					n = ary.length;
					i = 0;
					while (( i < n )) {
						i++;
						(( (global::draterex.net.LinkRelPacket) (ary[(i - 1)]) )).destroy();
					}
					
					ary.splice(0, ary.length);
				}
				
			}
			
			this.sent = default(global::haxe.root.Array<object>);
			this.unsent = default(global::haxe.root.Array<object>);
			int[] al = this.attList;
			this.attList = default(int[]);
			// Destroys every parked out-of-order frame through its id in unreadIds. readData adds
			// and removes ids in unreadIds and unread together, so each id has a dictionary entry.
			global::haxe.root.Array<int> ids = this.unreadIds;
			global::System.Collections.Generic.Dictionary<int, global::draterex.net.LinkRelPacket> dic = this.unread;
			n = ids.length;
			i = 0;
			while (( i < n )) {
				i++;
				dic[((int) (ids[(i - 1)]) )].destroy();
			}
			
			this.unread = default(global::System.Collections.Generic.Dictionary<int, global::draterex.net.LinkRelPacket>);
			ids.splice(0, ids.length);
			this.unreadIds = default(global::haxe.root.Array<int>);
			// acc holds a partial multi-frame message and goes back through MpTools.freeBuffer,
			// like accLast.
			if (( this.acc != default(global::draterex.Buffer) )) {
				global::draterex.core.MpTools.freeBuffer(this.acc);
				this.acc = default(global::draterex.Buffer);
			}
			
			if (( this.accLast != default(global::draterex.Buffer) )) {
				global::draterex.core.MpTools.freeBuffer(this.accLast);
				this.accLast = default(global::draterex.Buffer);
			}
			
		}
		
		
		/// <summary>
		/// Processes one data frame laid out as follows: type byte, 4-byte id, 4-byte length whose
		/// top bit marks that more blocks follow, 2-byte CRC16, data, 4-byte CRC32. Returns false
		/// when the frame is rejected, a duplicate or only parked, and true once its data is
		/// consumed. rel is non-null only when the frame comes from unread, which happens when this
		/// method calls itself.
		/// </summary>
		public virtual bool readData( global::draterex.Buffer b, int size, global::draterex.net.LinkRelPacket rel ) {
			// Any frame that reaches here, valid or not, counts as traffic and resets the silence
			// and reminder timers used by update.
			double cur = ( ((double) ((int) (( ( global::haxe.root.Sys.time() - global::draterex.core.MpTools.haxeTimeOffset ) * 1000.0 )) ) ) - ((double) (global::draterex.core.MpTools.timeOffset) ) );
			this.receiveTime = cur;
			this.remindTime = cur;
			int start = b.position;
			int _byte = ((int) (b.readByteUnsigned()) );
			int id = ((int) (b.readIntUnsigned()) );
			int len = ((int) (b.readIntSigned()) );
			// The header checksum covers everything from start to the current position: type byte,
			// id and length, 9 bytes in all.
			int crc = ((int) (global::draterex.core.MpTools.crc16(b, start, ( b.position - start ))) );
			int crc1 = ((int) (b.readShortUnsigned()) );
			if (( crc1 != crc )) {
				if (global::draterex.core.Debug.rel) {
					global::draterex.core.Debug.log("Rel", global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat("Header checksum mismatch (", global::haxe.lang.Runtime.toString(((object) (crc1) ))), "\\"), global::haxe.lang.Runtime.toString(((object) (crc) ))), ") on #"), global::haxe.lang.Runtime.toString(((object) (id) ))));
				}
				
				// A corrupt header means the id and length can't be relied on, so nothing is
				// requested back.
				return false;
			}
			
			bool fin = false;
			// A set top bit means this block is not the last of its message; clearing it leaves
			// the plain byte count. For a 2500-byte message, send writes 1024 and 1024 with the
			// bit set, then 452 without it.
			if (( ( len & ((int) (-2147483648) ) ) != 0 )) {
				len &= 2147483647;
				fin = true;
			}
			 else {
				fin = false;
			}
			
			int @from = b.position;
			// from - start is the 11 header bytes, so the data plus its 4-byte CRC must fit in
			// size: len may be at most size - 15. A 100-byte frame can carry at most 85 data
			// bytes.
			if (( len > ( ( size - ( @from - start ) ) - 4 ) )) {
				if (global::draterex.core.Debug.rel) {
					global::draterex.core.Debug.log("Rel", global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat("Data length ", global::haxe.lang.Runtime.toString(((object) (len) ))), " exceeds packet on #"), global::haxe.lang.Runtime.toString(((object) (id) ))));
				}
				
				return false;
			}
			
			// Skips past the data to read the trailing CRC32, then checksums the data range in
			// place.
			b.position += len;
			int crc11 = ((int) (b.readIntSigned()) );
			int crc2 = ((int) (global::draterex.core.MpTools.crc32(b, @from, len)) );
			if (( crc11 != crc2 )) {
				if (global::draterex.core.Debug.rel) {
					global::draterex.core.Debug.log("Rel", global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat("Data checksum mismatch (", global::haxe.lang.Runtime.toString(((object) (crc11) ))), "\\"), global::haxe.lang.Runtime.toString(((object) (crc2) ))), ") on #"), global::haxe.lang.Runtime.toString(((object) (id) ))));
				}
				
				// The header was intact, so the id is known. A 174 request with count 1 starting
				// at this id asks the peer to send exactly this frame again.
				global::draterex.Buffer out1 = global::draterex.core.MpTools.@out;
				out1.position = 0;
				out1.writeByteUnsigned(((int) (174) ));
				out1.writeIntUnsigned(id);
				out1.writeIntUnsigned(1);
				this.sendRaw(out1, default(global::haxe.lang.Null<int>));
				return false;
			}
			
			// Frames below idIn are duplicates and are dropped. Later frames are copied whole,
			// header included, so readData can parse them again when their turn comes. A frame
			// already parked is not stored twice.
			if (( id != this.idIn )) {
				if (( id < this.idIn )) {
					return false;
				}
				
				if (( ( rel == default(global::draterex.net.LinkRelPacket) ) && ! (this.unread.ContainsKey(((int) (id) ))) )) {
					global::draterex.Buffer buf = global::draterex.core.MpTools.makeBuffer(size);
					buf.blit(0, b, start, size);
					global::System.Collections.Generic.Dictionary<int, global::draterex.net.LinkRelPacket> this1 = this.unread;
					int id1 = ((int) (id) );
					global::draterex.net.LinkRelPacket value = new global::draterex.net.LinkRelPacket(buf, size);
					this1[id1] = value;
					// Finds the insertion point that keeps unreadIds in descending order: place
					// counts the entries that are not smaller than id. With [9,7,4] and id 6,
					// place stops at 2 and the list becomes [9,7,6,4], so unreadIds[0] is the
					// highest parked id.
					int place = 0;
					global::haxe.root.Array<int> _this = this.unreadIds;
					{
						int _g1 = 0;
						int _g2 = _this.length;
						while (( _g1 < _g2 )) {
							int i1 = _g1++;
							if (( ((int) (_this[i1]) ) < id )) {
								break;
							}
							 else {
								place++;
							}
							
						}
						
					}
					
					_this.insert(place, ((int) (id) ));
				}
				
				return false;
			}
			
			// For an in-order frame, the data is appended to acc. A fresh buffer of frame size is
			// started when no partial message is pending, and the buffer grows when the data would
			// overflow it.
			global::draterex.Buffer buffer = this.acc;
			int bufLen = 0;
			if (( buffer == default(global::draterex.Buffer) )) {
				buffer = global::draterex.core.MpTools.makeBuffer(size);
				bufLen = 0;
			}
			 else {
				bufLen = this.accLength;
			}
			
			if (( buffer.length < ( bufLen + len ) )) {
				buffer.resize(( bufLen + len ));
			}
			
			buffer.blit(bufLen, b, @from, len);
			this.accLength = ( bufLen + len );
			// idIn advances as soon as the data is appended, so the following id is the next one
			// expected even while the message is still incomplete.
			this.idIn++;
			// On the last block, the assembled buffer goes to the handler selected by container,
			// then it is destroyed and acc is cleared. The handler may destroy this link, which
			// the checks below account for.
			if (! (fin)) {
				int host = ((int) (this.container) );
				switch (host) {
					case 1:{
						global::draterex.Link.handle(this, buffer);
					}
					
					break;
					
					case 2:{
						global::draterex.Hub.handle(this, buffer);
					}
					
					break;
					
					case 3:{
						global::draterex.net.NetCore.preHandle(this, buffer);
					}
					
					break;
					
					default:{
						if (global::draterex.core.Debug.warnings) {
							global::draterex.core.Debug.log("Warning", global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.toString(((object) (this.container) )), " is not a known handler."));
						}
						
					}
					
					break;
					
				}
				
				buffer.destroy();
				this.acc = default(global::draterex.Buffer);
			}
			 else {
				// More blocks follow, so the partial message stays in acc for the next in-order
				// frame.
				this.acc = buffer;
			}
			
			// A parked frame that was just consumed is destroyed and removed from both unread
			// collections. If the handler destroyed the link, destroy has already cleared those
			// collections and they are null.
			if (( rel != default(global::draterex.net.LinkRelPacket) )) {
				rel.destroy();
				if (! (this.isDestroyed)) {
					this.unreadIds.@remove(((int) (id) ));
					this.unread.Remove(((int) (id) ));
				}
				 else {
					return true;
				}
				
			}
			
			// Stops once the link is gone, because unread is null after destroy.
			if (this.isDestroyed) {
				return true;
			}
			
			// If the next expected frame was parked earlier, it is processed now. Each nested call
			// repeats this check, so a run of parked frames drains in id order. After frame 4 with
			// 5, 6 and 7 parked, three nested calls follow.
			global::draterex.net.LinkRelPacket packet = ( ( ! (this.unread.ContainsKey(((int) (this.idIn) ))) ) ? default(global::draterex.net.LinkRelPacket) : this.unread[((int) (this.idIn) )] );
			if (( packet != default(global::draterex.net.LinkRelPacket) )) {
				global::draterex.Buffer b1 = packet.buffer;
				this.readData(b1, packet.length, packet);
			}
			
			return true;
		}
		
		
		/// <summary>
		/// Matches on url and port only; the skt argument is ignored.
		/// </summary>
		public virtual bool @is( object skt, string url, int port ) {
			return global::System.String.Equals(this.url, url) && this.port == port;
		}
		
		
		/// <summary>
		/// Entry point for one received datagram of size bytes starting at b.position. It
		/// dispatches on the first byte and then sets b.position to start + size, whatever was
		/// read, so the caller can parse what follows. Returns false for a destroyed link, an
		/// unknown type byte, or any false from readData, including parked and duplicate frames.
		/// </summary>
		public virtual bool handle( global::draterex.Buffer b, int size ) {
			if (this.isDestroyed) {
				return false;
			}
			
			int id = 0;
			int start = b.position;
			int _byte = ((int) (b.readByteUnsigned()) );
			bool ok = true;
			switch (_byte) {
				case 171:{
					// Rewinds so readData reads the type byte again as part of the checksummed
					// header.
					b.position = start;
					ok = this.readData(b, size, default(global::draterex.net.LinkRelPacket));
				}
				
				break;
				
				case 172:{
					// Resend request from the peer. sent[i] holds id sentId + i, so index id -
					// sentId, clamped at 0 for ids already acknowledged, is the requested frame.
					// Every later frame is sent again, stopping at the first one the adapter
					// refuses. With sentId 10 and id 13, frames 13 onward go out.
					id = ((int) (b.readIntUnsigned()) );
					int start1 = ( id - this.sentId );
					if (( start1 < 0 )) {
						start1 = 0;
					}
					
					{
						int _g1 = ( ((int) (start1) ) - 1 );
						int _g = this.sent.length;
						while (( ++_g1 < _g )) {
							int i = _g1;
							global::draterex.net.LinkRelPacket p = ( (( (global::draterex.net.LinkRelPacket) (this.sent[i]) )) as global::draterex.net.LinkRelPacket );
							if (( ! (this.sendRaw(p.buffer, new global::haxe.lang.Null<int>(((int) (p.length) ), true))) )) {
								break;
							}
							
						}
						
					}
					
				}
				
				break;
				
				case 173:{
					// Acknowledgement: frames up to and including id are released from the front
					// of sent, and sentId advances with them. With sentId 10, five frames held and
					// id 12, ids 10 to 12 are destroyed and sentId becomes 13. An id below sentId
					// releases nothing.
					id = ((int) (b.readIntUnsigned()) );
					while (( this.sentId <= id )) {
						if (( this.sent.length <= 0 )) {
							break;
						}
						
						(( (global::draterex.net.LinkRelPacket) (this.sent[0]) )).destroy();
						this.sent.splice(0, 1);
						this.sentId++;
					}
					
				}
				
				break;
				
				case 174:{
					// Ranged resend: works like 172 but sends at most left frames, where left is
					// the count read after the id. readData and update both build this request.
					id = ((int) (b.readIntUnsigned()) );
					int start2 = ( id - this.sentId );
					if (( start2 < 0 )) {
						start2 = 0;
					}
					
					int left = ((int) (b.readIntUnsigned()) );
					// left is decremented before the test, so a count of 0 sends nothing and a
					// count of 1 sends one frame.
					while (( ( ( left = ( left - 1 ) ) >= 0 ) && ( start2 < this.sent.length ) )) {
						global::draterex.net.LinkRelPacket p1 = ( (( (global::draterex.net.LinkRelPacket) (this.sent[start2]) )) as global::draterex.net.LinkRelPacket );
						if (( ! (this.sendRaw(p1.buffer, new global::haxe.lang.Null<int>(((int) (p1.length) ), true))) )) {
							break;
						}
						
						start2++;
					}
					
				}
				
				break;
				
				// Only logged; nothing is sent back.
				case 181:{
					if (global::draterex.core.Debug.rel) {
						global::draterex.core.Debug.log("Rel", global::haxe.lang.Runtime.concat("Got holepunch from ", this.print()));
					}
					
				}
				
				break;
				
				case 211:
				// A 211 is answered with 212, and both stop the hello retries by resetting hiTime
				// to -1. If shouldPing is set, one RTT packet built by Packet_Impl_._rtt is then
				// sent through send, and only once because the flag is cleared.
				case 212:{
					global::draterex.Buffer _out = global::draterex.core.MpTools.@out;
					if (( ((int) (_byte) ) == 211 )) {
						if (global::draterex.core.Debug.state) {
							global::draterex.core.Debug.log("State", global::haxe.lang.Runtime.concat("Got UDP hi from ", this.print()));
						}
						
						_out.position = 0;
						_out.writeByteUnsigned(((int) (212) ));
						this.sendRaw(_out, default(global::haxe.lang.Null<int>));
					}
					 else {
						if (global::draterex.core.Debug.state) {
							global::draterex.core.Debug.log("State", global::haxe.lang.Runtime.concat("Got UDP hi2 from ", this.print()));
						}
						
					}
					
					this.hiTime = ((double) (-1) );
					if (this.shouldPing) {
						this.shouldPing = false;
						if (global::draterex.core.Debug.state) {
							global::draterex.core.Debug.log("State", global::haxe.lang.Runtime.concat("Sent an RTT to ", this.print()));
						}
						
						global::draterex.net._Packet.Packet_Impl_._rtt(_out, this);
						this.send(_out, default(global::haxe.lang.Null<int>));
					}
					
				}
				
				break;
				
				default:{
					if (global::draterex.core.Debug.rel) {
						global::draterex.core.Debug.log("Rel", global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat("Got weird packet (id ", global::haxe.lang.Runtime.toString(((object) (_byte) ))), ") from "), this.print()));
					}
					
					ok = false;
				}
				
				break;
				
			}
			
			// Resetting to start + size skips any unread tail, including the bytes readData never
			// reached on a rejected frame.
			b.position = start + size;
			return ok;
		}
		
		
		/// <summary>
		/// Per-tick maintenance that does nothing once the link is destroyed. The order is: release
		/// accLast, flush queued frames, repeat the hello, then send at most one recovery request.
		/// </summary>
		public virtual void update() {
			if (this.isDestroyed) {
				return;
			}
			
			// Any buffer left in accLast goes back to MpTools at the start of each tick.
			if (( this.accLast != default(global::draterex.Buffer) )) {
				global::draterex.core.MpTools.freeBuffer(this.accLast);
				this.accLast = default(global::draterex.Buffer);
			}
			
			// Retries frames the adapter refused earlier, oldest first. It stops at the first
			// refusal so the order is kept. A frame that goes out is destroyed and removed from
			// unsent; it is not moved to sent.
			while (( this.unsent.length > 0 )) {
				global::draterex.net.LinkRelPacket packet = ( (( (global::draterex.net.LinkRelPacket) (this.unsent[0]) )) as global::draterex.net.LinkRelPacket );
				if (this.sendRaw(packet.buffer, new global::haxe.lang.Null<int>(((int) (packet.length) ), true))) {
					packet.destroy();
					this.unsent.splice(0, 1);
					continue;
				}
				
				break;
			}
			
			double cur = ( ((double) ((int) (( ( global::haxe.root.Sys.time() - global::draterex.core.MpTools.haxeTimeOffset ) * 1000.0 )) ) ) - ((double) (global::draterex.core.MpTools.timeOffset) ) );
			global::draterex.Buffer _out = global::draterex.core.MpTools.@out;
			// While hiTime holds a clock value, a 211 hello is sent each time that value passes,
			// and the next attempt is set 700 ms later. handle sets hiTime back to -1 when a 211
			// or 212 arrives.
			if (( ( this.hiTime != -1 ) && ( cur > this.hiTime ) )) {
				_out.position = 0;
				_out.writeByteUnsigned(((int) (211) ));
				this.sendRaw(_out, default(global::haxe.lang.Null<int>));
				this.hiTime = ( cur + ( ((double) (700) ) ) );
			}
			
			// Silence reminder, which needs more than one frame already taken in (idIn > 1). If
			// nothing has arrived for more than 2 * rtt + 50 ms and the last reminder is over 500
			// ms old, it asks for everything from idIn on with a 172 request. With rtt 100 the
			// silence threshold is 250 ms; while rtt is still -1 it is 48 ms.
			if (( ( this.remind && ( this.idIn > 1 ) ) && ( ( cur - this.receiveTime ) > ( ( ( ((double) (this.rtt) ) * 2 ) + ((double) (50) ) ) ) ) && ( this.remindTime < ( cur - ( ((double) (500) ) ) ) ) )) {
				if (global::draterex.core.Debug.rel) {
					global::draterex.core.Debug.log("Rel", global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat("Asking ", this.print()), " to send packets #"), global::haxe.lang.Runtime.toString(((object) (this.idIn) ))), "+ again."));
				}
				
				this.remindTime = cur;
				_out.position = 0;
				_out.writeByteUnsigned(((int) (172) ));
				_out.writeIntUnsigned(this.idIn);
				this.sendRaw(_out, default(global::haxe.lang.Null<int>));
			}
			 else if (( ( this.unreadIds.length > 0 ) && ( this.resend != this.idIn ) )) {
				int max = ((int) (this.unreadIds[0]) );
				if (global::draterex.core.Debug.rel) {
					string con = global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat("Asking ", this.print()), " to send packet");
					// The log shows a range when more than one frame is missing and a single id
					// otherwise.
					if (( ( max - 1 ) != this.idIn )) {
						con = global::haxe.lang.Runtime.concat(con, global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat("s #", global::haxe.lang.Runtime.toString(((object) (this.idIn) ))), "-"), global::haxe.lang.Runtime.toString(((object) (( max - 1 )) ))), "."));
					}
					 else {
						con = global::haxe.lang.Runtime.concat(con, global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(" #", global::haxe.lang.Runtime.toString(((object) (this.idIn) ))), "."));
					}
					
					global::draterex.core.Debug.log("Rel", con);
				}
				
				this.resend = this.idIn;
				_out.position = 0;
				_out.writeByteUnsigned(((int) (174) ));
				_out.writeIntUnsigned(this.idIn);
				_out.writeIntUnsigned(( max - this.idIn ));
				this.sendRaw(_out, default(global::haxe.lang.Null<int>));
			}
			
		}
		
		
		/// <summary>
		/// Sends buffer.position bytes.
		/// </summary>
		public virtual bool sendRaw( global::draterex.Buffer buffer ) {
			return this.sendRaw(buffer, default(global::haxe.lang.Null<int>));
		}
		
		
		/// <summary>
		/// Sends one datagram through MpTools.adapter with no framing and no retention. size
		/// defaults to buffer.position, which fits a message just written into a buffer from 0.
		/// Returns the adapter's result, or false with a warning when the link has no socket.
		/// </summary>
		public virtual bool sendRaw( global::draterex.Buffer buffer, global::haxe.lang.Null<int> size ) {
			if (this.socket == default(object)) {
				if (global::draterex.core.Debug.warnings) {
					global::draterex.core.Debug.log("Warning", global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat("Sending to nowhere (", this.print()), ")"));
				}
				
				return false;
			}
			
			global::haxe.lang.Null<int> size1 = size;
			if (( ! (size1.hasValue) )) {
				size1 = new global::haxe.lang.Null<int>(buffer.position, true);
			}
			
			bool sent = global::draterex.core.MpTools.adapter.send(this.socket, this.url, this.port, buffer, ((int) (size1.value) ));
			// The packet log marks success with " > " and refusal with " % ".
			if (global::draterex.core.Debug.packets) {
				string desc = this.print();
				desc = global::haxe.lang.Runtime.concat(desc, ( sent ? " > " : " % " ));
				desc = global::haxe.lang.Runtime.concat(desc, global::draterex.core.MpTools.printBuffer(buffer, ((int) (size1.value) )));
				global::draterex.core.Debug.log("Packet", desc);
			}
			
			return sent;
		}
		
		
		/// <summary>
		/// Sends buffer.position bytes reliably.
		/// </summary>
		public virtual bool send( global::draterex.Buffer buffer ) {
			return this.send(buffer, default(global::haxe.lang.Null<int>));
		}
		
		
		/// <summary>
		/// Reliable send: splits the first len bytes (buffer.position by default) into blocks of at
		/// most 1024. Each block gets its own frame of blockLen + 15 bytes carrying the next idOut.
		/// The data is copied into new buffers, so the caller may reuse buffer, such as
		/// MpTools.out, right after. Returns false if any block was refused; later blocks are still
		/// framed and queued, so ids stay consecutive. A zero length sends nothing and returns
		/// true.
		/// </summary>
		public virtual bool send( global::draterex.Buffer buffer, global::haxe.lang.Null<int> size ) {
			int len = 0;
			if (( ! (size.hasValue) )) {
				len = buffer.position;
			}
			 else {
				len = size.value;
			}
			
			int pos = 0;
			int blockLen = 0;
			bool ok = true;
			while (( pos < len )) {
				blockLen = ( len - pos );
				if (( blockLen > 1024 )) {
					blockLen = 1024;
				}
				
				// 15 is 1 type byte, 4 id bytes, 4 length bytes, 2 header CRC bytes and 4 data CRC
				// bytes.
				int sz = ( blockLen + 15 );
				global::draterex.Buffer buf = global::draterex.core.MpTools.makeBuffer(sz);
				buf.position = 0;
				buf.writeByteUnsigned(((int) (171) ));
				global::draterex.Buffer this1 = buf;
				int _this = ((int) (this.idOut++) );
				this1.writeIntUnsigned(_this);
				// The high bit marks a block that is not the last one; readData uses it to keep
				// accumulating.
				if (( ( pos + blockLen ) < len )) {
					buf.writeIntSigned(( blockLen | ((int) (-2147483648) ) ));
				}
				 else {
					buf.writeIntSigned(blockLen);
				}
				
				// The header CRC16 covers the 9 bytes written so far. The data CRC32 is taken over
				// the source range, which holds the same bytes as the copy.
				buf.writeShortUnsigned(((int) (global::draterex.core.MpTools.crc16(buf, 0, buf.position)) ));
				buf.blit(buf.position, buffer, pos, blockLen);
				buf.position = ( buf.position + blockLen );
				buf.writeIntSigned(((int) (global::draterex.core.MpTools.crc32(buffer, pos, blockLen)) ));
				// On a destroyed link the frame is still sent once but kept nowhere, since sent
				// and unsent are null after destroy.
				if (this.isDestroyed) {
					if (global::draterex.core.Debug.warnings) {
						global::draterex.core.Debug.log("Warning", global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat("Sent ", global::draterex.core.MpTools.printBuffer(buffer, blockLen)), " to a destroyed socket "), this.print()));
					}
					
					if (this.sendRaw(buf, new global::haxe.lang.Null<int>(((int) (sz) ), true))) {
						ok = ok;
					}
					 else {
						ok = false;
					}
					
				}
				 else if (this.sendRaw(buf, new global::haxe.lang.Null<int>(((int) (sz) ), true))) {
					this.sent.push(new global::draterex.net.LinkRelPacket(buf, sz));
				}
				 else {
					this.unsent.push(new global::draterex.net.LinkRelPacket(buf, sz));
					ok = false;
				}
				
				pos += blockLen;
			}
			
			return ok;
		}
		
		
		/// <summary>
		/// Formats the link for logs as [u&lt;uid&gt; @&lt;url&gt;:&lt;port&gt;]; a link built with
		/// no arguments prints [u-5 @:-1].
		/// </summary>
		public virtual string print() {
			return global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat("[u", global::haxe.lang.Runtime.toString(((object) (this.uid) ))), " @"), this.url), ":"), global::haxe.lang.Runtime.toString(((object) (this.port) ))), "]");
		}
		
		
		/// <summary>
		/// Set by destroy; send, handle, update and readData all check it.
		/// </summary>
		public bool isDestroyed;
		
		/// <summary>
		/// Selects the handler for completed messages, using one of the CTR_ values.
		/// </summary>
		public int container;
		
		/// <summary>
		/// Ids of parked out-of-order frames, highest first; it holds the same ids as the keys of
		/// unread.
		/// </summary>
		public global::haxe.root.Array<int> unreadIds;
		
		/// <summary>
		/// Parked frames keyed by id, each a full copy of the datagram including its header.
		/// </summary>
		public global::System.Collections.Generic.Dictionary<int, global::draterex.net.LinkRelPacket> unread;
		
		/// <summary>
		/// Clock of the last reminder or received frame; it keeps reminders at least 500 ms apart.
		/// </summary>
		public double remindTime;
		
		/// <summary>
		/// Enables update's silence reminder; it is true at construction.
		/// </summary>
		public bool remind;
		
		/// <summary>
		/// Clock of the last frame that reached readData.
		/// </summary>
		public double receiveTime;
		
		/// <summary>
		/// The idIn value that the last gap request covered.
		/// </summary>
		public int resend;
		
		/// <summary>
		/// Frames the adapter refused, in id order, waiting for update.
		/// </summary>
		public global::haxe.root.Array<object> unsent;
		
		/// <summary>
		/// Id of sent[0], advanced by acknowledgements.
		/// </summary>
		public int sentId;
		
		public global::haxe.root.Array<object> sent;
		
		public global::draterex.Buffer accLast;
		
		/// <summary>
		/// Number of bytes of acc that hold message data; it is meaningful only while acc is
		/// non-null.
		/// </summary>
		public int accLength;
		
		public global::draterex.Buffer acc;
		
		/// <summary>
		/// Id for the next outgoing frame.
		/// </summary>
		public int idOut;
		
		/// <summary>
		/// Id of the next incoming frame that readData accepts in order.
		/// </summary>
		public int idIn;
		
		/// <summary>
		/// Clock time of the next hello, or -1 when none is due.
		/// </summary>
		public double hiTime;
		
		/// <summary>
		/// When set, the next hello or hello answer triggers one RTT packet.
		/// </summary>
		public bool shouldPing;
		
		public bool isConnecting;
		
		public double startTime;
		
		public double time;
		
		public int attNum;
		
		public int[] attList;
		
		public int att;
		
		public int mtt;
		
		/// <summary>
		/// Feeds update's silence threshold; it is -1 at construction.
		/// </summary>
		public int rtt;
		
		/// <summary>
		/// Together with url, the adapter address; for Steam links, url and port carry the two ID
		/// halves.
		/// </summary>
		public int port;
		
		public string url;
		
		public object socket;
		
		public int viewedPlayers;
		
		public string alias;
		
		/// <summary>
		/// Starts at -5; isServer compares it when Steam is absent.
		/// </summary>
		public int uid;
		
		/// <summary>
		/// Reflection setter for numeric values, chosen by the field hash. Int fields truncate the
		/// double by cast. Unknown hashes fall through to HxObject.
		/// </summary>
		public override double __hx_setField_f( string field, int hash, double value, bool handleProperties ) {
			switch (hash) {
				case 1064531265:{
					this.container = ((int) (value) );
					return value;
				}
				
				
				case 173655666:{
					this.remindTime = value;
					return value;
				}
				
				
				case 6850448:{
					this.receiveTime = value;
					return value;
				}
				
				
				case 142100091:{
					this.resend = ((int) (value) );
					return value;
				}
				
				
				case 1804653395:{
					this.sentId = ((int) (value) );
					return value;
				}
				
				
				case 1952702727:{
					this.accLength = ((int) (value) );
					return value;
				}
				
				
				case 929601395:{
					this.idOut = ((int) (value) );
					return value;
				}
				
				
				case 1169393824:{
					this.idIn = ((int) (value) );
					return value;
				}
				
				
				case 1107716014:{
					this.hiTime = value;
					return value;
				}
				
				
				case 99632527:{
					this.startTime = value;
					return value;
				}
				
				
				case 1291635725:{
					this.time = value;
					return value;
				}
				
				
				case 1610719397:{
					this.attNum = ((int) (value) );
					return value;
				}
				
				
				case 4849697:{
					this.att = ((int) (value) );
					return value;
				}
				
				
				case 5446445:{
					this.mtt = ((int) (value) );
					return value;
				}
				
				
				case 5695090:{
					this.rtt = ((int) (value) );
					return value;
				}
				
				
				case 1247576961:{
					this.port = ((int) (value) );
					return value;
				}
				
				
				case 642157491:{
					this.socket = value;
					return value;
				}
				
				
				case 1089801294:{
					this.viewedPlayers = ((int) (value) );
					return value;
				}
				
				
				case 5841808:{
					this.uid = ((int) (value) );
					return value;
				}
				
				
				default:{
					return base.__hx_setField_f(field, hash, value, handleProperties);
				}
				
			}
			
		}
		
		
		/// <summary>
		/// General reflection setter that converts with the haxe Runtime helpers. It also covers
		/// the string, bool, array, dictionary and buffer fields that the numeric setter lacks.
		/// </summary>
		public override object __hx_setField( string field, int hash, object value, bool handleProperties ) {
			switch (hash) {
				case 1386737295:{
					this.isDestroyed = global::haxe.lang.Runtime.toBool(value);
					return value;
				}
				
				
				case 1064531265:{
					this.container = global::haxe.lang.Runtime.toInt(value);
					return value;
				}
				
				
				case 2127278409:{
					this.unreadIds = ((global::haxe.root.Array<int>) (global::haxe.root.Array<object>.__hx_cast<int>(((global::haxe.root.Array) (value) ))) );
					return value;
				}
				
				
				case 1769755183:{
					this.unread = ((global::System.Collections.Generic.Dictionary<int, global::draterex.net.LinkRelPacket>) (value) );
					return value;
				}
				
				
				case 173655666:{
					this.remindTime = global::haxe.lang.Runtime.toDouble(value);
					return value;
				}
				
				
				case 75761605:{
					this.remind = global::haxe.lang.Runtime.toBool(value);
					return value;
				}
				
				
				case 6850448:{
					this.receiveTime = global::haxe.lang.Runtime.toDouble(value);
					return value;
				}
				
				
				case 142100091:{
					this.resend = global::haxe.lang.Runtime.toInt(value);
					return value;
				}
				
				
				case 1780847665:{
					this.unsent = ((global::haxe.root.Array<object>) (global::haxe.root.Array<object>.__hx_cast<object>(((global::haxe.root.Array) (value) ))) );
					return value;
				}
				
				
				case 1804653395:{
					this.sentId = global::haxe.lang.Runtime.toInt(value);
					return value;
				}
				
				
				case 1280347480:{
					this.sent = ((global::haxe.root.Array<object>) (global::haxe.root.Array<object>.__hx_cast<object>(((global::haxe.root.Array) (value) ))) );
					return value;
				}
				
				
				case 170417207:{
					this.accLast = ((global::draterex.Buffer) (value) );
					return value;
				}
				
				
				case 1952702727:{
					this.accLength = global::haxe.lang.Runtime.toInt(value);
					return value;
				}
				
				
				case 4845889:{
					this.acc = ((global::draterex.Buffer) (value) );
					return value;
				}
				
				
				case 929601395:{
					this.idOut = global::haxe.lang.Runtime.toInt(value);
					return value;
				}
				
				
				case 1169393824:{
					this.idIn = global::haxe.lang.Runtime.toInt(value);
					return value;
				}
				
				
				case 1107716014:{
					this.hiTime = global::haxe.lang.Runtime.toDouble(value);
					return value;
				}
				
				
				case 1501781061:{
					this.shouldPing = global::haxe.lang.Runtime.toBool(value);
					return value;
				}
				
				
				case 1194444738:{
					this.isConnecting = global::haxe.lang.Runtime.toBool(value);
					return value;
				}
				
				
				case 99632527:{
					this.startTime = global::haxe.lang.Runtime.toDouble(value);
					return value;
				}
				
				
				case 1291635725:{
					this.time = global::haxe.lang.Runtime.toDouble(value);
					return value;
				}
				
				
				case 1610719397:{
					this.attNum = global::haxe.lang.Runtime.toInt(value);
					return value;
				}
				
				
				case 537881887:{
					this.attList = ((int[]) (value) );
					return value;
				}
				
				
				case 4849697:{
					this.att = global::haxe.lang.Runtime.toInt(value);
					return value;
				}
				
				
				case 5446445:{
					this.mtt = global::haxe.lang.Runtime.toInt(value);
					return value;
				}
				
				
				case 5695090:{
					this.rtt = global::haxe.lang.Runtime.toInt(value);
					return value;
				}
				
				
				case 1247576961:{
					this.port = global::haxe.lang.Runtime.toInt(value);
					return value;
				}
				
				
				case 5843823:{
					this.url = global::haxe.lang.Runtime.toString(value);
					return value;
				}
				
				
				case 642157491:{
					this.socket = value;
					return value;
				}
				
				
				case 1089801294:{
					this.viewedPlayers = global::haxe.lang.Runtime.toInt(value);
					return value;
				}
				
				
				case 563171728:{
					this.alias = global::haxe.lang.Runtime.toString(value);
					return value;
				}
				
				
				case 5841808:{
					this.uid = global::haxe.lang.Runtime.toInt(value);
					return value;
				}
				
				
				default:{
					return base.__hx_setField(field, hash, value, handleProperties);
				}
				
			}
			
		}
		
		
		/// <summary>
		/// Method hashes return a Closure bound to this link, the isServer hash returns the
		/// computed value, and field hashes return the field itself.
		/// </summary>
		public override object __hx_getField( string field, int hash, bool throwErrors, bool isCheck, bool handleProperties ) {
			switch (hash) {
				case 1217091629:{
					return new global::haxe.lang.Closure(this, "print", 1217091629);
				}
				
				
				case 1280347464:{
					return new global::haxe.lang.Closure(this, "send", 1280347464);
				}
				
				
				case 681278848:{
					return new global::haxe.lang.Closure(this, "sendRaw", 681278848);
				}
				
				
				case 117802505:{
					return new global::haxe.lang.Closure(this, "update", 117802505);
				}
				
				
				case 939361192:{
					return new global::haxe.lang.Closure(this, "handle", 939361192);
				}
				
				
				case 23530:{
					return new global::haxe.lang.Closure(this, "is", 23530);
				}
				
				
				case 1784361120:{
					return new global::haxe.lang.Closure(this, "readData", 1784361120);
				}
				
				
				case 612773114:{
					return new global::haxe.lang.Closure(this, "destroy", 612773114);
				}
				
				
				case 2075826774:{
					return new global::haxe.lang.Closure(this, "get_isServer", 2075826774);
				}
				
				
				case 1184949837:{
					return this.isServer;
				}
				
				
				case 654813744:{
					return new global::haxe.lang.Closure(this, "toSteamID", 654813744);
				}
				
				
				case 1386737295:{
					return this.isDestroyed;
				}
				
				
				case 1064531265:{
					return this.container;
				}
				
				
				case 2127278409:{
					return this.unreadIds;
				}
				
				
				case 1769755183:{
					return this.unread;
				}
				
				
				case 173655666:{
					return this.remindTime;
				}
				
				
				case 75761605:{
					return this.remind;
				}
				
				
				case 6850448:{
					return this.receiveTime;
				}
				
				
				case 142100091:{
					return this.resend;
				}
				
				
				case 1780847665:{
					return this.unsent;
				}
				
				
				case 1804653395:{
					return this.sentId;
				}
				
				
				case 1280347480:{
					return this.sent;
				}
				
				
				case 170417207:{
					return this.accLast;
				}
				
				
				case 1952702727:{
					return this.accLength;
				}
				
				
				case 4845889:{
					return this.acc;
				}
				
				
				case 929601395:{
					return this.idOut;
				}
				
				
				case 1169393824:{
					return this.idIn;
				}
				
				
				case 1107716014:{
					return this.hiTime;
				}
				
				
				case 1501781061:{
					return this.shouldPing;
				}
				
				
				case 1194444738:{
					return this.isConnecting;
				}
				
				
				case 99632527:{
					return this.startTime;
				}
				
				
				case 1291635725:{
					return this.time;
				}
				
				
				case 1610719397:{
					return this.attNum;
				}
				
				
				case 537881887:{
					return this.attList;
				}
				
				
				case 4849697:{
					return this.att;
				}
				
				
				case 5446445:{
					return this.mtt;
				}
				
				
				case 5695090:{
					return this.rtt;
				}
				
				
				case 1247576961:{
					return this.port;
				}
				
				
				case 5843823:{
					return this.url;
				}
				
				
				case 642157491:{
					return this.socket;
				}
				
				
				case 1089801294:{
					return this.viewedPlayers;
				}
				
				
				case 563171728:{
					return this.alias;
				}
				
				
				case 5841808:{
					return this.uid;
				}
				
				
				default:{
					return base.__hx_getField(field, hash, throwErrors, isCheck, handleProperties);
				}
				
			}
			
		}
		
		
		/// <summary>
		/// Numeric reflection getter; int fields are widened to double.
		/// </summary>
		public override double __hx_getField_f( string field, int hash, bool throwErrors, bool handleProperties ) {
			switch (hash) {
				case 1064531265:{
					return ((double) (this.container) );
				}
				
				
				case 173655666:{
					return this.remindTime;
				}
				
				
				case 6850448:{
					return this.receiveTime;
				}
				
				
				case 142100091:{
					return ((double) (this.resend) );
				}
				
				
				case 1804653395:{
					return ((double) (this.sentId) );
				}
				
				
				case 1952702727:{
					return ((double) (this.accLength) );
				}
				
				
				case 929601395:{
					return ((double) (this.idOut) );
				}
				
				
				case 1169393824:{
					return ((double) (this.idIn) );
				}
				
				
				case 1107716014:{
					return this.hiTime;
				}
				
				
				case 99632527:{
					return this.startTime;
				}
				
				
				case 1291635725:{
					return this.time;
				}
				
				
				case 1610719397:{
					return ((double) (this.attNum) );
				}
				
				
				case 4849697:{
					return ((double) (this.att) );
				}
				
				
				case 5446445:{
					return ((double) (this.mtt) );
				}
				
				
				case 5695090:{
					return ((double) (this.rtt) );
				}
				
				
				case 1247576961:{
					return ((double) (this.port) );
				}
				
				
				case 642157491:{
					return global::haxe.lang.Runtime.toDouble(this.socket);
				}
				
				
				case 1089801294:{
					return ((double) (this.viewedPlayers) );
				}
				
				
				case 5841808:{
					return ((double) (this.uid) );
				}
				
				
				default:{
					return base.__hx_getField_f(field, hash, throwErrors, handleProperties);
				}
				
			}
			
		}
		
		
		/// <summary>
		/// Dynamic call by hash, with positional arguments in dynargs. destroy and update return
		/// null. destroy here takes its tell flag from dynargs[0], and send and sendRaw take an
		/// optional size from dynargs[1].
		/// </summary>
		public override object __hx_invokeField( string field, int hash, global::haxe.root.Array dynargs ) {
			switch (hash) {
				case 1217091629:{
					return this.print();
				}
				
				
				case 1280347464:{
					return this.send(((global::draterex.Buffer) (dynargs[0]) ), global::haxe.lang.Null<object>.ofDynamic<int>(dynargs[1]));
				}
				
				
				case 681278848:{
					return this.sendRaw(((global::draterex.Buffer) (dynargs[0]) ), global::haxe.lang.Null<object>.ofDynamic<int>(dynargs[1]));
				}
				
				
				case 117802505:{
					this.update();
					break;
				}
				
				
				case 939361192:{
					return this.handle(((global::draterex.Buffer) (dynargs[0]) ), global::haxe.lang.Runtime.toInt(dynargs[1]));
				}
				
				
				case 23530:{
					return this.@is(((object) (dynargs[0]) ), global::haxe.lang.Runtime.toString(dynargs[1]), global::haxe.lang.Runtime.toInt(dynargs[2]));
				}
				
				
				case 1784361120:{
					return this.readData(((global::draterex.Buffer) (dynargs[0]) ), global::haxe.lang.Runtime.toInt(dynargs[1]), ((global::draterex.net.LinkRelPacket) (dynargs[2]) ));
				}
				
				
				case 612773114:{
					this.destroy(global::haxe.lang.Runtime.toBool(dynargs[0]));
					break;
				}
				
				
				case 2075826774:{
					return this.isServer;
				}
				
				
				case 654813744:{
					return this.toSteamID();
				}
				
				
				default:{
					return base.__hx_invokeField(field, hash, dynargs);
				}
				
			}
			
			return default(object);
		}
		
		
		/// <summary>
		/// Lists the reflectable names, including the computed isServer, before the base class adds
		/// its own.
		/// </summary>
		public override void __hx_getFields( global::haxe.root.Array<object> baseArr ) {
			baseArr.push("isServer");
			baseArr.push("isDestroyed");
			baseArr.push("container");
			baseArr.push("unreadIds");
			baseArr.push("unread");
			baseArr.push("remindTime");
			baseArr.push("remind");
			baseArr.push("receiveTime");
			baseArr.push("resend");
			baseArr.push("unsent");
			baseArr.push("sentId");
			baseArr.push("sent");
			baseArr.push("accLast");
			baseArr.push("accLength");
			baseArr.push("acc");
			baseArr.push("idOut");
			baseArr.push("idIn");
			baseArr.push("hiTime");
			baseArr.push("shouldPing");
			baseArr.push("isConnecting");
			baseArr.push("startTime");
			baseArr.push("time");
			baseArr.push("attNum");
			baseArr.push("attList");
			baseArr.push("att");
			baseArr.push("mtt");
			baseArr.push("rtt");
			baseArr.push("port");
			baseArr.push("url");
			baseArr.push("socket");
			baseArr.push("viewedPlayers");
			baseArr.push("alias");
			baseArr.push("uid");
			base.__hx_getFields(baseArr);
		}
		
		
		/// <summary>
		/// Sets ATT_MAX and the CTR_ container codes before any link is built, since every
		/// constructor sizes attList from ATT_MAX.
		/// </summary>
		static NetLink() {
			global::draterex.net.NetLink.ATT_MAX = ((int) (10) );
			global::draterex.net.NetLink.CTR_NONE = 0;
			global::draterex.net.NetLink.CTR_CURRENT = 1;
			global::draterex.net.NetLink.CTR_HUB = 2;
			global::draterex.net.NetLink.CTR_PRE = 3;
		}
		
	}
}
