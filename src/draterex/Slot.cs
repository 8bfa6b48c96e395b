/*
 * Maps slot indexes onto Player.list, whose entries are a Player or null for an empty slot, and
 * treats a player as local when its uid equals MP.uid and remote otherwise. The count and find
 * methods scan the list from slot 0. Each find method that takes an index returns the slot of the
 * index-th match, counting from zero, or -1 if there is none. Slot changes branch on
 * NetCore.isOnline and Status.isServer: the server edits the list and broadcasts with Link.send, a
 * client only sends a request to NetCore.serverLink, and offline play edits the list directly.
 * Status, defined below, derives session state from the network and flow layers.
 */
using draterex;
using HaxeRuntime;
using System;
using System.Collections.Generic;
using System.Linq;
using haxe.lang;
using haxe.root;
using draterex.core;
using draterex.input;
using Steamworks;


namespace draterex{
	public class Slot : haxe.lang.HxObject{
		public Slot(haxe.lang.EmptyObject empty){
		}
		
		public Slot(){
			draterex.Slot.__hx_ctor_dp_Slot(this);
		}

		
		public static void __hx_ctor_dp_Slot(draterex.Slot __hx_this)
		{
		}

		
		/// <summary>
		/// Counts every slot, empty ones included, so it matches Status.players.
		/// </summary>
		public static int countTotal(){
			return Player.list.length;
		}

		
		/// <summary>
		/// Counts occupied slots only. Example: for [A uid 5, null, B uid 7, C uid 5] it returns 3.
		/// </summary>
		public static int countActive(){
			int numActive = 0;
			{
				Array<object> array = Player.list;
				{
					global::haxe.root.Array<object> _g_array = array;
					object _g_arrayIterator = new haxe.root._Array.ArrayIterator<object>(_g_array);
					
					while (global::haxe.lang.Runtime.toBool(global::haxe.lang.Runtime.callField(_g_arrayIterator, "hasNext", 407283053, default(global::haxe.root.Array))))
					{
						draterex.Player p = ((draterex.Player) (((draterex.Player) (global::haxe.lang.Runtime.callField(_g_arrayIterator, "next", 1224901875, default(global::haxe.root.Array)))) ));
						
						if (!(p == default(draterex.Player)))
						{
							numActive++;
						}
					}
				}
			}
			return numActive;
		}

		
		/// <summary>
		/// Counts occupied slots whose uid is MP.uid; with MP.uid 5 the example list [A 5, null, B
		/// 7, C 5] gives 2.
		/// </summary>
		public static int countLocal(){
			int localUID = MP.uid;
			int numLocal = 0;
			{
				Array<object> array = Player.list;
				{
					global::haxe.root.Array<object> _g_array = array;
					object _g_arrayIterator = new haxe.root._Array.ArrayIterator<object>(_g_array);
					
					while (global::haxe.lang.Runtime.toBool(global::haxe.lang.Runtime.callField(_g_arrayIterator, "hasNext", 407283053, default(global::haxe.root.Array))))
					{
						draterex.Player p = ((draterex.Player) (((draterex.Player) (global::haxe.lang.Runtime.callField(_g_arrayIterator, "next", 1224901875, default(global::haxe.root.Array)))) ));
						
						if (! ( p == default(draterex.Player) )&& p.uid == localUID)
						{
							numLocal++;
						}
					}
				}
			}
			return numLocal;
		}

		
		/// <summary>
		/// Same scan as countLocal with the uid test inverted. Empty slots count as neither, so
		/// countLocal plus countRemote equals countActive; the example list gives 1.
		/// </summary>
		public static int countRemote(){
			int localUID = MP.uid;
			int numRemote = 0;
			{
				Array<object> array = Player.list;
				{
					global::haxe.root.Array<object> _g_array = array;
					object _g_arrayIterator = new haxe.root._Array.ArrayIterator<object>(_g_array);
					
					while (global::haxe.lang.Runtime.toBool(global::haxe.lang.Runtime.callField(_g_arrayIterator, "hasNext", 407283053, default(global::haxe.root.Array))))
					{
						draterex.Player p = ((draterex.Player) (((draterex.Player) (global::haxe.lang.Runtime.callField(_g_arrayIterator, "next", 1224901875, default(global::haxe.root.Array)))) ));
						
						if (! ( p == default(draterex.Player) )&& p.uid != localUID)
						{
							numRemote++;
						}
					}
				}
			}
			return numRemote;
		}

		
		/// <summary>
		/// While no flow is running, every local player is treated as viewed and this falls back to
		/// countLocal; during a flow it counts the players flagged isViewed.
		/// </summary>
		public static int countViewed(){
			if (! draterex.Flow.isActive)
			{
				return draterex.Slot.countLocal();
			}
			int numViewed = 0;
			{
				Array<object> array = Player.list;
				{
					global::haxe.root.Array<object> _g_array = array;
					object _g_arrayIterator = new haxe.root._Array.ArrayIterator<object>(_g_array);
					
					while (global::haxe.lang.Runtime.toBool(global::haxe.lang.Runtime.callField(_g_arrayIterator, "hasNext", 407283053, default(global::haxe.root.Array))))
					{
						draterex.Player p = ((draterex.Player) (((draterex.Player) (global::haxe.lang.Runtime.callField(_g_arrayIterator, "next", 1224901875, default(global::haxe.root.Array)))) ));
						
						if (! ( p == default(draterex.Player) )&& p.isViewed)
						{
							numViewed++;
						}
					}
				}
			}
			return numViewed;
		}

		
		/// <summary>
		/// Counts occupied slots held by one uid; drop uses it to tell whether a peer is leaving
		/// its last slot.
		/// </summary>
		public static int countUID(int uid){
			int count = 0;
			{
				Array<object> array = Player.list;
				{
					global::haxe.root.Array<object> _g_array = array;
					object _g_arrayIterator = new haxe.root._Array.ArrayIterator<object>(_g_array);
					
					while (global::haxe.lang.Runtime.toBool(global::haxe.lang.Runtime.callField(_g_arrayIterator, "hasNext", 407283053, default(global::haxe.root.Array))))
					{
						draterex.Player p = ((draterex.Player) (((draterex.Player) (global::haxe.lang.Runtime.callField(_g_arrayIterator, "next", 1224901875, default(global::haxe.root.Array)))) ));
						
						if (! ( p == default(draterex.Player) )&& p.uid == uid)
						{
							count++;
						}
					}
				}
			}
			return count;
		}

		
		/// <summary>
		/// Counts distinct uids among occupied slots. For each player, the inner loop looks back
		/// for an earlier occupied slot with the same uid; if nothing breaks the loop, j ends equal
		/// to i and the player is the first of its uid. The example list [5, null, 7, 5] gives 2.
		/// Work grows with the square of the list length.
		/// </summary>
		public static int countSources(){
			Array<object> array = Player.list;
			int l = array.length;
			int i = 0;
			int j = 0;
			int count = 0;
			for (i = 0; i < l; i++)
			{
				draterex.Player p = ((draterex.Player) (((draterex.Player) (array[i])) ));
				if (! ( p == default(draterex.Player) ))
				{
					int uid = p.uid;
					for (j = 0; j < i; j++)
					{
						draterex.Player p1 = ((draterex.Player) (((draterex.Player) (array[j])) ));
						if (!( p1 == default(draterex.Player) )&& p1.uid == uid)
						{
							break;
						}
					}
					// For the first occupied slot the look-back finds nothing, so it always
					// counts; for slot 0 the inner loop never runs and j stays 0.
					if (j >= i)
					{
						count++;
					}
				}
			}
			return count;
		}

		
		/// <summary>
		/// Slot of the first occupied entry, or -1 when every slot is empty.
		/// </summary>
		public static int findActive(){
			return draterex.Slot.findActive(0);
		}

		
		/// <summary>
		/// count starts at index and drops by one per match, and the match that takes it to -1 is
		/// returned. Example: index 1 over [A, null, B] sets count to 0 at slot 0 and to -1 at slot
		/// 2, so it returns 2. A negative index returns -1 at once.
		/// </summary>
		public static int findActive(int index){
			Array<object> array = Player.list;
			if (index < 0)
			{
				return -1;
			}
			int count = index;
			int l = array.length;
			{
				int _g_current = 0;
				while (((int) (_g_current) ) < l)
				{
					int i = _g_current++;
					
					draterex.Player p = ((draterex.Player) (((draterex.Player) (array[i])) ));
					
					if (!( p == default(draterex.Player) ))
					{
						if (( count = ((int) (((int)(count) ) - 1) ) ) == -1)
						{
							return i;
						}
					}
				}
			}
			
			return -1;
		}

		
		public static int findLocal(){
			return draterex.Slot.findLocal(0);
		}

		
		/// <summary>
		/// Same countdown as findActive, restricted to slots held by the local uid; findLocal(0)
		/// gives the first local player's slot.
		/// </summary>
		public static int findLocal(int index){
			int localUID = MP.uid;
			Array<object> array = Player.list;
			if (index < 0)
			{
				return -1;
			}
			int count = index;
			int l = array.length;
			{
				int _g_current = 0;
				while (((int) (_g_current) ) < l)
				{
					int i = _g_current++;
					
					draterex.Player p = ((draterex.Player) (((draterex.Player) (array[i])) ));
					
					if (! ( p == default(draterex.Player) ) && p.uid == localUID)
					{
						if (( count = ((int) (((int)(count) ) - 1) ) ) == -1)
						{
							return i;
						}
					}
				}
			}
			
			return -1;
		}

		
		public static int findRemote(){
			return draterex.Slot.findRemote(0);
		}

		
		/// <summary>
		/// Same countdown, restricted to occupied slots whose uid differs from MP.uid.
		/// </summary>
		public static int findRemote(int index){
			int local_uid = MP.uid;
			Array<object> list = Player.list;
			if (index < 0)
			{
				return -1;
			}
			int count = index;
			int l = list.length;
			{
				int i = 0;
				
				while (i < l)
				{
					int index1 = i++;
					
					draterex.Player p = ((draterex.Player) (((draterex.Player) (list[index1])) ));
					
					if (! ( p == default(draterex.Player) ) && p.uid != local_uid)
					{
						
						if (( count = ((int) (((int)(count) ) - 1) ) ) == -1)
						{
							return index1;
						}
					}
				}
			}
			
			return -1;
		}

		
		public static int findViewed(){
			return draterex.Slot.findViewed(0);
		}

		
		/// <summary>
		/// Outside a flow this answers without reading the list: index 0 gives slot 0 and any other
		/// index gives -1, even when slot 0 is empty. During a flow it counts down over players
		/// flagged isViewed.
		/// </summary>
		public static int findViewed(int index){
			if (! draterex.Flow.isActive)
			{
				if (index == 0)
				{
					return 0;
				}
				return -1;
			}
			Array<object> array = Player.list;
			if (index < 0)
			{
				return -1;
			}
			int count = index;
			int l = array.length;
			{
				int _g_current = 0;
				while (((int) (_g_current) ) < l)
				{
					int i = _g_current++;
					
					draterex.Player p = ((draterex.Player) (((draterex.Player) (array[i])) ));
					
					
					
					if (! ( p == default(draterex.Player) ) && p.isViewed)
					{
						if (( count = ((int) (((int)(count) ) - 1) ) ) == -1)
						{
							return i;
						}
					}
				}
			}
			
			return -1;
		}

		
		public static int findUID(int uid){
			return draterex.Slot.findUID(uid, 0);
		}

		
		/// <summary>
		/// Unlike the other finders, this one does not check index early. A negative index steps
		/// further below -1 at each match, never equals -1, and so the method ends with -1 after
		/// the scan.
		/// </summary>
		public static int findUID(int uid, int index){
			Array<object> array = Player.list;
			int l = array.length;
			{
				int index1 = 0;
				
				while (index1 < l)
				{
					int index2 = index1++;
					
					draterex.Player p = ((draterex.Player) (((draterex.Player) (array[index2])) ));
					
					if (! ( p == default(draterex.Player) ) && p.uid == uid)
					{
						if (( index = ((int) (((int)(index) ) - 1) ) ) == -1)
						{
							return index2;
						}
					}
				}
			}
			
			return -1;
		}

		
		public static int findSource(){
			return draterex.Slot.findSource(0);
		}

		
		/// <summary>
		/// Walks distinct uids in slot order, using the same first-occurrence test as countSources,
		/// and returns the uid of the index-th one rather than its slot. It returns 0, not -1, when
		/// there are fewer sources. For [5, null, 7, 5] it gives 5 for index 0, 7 for index 1 and 0
		/// for index 2.
		/// </summary>
		public static int findSource(int index){
			Array<object> array = Player.list;
			int l = array.length;
			int i = 0;
			int j = 0;
			for (i = 0; i < l; i++)
			{
				draterex.Player p = ((draterex.Player) (((draterex.Player) (array[i])) ));
				
				if (!(p == default(draterex.Player)))
				{
					int uid = p.uid;
					for (j = 0; j < i; j++)
					{
						draterex.Player p1 = ((draterex.Player) (((draterex.Player) (array[j])) ));
						
						if (! ( p1 == default(draterex.Player)) && p1.uid == uid)
						{
							break;
						}
					}
					if (j >= i)
					{
						
						if (( index = ((int) (((int)(index) ) - 1) ) ) == -1)
						{
							return uid;
						}
					}
				}
			}
			return 0;
		}

		
		/// <summary>
		/// This and the other per-slot accessors index Player.list with slot directly, so callers
		/// must pass an index inside the list.
		/// </summary>
		public static bool isEmpty(int slot){
			draterex.Player p = ((draterex.Player) (((draterex.Player) (Player.list[slot])) ));
			return p == default(draterex.Player);
		}

		
		public static bool isActive(int slot){
			draterex.Player p = ((draterex.Player) (((draterex.Player) (Player.list[slot])) ));
			return ! ( p == default(draterex.Player) );
		}

		
		/// <summary>
		/// isLocal and isRemote are both false for an empty slot.
		/// </summary>
		public static bool isLocal(int slot){
			draterex.Player p = ((draterex.Player) (((draterex.Player) (Player.list[slot])) ));
			return p != default(draterex.Player)&& p.uid == MP.uid;
		}

		
		public static bool isRemote(int slot){
			draterex.Player p = ((draterex.Player) (((draterex.Player) (Player.list[slot])) ));
			return p != default(draterex.Player)&& p.uid != MP.uid;
		}

		
		public static bool isViewed(int slot){
			draterex.Player p = ((draterex.Player) (((draterex.Player) (Player.list[slot])) ));
			return p != default(draterex.Player)&& p.isViewed;
		}

		
		/// <summary>
		/// When this peer is the server, a slot belongs to the server exactly when the local uid
		/// holds it. A client looks up the slot's uid in Link.map and uses that link's isServer
		/// flag. A uid with no link is compared with the server link's uid instead.
		/// </summary>
		public static bool isServer(int slot){
			draterex.Player p = ((draterex.Player) (((draterex.Player) (Player.list[slot])) ));
			if (p != default(draterex.Player))
			{
				if (draterex.Status.isServer)
				{
					return p.uid == MP.uid;
				}
				else
				{
					draterex.net.NetLink link = draterex.collections._Dictionary.Dictionary_Impl_.nget<int, draterex.net.NetLink>(draterex.Link.map, p.uid);
					if (link == default(draterex.net.NetLink))
					{
						return p.uid == draterex.net.NetCore.serverLink.uid;
					}
					return link.isServer;
				}
			}
			return false;
		}

		
		/// <summary>
		/// An empty slot gives an empty string, not null.
		/// </summary>
		public static string getAlias(int slot){
			draterex.Player p = ((draterex.Player) (((draterex.Player) (Player.list[slot])) ));
			if (p != default(draterex.Player))
			{
				return p.alias;
			}
			return string.Empty;
		}

		
		public static bool setAlias(int slot, string alias){
			draterex.Player p = ((draterex.Player) (((draterex.Player) (Player.list[slot])) ));
			if (!(p == default(draterex.Player))&& ! ( string.Equals(p.alias, alias) ))
			{
				p.alias = alias;
				bool _g = draterex.net.NetCore.isOnline;
				if (_g)
				{
					if (p.uid == MP.uid)
					{
						draterex.Buffer b = draterex.core.MpTools.@out;
						draterex.net._Packet.Packet_Impl_._slot_alias(b, slot, alias);
						draterex.Link.send(b);
					}
				}
				return true;
			}
			return false;
		}

		
		/// <summary>
		/// Returns 0 for an empty slot.
		/// </summary>
		public static int getUID(int slot){
			draterex.Player p = ((draterex.Player) (((draterex.Player) (Player.list[slot])) ));
			if (p != default(draterex.Player))
			{
				return p.uid;
			}
			return 0;
		}

		
		/// <summary>
		/// Round-trip time from the NetLink for the slot's uid. It is 0 for an empty slot, a local
		/// player or a uid with no link; getMTT and getATT follow the same rules for their own link
		/// fields.
		/// </summary>
		public static int getRTT(int slot){
			draterex.Player p = ((draterex.Player) (((draterex.Player) (Player.list[slot])) ));
			bool valid = p != default(draterex.Player);
			if (valid)
			{
				if (p.uid != MP.uid)
				{
					draterex.net.NetLink link = draterex.collections._Dictionary.Dictionary_Impl_.nget<int, draterex.net.NetLink>(draterex.Link.map, p.uid);
					if (link != default(draterex.net.NetLink))
					{
						return link.rtt;
					}
				}
			}
			return 0;
		}

		
		public static int getMTT(int slot){
			draterex.Player p = ((draterex.Player) (((draterex.Player) (Player.list[slot])) ));
			bool valid = p != default(draterex.Player);
			if (valid)
			{
				if (p.uid != MP.uid)
				{
					draterex.net.NetLink link = draterex.collections._Dictionary.Dictionary_Impl_.nget<int, draterex.net.NetLink>(draterex.Link.map, p.uid);
					if (link != default(draterex.net.NetLink))
					{
						return link.mtt;
					}
				}
			}
			return 0;
		}

		
		public static int getATT(int slot){
			draterex.Player p = ((draterex.Player) (((draterex.Player) (Player.list[slot])) ));
			bool valid = p != default(draterex.Player);
			if (valid)
			{
				if (p.uid != MP.uid)
				{
					draterex.net.NetLink link = draterex.collections._Dictionary.Dictionary_Impl_.nget<int, draterex.net.NetLink>(draterex.Link.map, p.uid);
					if (link != default(draterex.net.NetLink))
					{
						return link.att;
					}
				}
			}
			return 0;
		}

		
		/// <summary>
		/// The local player maps to Steam.localUser and a remote player maps through its NetLink.
		/// An empty slot, or a remote uid with no link, yields CSteamID 0.
		/// </summary>
		public static CSteamID getSteamID(int slot){
			draterex.Player p = ((draterex.Player) (((draterex.Player) (Player.list[slot])) ));
			if (p != default(draterex.Player))
			{
				if (p.uid != MP.uid)
				{
					draterex.net.NetLink link = draterex.collections._Dictionary.Dictionary_Impl_.nget<int, draterex.net.NetLink>(draterex.Link.map, p.uid);
					if (link != default(draterex.net.NetLink))
					{
						return link.toSteamID();
					}
				}
				else
				{
					return draterex.steam.Steam.localUser;
				}
			}
			return new CSteamID(0ul);
		}

		
		/// <summary>
		/// Only the server can drop a slot; clients and empty slots get false. Status.isServer is
		/// also true offline, so offline the slot is simply released.
		/// </summary>
		public static bool drop(int slot){
			draterex.Player p = ((draterex.Player) (((draterex.Player) (Player.list[slot])) ));
			if (p == default(draterex.Player))
			{
				return false;
			}
			if (draterex.Status.isServer)
			{
				int tuid = p.uid;
				if (p.uid != MP.uid)
				{
					// countUID runs before release, so a count of 1 means this is the uid's last
					// slot. The whole peer is then disconnected, not just one of its players.
					if (draterex.Slot.countUID(tuid) == 1)
					{
						draterex.Buffer b = draterex.core.MpTools.@out;
						draterex.net.NetLink l = draterex.collections._Dictionary.Dictionary_Impl_.nget<int, draterex.net.NetLink>(draterex.Link.map, tuid);
						
						if (l != default(draterex.net.NetLink))
						{
							// The departure callback runs before the link is closed and removed.
							if (Lobby.onDeparture!=null)
							{
								Lobby.onDeparture(tuid);
							}
							// @out is shared, so each message rewinds it to position 0 before
							// writing. A two-byte message goes to the departing link only. The
							// link is then destroyed and removed from both Link.list and Link.map,
							// so later lookups miss it.
							b.position = 0;
							b.writeByteUnsigned(229);
							b.writeByteUnsigned(236);
							l.send(b);
							l.destroy(false);
							haxe.root.Array<object> o = draterex.Link.list;
							o.@remove(l);
							draterex.Link.map.Remove(l.uid);

						}
						// A second message carrying the departing uid goes to all remaining links,
						// whether or not a link was found above.
						b.position = 0;
						b.writeByteUnsigned(245);
						b.writeIntSigned(tuid);
						draterex.Link.send(b);
					}
				}
                // Runs for local and remote players alike; online, release also broadcasts the
                // freed slot.
                draterex.Slot.release(slot);
				return true;
			}
			return false;
		}

		
		/// <summary>
		/// Online on the server, the local uid takes the slot even if someone holds it: release
		/// runs first, destroying the old player and broadcasting its release before the update. A
		/// client only sends a two-byte request to the server and leaves Player.list unchanged
		/// here. Offline, an occupied slot is left as it is.
		/// </summary>
		public static void occupy(int slot){
			draterex.Player p = null;
			{
				bool _g = draterex.net.NetCore.isOnline;
				if (_g)
				{
					draterex.Buffer b = draterex.core.MpTools.@out;
					if (draterex.Status.isServer)
					{
						if (!( draterex.Slot.isEmpty(slot) ))
						{
							draterex.Slot.release(slot);
						}
						p = new draterex.Player();
						p.uid = MP.uid;
						Player.list[slot] = p;
						if (Player.onChange!=null)
						{
							Player.onChange(slot);
						}
						draterex.net._Packet.Packet_Impl_._slot_update(b, slot);
						draterex.Link.send(b);
					}
					else
					{
						b.position = 0;
						b.writeByteUnsigned(200);
						// The slot index is written as a single unsigned byte.
						b.writeByteUnsigned(slot);
						draterex.net.NetCore.serverLink.send(b);
					}
				}
				else
				{
					p = ((draterex.Player) (((draterex.Player) (Player.list[slot])) ));
					if (p == default(draterex.Player))
					{
						p = new draterex.Player();
						p.uid = MP.uid;
						Player.list[slot] = p;

						if (Player.onChange!=null)
						{
							Player.onChange(slot);
						}
					}
				}
			}
		}

		
		/// <summary>
		/// The server and offline paths destroy the Player, null the entry and fire
		/// Player.onChange; the server then broadcasts the release. A client sends a release
		/// request to the server, or nothing when there is no server link, and changes nothing
		/// locally. Releasing an empty slot on the server does nothing.
		/// </summary>
		public static void release(int slot){
			draterex.Player p= null;
			{
				bool _g = draterex.net.NetCore.isOnline;
				
				if (_g)
				{
					draterex.Buffer b = draterex.core.MpTools.@out;
					if (draterex.Status.isServer)
					{
						p = ((draterex.Player) (((draterex.Player) (Player.list[slot])) ));
						if (!(p == default(draterex.Player)))
						{
							p.destroy();
							Player.list[slot] = null;
							if (Player.onChange!=null)
							{
								Player.onChange(slot);
							}
							draterex.net._Packet.Packet_Impl_._slot_release(b, slot);
							draterex.Link.send(b);
						}
					}
					else
					{
						draterex.net._Packet.Packet_Impl_._slot_release(b, slot);
						draterex.net.NetLink p1 = draterex.net.NetCore.serverLink;
						if (p1 != default(draterex.net.NetLink))
						{
							p1.send(b);
						}
					}
				}
				else
				{
					p = ((draterex.Player) (((draterex.Player) (Player.list[slot])) ));
					if (p != default(draterex.Player))
					{
						p.destroy();
						Player.list[slot] = null;
						if (Player.onChange!=null)
						{
							Player.onChange(slot);
						}
					}
				}
			}
		}

		
		public static bool swap(int from, int to){
			if (from < 0 || from > Player.list.length)
			{
				return false;
			}
			if (to < 0 || to > Player.list.length)
			{
				return false;
			}
			// Moving a slot onto itself returns true with no message and no callback.
			if (from == to)
			{
				return true;
			}
			draterex.Player p=null;
			{
				bool _g = draterex.net.NetCore.isOnline;
				// Online, the same three-byte message is built for both roles. The server
				// broadcasts it and then swaps locally, while a client sends it to the server and
				// returns before touching the list.
				if (_g)
				{
					draterex.Buffer b = draterex.core.MpTools.@out;
					b.position = 0;
					b.writeByteUnsigned(205);
					b.writeByteUnsigned(from);
					b.writeByteUnsigned(to);
					if (draterex.Status.isServer)
					{
						draterex.Link.send(b);
					}
					else
					{
						draterex.net.NetLink p1 = draterex.net.NetCore.serverLink;
						if (p1 != default(draterex.net.NetLink))
						{
							p1.send(b);
						}
						return true;
					}
				}
			}
			{
				// Three-step exchange through p. Empty slots swap like any other, and
				// Player.onSwap fires after the list has changed.
				haxe.root.Array<object> array = Player.list;
				p = ((draterex.Player) (((draterex.Player) (array[from])) ));
				array[from] = ((draterex.Player) (((draterex.Player) (array[to])) ));
				array[to] = ((draterex.Player) (((draterex.Player) (p)) ));
			}
			if (draterex.Player.onSwap!=null)
			{
				draterex.Player.onSwap(from, to);
			}
			return true;
		}

		
		public static draterex.input.Scheme getScheme(int slot){
			draterex.Player p = ((draterex.Player) (((draterex.Player) (Player.list[slot])) ));
			if (p != default(draterex.Player))
			{
				return p.scheme;
			}
			return null;
		}

		
		/// <summary>
		/// Only a slot held by the local uid can take a scheme; remote or empty slots return false,
		/// and setGamepad applies the same rule.
		/// </summary>
		public static bool setScheme(int slot, draterex.input.Scheme scheme){
			draterex.Player p = ((draterex.Player) (((draterex.Player) (Player.list[slot])) ));
			if (!(p == default(draterex.Player))&& p.uid == MP.uid)
			{
				p.scheme = scheme;
				return true;
			}
			return false;
		}

		
		/// <summary>
		/// Resolves a button name through Button.map to an int key. A local player with a scheme
		/// gets that scheme's node. Empty, remote or scheme-less slots fall back to the shared
		/// Button.nodes entry, and unknown names return null.
		/// </summary>
		public static draterex.input.ast.InNode getButtonNode(int slot, string button){
			draterex.Player p = ((draterex.Player) (((draterex.Player) (Player.list[slot])) ));
			if (draterex.input.Button.map.ContainsKey(button))
			{
				draterex.type.InputMap<int> this1 = draterex.input.Button.map;
				int key = this1[button];
				if ((! ( p == default(draterex.Player) ) && p.uid == draterex.MP.uid)&& ! ( p.scheme == default(draterex.input.Scheme) ))
				{
					return ((draterex.input.ast.InNode) (((draterex.input.ast.InNode) (p.scheme.buttons[key] )) ));
				}
				else
				{
					return ((draterex.input.ast.InNode) (((draterex.input.ast.InNode) (draterex.input.Button.nodes[key])) ));
				}
			}
			return null;
		}

		
		public static int getStateCount(int slot){
			draterex.Player p = ((draterex.Player) (((draterex.Player) (Player.list[slot])) ));
			if (p != default(draterex.Player))
			{
				return p.states.length;
			}
			return 0;
		}

		
		public static draterex.input.State getState(int slot, int index){
			draterex.Player p = ((draterex.Player) (((draterex.Player) (Player.list[slot])) ));
			// Returns the default State for an empty slot, or for an index outside 0 to
			// states.length-1.
			if (p != default(draterex.Player)&& index >= 0)
			{
				haxe.root.Array<object> array = p.states;
				if (index < array.length)
				{
					return ((draterex.input.State) (((draterex.input.State) (array[index])) ));
				}
			}
			return default(draterex.input.State);
		}

		
		public static int getSeed(int slot){
			draterex.Player p = ((draterex.Player) (((draterex.Player) (Player.list[slot])) ));
			if (p != default(draterex.Player))
			{
				// Takes seed from p.current and casts it to int; an empty slot gives 0.
				return ((int) (p.current.seed) );
			}
			return 0;
		}

		
		public static int getGamepad(int slot){
			draterex.Player p = ((draterex.Player) (((draterex.Player) (Player.list[slot])) ));
			if (p != default(draterex.Player))
			{
				return p.gamepad;
			}
			// An empty slot reports -1.
			return -1;
		}

		
		public static bool setGamepad(int slot, int index){
			draterex.Player p = ((draterex.Player) (((draterex.Player) (Player.list[slot])) ));
			
			if (!(p == default(draterex.Player)) && p.uid == MP.uid)
			{
				p.gamepad = ((int) (index) );
				return true;
			}
			return false;
		}
	}
}


namespace draterex
{
	/// <summary>
	/// Read-only session state plus the input-delay settings, computed on each access from NetCore,
	/// Link, Flow and MP rather than stored here.
	/// </summary>
	public class Status : haxe.lang.HxObject{
		public Status(haxe.lang.EmptyObject empty){
		}
		
		public Status(){
			draterex.Status.__hx_ctor_dp_Status(this);
		}
		
		public static int delayMs{
			get{
				return _get_delayMs();
			}
			
			set{
				_set_delayMs(value);
			}
		}
		
		public static int delay{
			get{
				return _get_delay();
			}
			
			set{
				_set_delay(value);
			}
		}
		public static bool isConnecting{
			get{
				return _get_isConnecting();
			}
		}
		public static bool isPlaying{
			get{
				return _get_isPlaying();
			}
		}
		public static bool isServer{
			get{
				return _get_isServer();
			}
		}
		public static bool isOnline{
			get{
				return _get_isOnline();
			}
		}
		public static int players{
			get{
				return _get_players();
			}
		}
		
		public static void __hx_ctor_dp_Status(draterex.Status __hx_this)
		{
		}
		
		/// <summary>
		/// Counts all slots, empty ones included.
		/// </summary>
		private static int _get_players(){
			return Player.list.length;
		}
		
		private static bool _get_isOnline(){
			return draterex.net.NetCore.isOnline;
		}
		
		/// <summary>
		/// Offline, or online with no links, this peer counts as server, which is what lets
		/// Slot.drop work offline. With links, Steam sessions defer to lobby ownership and other
		/// sessions to NetCore.isServer.
		/// </summary>
		private static bool _get_isServer(){
			bool _g = draterex.net.NetCore.isOnline;
			bool _g1 = ! ( _g );
			if (! ( _g1 ))
			{
				bool _g2 = ! ( ( Link.list.length > 0 ) );
				_g1 = _g2;
			}
			if (_g1)
			{
				return true;
			}
			else
			{
				bool _g2 = MP.hasSteam;
				if (_g2)
				{
					return draterex.steam.SteamLobby.isOwner();
				}
				else
				{
					return draterex.net.NetCore.isServer;
				}
			}
		}
		
		private static bool _get_isPlaying(){
			return draterex.Flow.isActive;
		}
		
		/// <summary>
		/// False when there is no server link.
		/// </summary>
		private static bool _get_isConnecting(){
			bool _g = draterex.net.NetCore.serverLink != default(draterex.net.NetLink);
			if (_g)
			{
				return draterex.net.NetCore.serverLink.isConnecting;
			}
			else
			{
				return false;
			}
		}
		
		private static int _get_delay(){
			return draterex.Flow.delay;
		}
		
		/// <summary>
		/// Applies the delay through Lobby.setInputDelay, while the getter reads Flow.delay.
		/// </summary>
		private static int _set_delay(int frames){
			draterex.Lobby.setInputDelay(frames);
			return frames;
		}
		
		/// <summary>
		/// Converts the frame delay to rounded milliseconds: 3 frames at a framerate of 60 give
		/// 3000/60 = 50 ms.
		/// </summary>
		private static int _get_delayMs(){
			return global::haxe.root.Math.round(((double) (( delay * 1000 )) ) / ((double) (MP.framerate) ));
		}
		
		/// <summary>
		/// Rounds up to whole frames, so the delay is never shorter than asked: 40 ms at 60 fps
		/// gives ceil(2.4) = 3 frames. It returns the requested milliseconds, not the stored value.
		/// </summary>
		private static int _set_delayMs(int i){
			draterex.Lobby.setInputDelay(((int) (global::System.Math.Ceiling(((double) (( i * MP.framerate / 1000d )) ))) ));
			return i;
		}
	}
}
