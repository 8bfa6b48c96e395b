/*
 * Registry of open peer links: list keeps them in order and map finds them by uid, while add,
 * remove, replace and clear keep the two in step. send broadcasts one buffer to every link, and
 * handle routes an incoming packet to Flow, the server or the client according to the current
 * mode. A viewer is a link whose uid matches no player in Player.list; countViewers and findViewer
 * count and index those. init must run first, because the static constructor leaves list and map
 * null.
 */
using draterex.collections;
using draterex.net;
using haxe.lang;
using haxe.root;
using haxe.root._Array;
using System;
using System.Collections.Generic;

namespace draterex
{
	public class Link : HxObject
	{
		public Link(EmptyObject empty)
		{
		}
		public Link()
		{
			Link.__hx_ctor_dp_Link(this);
		}
		static Link()
		{
			Link.list = null;
			Link.map = null;
			Link.onPing = null;
		}
		public static int count
		{
			get
			{
				return Link._get_count();
			}
		}
		public static void __hx_ctor_dp_Link(Link __hx_this)
		{
		}
		public static object iterator()
		{
			return new ArrayIterator<object>(Link.list);
		}
		public static Array<object> getRawList()
		{
			return Link.list;
		}
		/// <summary>
		/// Returns how many links reported a successful send; with three links and one failing, it
		/// returns 2.
		/// </summary>
		public static int send(Buffer buffer)
		{
			return Link.send(buffer, default(global::haxe.lang.Null<int>));
		}
		public static int send(Buffer buffer, global::haxe.lang.Null<int> size)
		{
			int result = 0;
			object iter = Link.iterator();
			while (global::haxe.lang.Runtime.toBool(global::haxe.lang.Runtime.callField(iter, "hasNext", 407283053, null)))
			{
				NetLink next = ((NetLink)(global::haxe.lang.Runtime.callField(iter, "next", 1224901875, null)));
				if (next.send(buffer, size))
				{
					result++;
				}
			}
			return result;
		}
		/// <summary>
		/// Flow takes priority over the server/client choice, so no packet reaches Server or Client
		/// while Flow is active.
		/// </summary>
		public static void handle(NetLink link, Buffer buf)
		{
			if (Flow.isActive)
			{
				Flow.handle(link, buf);
			}
			else if (Status.isServer)
			{
				draterex.net.Server.handle(link, buf);
			}
			else
			{
				Client.handle(link, buf);
			}
		}
		public static void add(NetLink link)
		{
			Link.list.push(link);
			Link.map[link.uid] = link;
		}
		/// <summary>
		/// A null link is ignored; otherwise it is removed from both collections.
		/// </summary>
		public static void remove(NetLink link)
		{
			if (link == null)
			{
				return;
			}
			Link.list.remove(link);
			Link.map.Remove(link.uid);
		}
		/// <summary>
		/// Temporarily sets the old link's uid to -9001 so the scan finds this object's slot by
		/// uid. The new link then takes that slot, and map swaps the old uid for the new one. The
		/// uid is restored in every case, and if the link is not listed, nothing changes.
		/// </summary>
		public static void replace(NetLink link, NetLink next)
		{
			int oldUID = link.uid;
			link.uid = -9001;
			{
				int index = 0; int length = Link.list.length;
				while (index < length)
				{
					int current = index++;
					if (((NetLink)Link.list[current]).uid == -9001)
					{
						Link.list[current] = next;
						Link.map.Remove(oldUID);
						Link.map[next.uid] = next;
						break;
					}
				}
			}
			link.uid = oldUID;
		}
		/// <summary>
		/// Destroys each link, passing tell through, before emptying list and map, so the iteration
		/// never sees a changing array.
		/// </summary>
		public static void clear(bool tell)
		{
			object iter = new ArrayIterator<object>(Link.list);
			while (global::haxe.lang.Runtime.toBool(global::haxe.lang.Runtime.callField(iter, "hasNext", 407283053, null)))
			{
				NetLink next = ((NetLink)(global::haxe.lang.Runtime.callField(iter, "next", 1224901875, null)));
				next.destroy(tell);
			}
			Link.list.splice(0, Link.list.length);
			Link.map.Clear();
		}
		public static void init()
		{
			Array<object> array = ArrayList._new<object>();
            Link.list = array;
			System.Collections.Generic.Dictionary<int, NetLink> dictionary = new System.Collections.Generic.Dictionary<int, NetLink>();
            Link.map = dictionary;
		}
		public static NetLink getLink(int uid)
		{
			return draterex.collections._Dictionary.Dictionary_Impl_.nget<int, NetLink>(Link.map, uid);
		}
		public static NetLink findEndpoint(string url, int port)
		{
			Array<object> links = Link.list;
			int index = 0; int length = links.length;
			while (index < length)
			{
				int current = index++;
				NetLink link = ((NetLink)links[current]);
				if (string.Equals(link.url, url) && link.port == port)
				{
					return link;
				}
			}
			return null;
		}
		private static int _get_count()
		{
			return Link.list.length;
		}
		/// <summary>
		/// Out-of-range indexes return 0 instead of failing.
		/// </summary>
		public static int getUID(int index)
		{
			Array<object> array = Link.list;
			if (index < 0 || index >= array.length)
			{
				return 0;
			}
			return ((NetLink)array[index]).uid;
		}
		/// <summary>
		/// getURL, getPort and getATT return an empty value when the uid has no link.
		/// </summary>
		public static string getURL(int uid)
		{
			NetLink link = draterex.collections._Dictionary.Dictionary_Impl_.nget<int, NetLink>(Link.map, uid);
			if (link == null)
			{
				return string.Empty;
			}
			return link.url;
		}
		public static int getPort(int uid)
		{
			NetLink link = draterex.collections._Dictionary.Dictionary_Impl_.nget<int, NetLink>(Link.map, uid);
			if (link == null)
			{
				return 0;
			}
			return link.port;
		}
		/// <summary>
		/// The local uid is answered from Player.localAlias without a map lookup.
		/// </summary>
		public static string getAlias(int uid)
		{
			if (uid == MP.uid)
			{
				return Player.localAlias;
			}
			NetLink link = draterex.collections._Dictionary.Dictionary_Impl_.nget<int, NetLink>(Link.map, uid);
			if (link == null)
			{
				return string.Empty;
			}
			return link.alias;
		}
		public static int getATT(int uid)
		{
			NetLink link = draterex.collections._Dictionary.Dictionary_Impl_.nget<int, NetLink>(Link.map, uid);
			if (link == null)
			{
				return 0;
			}
			return link.att;
		}
		/// <summary>
		/// Cost is links × players. Null player slots never match, so a link whose only counterpart
		/// is a null slot still counts as a viewer.
		/// </summary>
		public static int countViewers()
		{
			Array<object> links = Link.list;
			Array<object> players = Player.list;
			int li = links.length;
			int pi = players.length;
			int n = 0;
			for (int linkIndex = 0; linkIndex < li; linkIndex++)
			{
				int uid = ((NetLink)links[linkIndex]).uid;
				int playerIndex = 0;
				for (; playerIndex < pi; playerIndex++)
				{
					Player player = ((Player)players[playerIndex]);
					if (player != null && player.uid == uid)
					{
						break;
					}
				}
				if (playerIndex >= pi)
				{
					n += 1;
				}
			}
			return n;
		}
		/// <summary>
		/// Returns the uid of the index-th viewer, counting from zero. With index 1, the first
		/// viewer brings index to 0 and is passed over, while the second brings it to -1 and is
		/// returned. It returns 0 when there are too few viewers.
		/// </summary>
		public static int findViewer(int index)
		{
			Array<object> links = Link.list;
			Array<object> players = Player.list;
			int li = links.length;
			int pi = players.length;
			for (int linkIndex = 0; linkIndex < li; linkIndex++)
			{
				int uid = ((NetLink)links[linkIndex]).uid;
				int playerIndex = 0;
				for (; playerIndex < pi; playerIndex++)
				{
					Player player = ((Player)players[playerIndex]);
					if (player != null && player.uid == uid)
					{
						break;
					}
				}
				if (playerIndex >= pi)
				{
					int tmp = --index;
					if (tmp < 0)
					{
						return uid;
					}
				}
			}
			return 0;
		}
		public static Array<object> list;
		public static System.Collections.Generic.Dictionary<int, NetLink> map;
		public static Action<int, int> onPing;
	}
}
