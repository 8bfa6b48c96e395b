/*
 * Client side of a matchmaking hub: static state for one hub connection, a list of listed games,
 * and calls that host, join, search and hole-punch. Requests go out through the shared MpTools.out
 * buffer, either over Hub.link or, when MP.hasSteam is set, through the Steam lobby calls. Replies
 * arrive in handle, which switches on each packet's first byte to fill entries, motd and the
 * player counts, or to start a connection. Across repeated calls, update drives an automatic
 * search that refreshes the list, joins the first endpoint not yet tried, and hosts its own public
 * game after three refreshes. init must run before any entry or hole-punch call, because the
 * static constructor leaves entries and holepunched null.
 */
using draterex.collections;
using draterex.core;
using draterex.net;
using draterex.steam;
using draterex.type;
using haxe.lang;
using haxe.root;
using System;
using System.Collections.Generic;

namespace draterex
{
	public class Hub : HxObject
	{
		public static bool isActive;
		public static NetLink link;
		public static int localUID;
		public static string motd;
		public static int playersTotal;
		public static int playersSeeking;
		/// <summary>
		/// Records uids that have already been punched, so each uid gets at most one hole-punch
		/// packet until close clears the map.
		/// </summary>
		public static Dictionary<int, bool> holepunched;
		/// <summary>
		/// Passed to SteamLobbyList.request on Steam refreshes; it is not used on the hub path.
		/// </summary>
		public static int distanceFilter;
		public static string gameName;
		public static bool isSearching;
		public static bool wasSearching;
		/// <summary>
		/// Endpoint keys that the search skips: either the Steam "owner" value or url + ":" + port.
		/// Keys are added only when contact is made, and cleared when a search starts or stops.
		/// </summary>
		public static Dictionary<string, bool> searchExclude;
		/// <summary>
		/// Millisecond timestamp on the same clock as update's now; update refreshes or hosts once
		/// the clock reaches it.
		/// </summary>
		public static double searchRefreshAt;
		public static int searchRefreshTries;
		/// <summary>
		/// Key of the endpoint the search last tried to join; it moves into searchExclude once
		/// contact is made.
		/// </summary>
		public static string searchEndpoint;
		public static Action onStart;
		public static Array<object> entries;
		/// <summary>
		/// True from a hub list request until handle receives type 186.
		/// </summary>
		public static bool refreshingEntries;
		/// <summary>
		/// Holds the previous update call's loading value, so update can detect the first call
		/// after a refresh ends.
		/// </summary>
		public static bool wasRefreshingEntries;
		public Hub(EmptyObject empty)
		{
		}
		public Hub()
		{
			Hub.__hx_ctor_dp_Hub(this);
		}
		static Hub()
		{
			Hub.isActive = false;
			Hub.link = null;
			Hub.localUID = 0;
			Hub.motd = string.Empty;
			Hub.playersTotal = 0;
			Hub.playersSeeking = 0;
			Hub.distanceFilter = 3;
			Hub.gameName = null;
			Hub.isSearching = false;
			Hub.wasSearching = false;
			Hub.searchExclude = new Dictionary<string, bool>();
			Hub.onStart = null;
			Hub.refreshingEntries = false;
			Hub.wasRefreshingEntries = false;
		}
		public static void __hx_ctor_dp_Hub(Hub __hx_this)
		{
		}
		/// <summary>
		/// Writes one byte, 181, into the shared buffer and sends it straight through
		/// MpTools.adapter to url:port, without any NetLink. Position is reset to 0 first because
		/// every sender in this file reuses MpTools.out, which overwrites whatever it held.
		/// </summary>
		public static void holepunch(string url, int port, object socket)
		{
			Buffer output = MpTools.@out;
			output.position = 0;
			output.writeByteUnsigned(181);
			MpTools.adapter.send(socket, url, port, output, output.position);
		}
		/// <summary>
		/// Uses the same once-per-uid guard as joinPublic, ping and handle, and sends from
		/// Hub.link.socket.
		/// </summary>
		public static void holepunchExt(int uid, string url, int port, object socket)
		{
			if (!Hub.holepunched.ContainsKey(uid))
			{
				Hub.holepunch(url, port, Hub.link.socket);
				Hub.holepunched[uid] = true;
			}
		}
		/// <summary>
		/// Returns false and changes nothing when no hub is active. Otherwise it starts a fresh
		/// search: it clears exclusions, sets the refresh time to now so update's timer is already
		/// due, resets the try count, and requests the list at once.
		/// </summary>
		public static bool findMatch()
		{
			if (!Hub.isActive)
			{
				return false;
			}
			Hub.isSearching = true;
			Hub.wasSearching = true;
			Hub.searchExclude.Clear();
			// This is the clock used throughout: Sys.time minus one offset, scaled to whole
			// milliseconds, minus a second offset.
			Hub.searchRefreshAt = ((int)((Sys.time() - MpTools.haxeTimeOffset) * 1000) - MpTools.timeOffset);
			Hub.searchRefreshTries = 0;
			Hub.searchEndpoint = string.Empty;
			Hub.refreshEntries();
			return true;
		}
		/// <summary>
		/// Clears both flags so update will not resume the search. A lobby with no remote slot
		/// filled is closed too.
		/// </summary>
		public static void stopSearch()
		{
			Hub.isSearching = false;
			Hub.wasSearching = false;
			Hub.searchExclude.Clear();
			if (Lobby.isActive && Slot.countRemote() == 0)
			{
				Lobby.close();
			}
		}
		/// <summary>
		/// Every getEntry* accessor branches the same way: it reads the Steam lobby list when
		/// MP.hasSteam is set, and otherwise the entries array that handle fills.
		/// </summary>
		public static int getEntryCount()
		{
			if (MP.hasSteam)
			{
				return SteamLobbyList.getCount();
			}
			return Hub.entries.length;
		}
		/// <summary>
		/// Steam lobbies carry no hub uid, so 0 is returned there, the same as for a null entry.
		/// </summary>
		public static int getEntryUID(int index)
		{
			if (MP.hasSteam)
			{
				return 0;
			}
			HubEntry entry = ((HubEntry)Hub.entries[index]);
			if (entry != null)
			{
				return entry.uid;
			}
			return 0;
		}
		public static string getEntryTitle(int index)
		{
			if (MP.hasSteam)
			{
				return SteamLobbyList.getData(index, "title");
			}
			HubEntry entry = ((HubEntry)Hub.entries[index]);
			if (entry != null)
			{
				return entry.title;
			}
			return null;
		}
		/// <summary>
		/// On Steam the 64-bit lobby id is split: its low half becomes the URL through URL.fromInt,
		/// and its high half is what getEntryPort returns. The pair together still points to one
		/// lobby.
		/// </summary>
		public static string getEntryURL(int index)
		{
			if (MP.hasSteam)
			{
				return URL.fromInt(SteamID.get_low(SteamLobbyList.getLobbyID(index)));
			}
			HubEntry entry = ((HubEntry)Hub.entries[index]);
			if (entry != null)
			{
				return entry.url;
			}
			return string.Empty;
		}
		public static int getEntryPort(int index)
		{
			if (MP.hasSteam)
			{
				return SteamID.get_high(SteamLobbyList.getLobbyID(index));
			}
			HubEntry entry = ((HubEntry)Hub.entries[index]);
			if (entry != null)
			{
				return entry.port;
			}
			return 0;
		}
		public static int getEntryRTT(int index)
		{
			if (MP.hasSteam)
			{
				return 0;
			}
			HubEntry entry = ((HubEntry)Hub.entries[index]);
			if (entry != null)
			{
				return entry.rtt;
			}
			return 0;
		}
		/// <summary>
		/// Steam keeps counts as strings under "slots" and "players"; they are parsed with
		/// Std.parseInt and its value is read directly.
		/// </summary>
		public static int getEntrySlotsTotal(int index)
		{
			if (MP.hasSteam)
			{
				string value = SteamLobbyList.getData(index, "slots");
				int result = Std.parseInt(value).value;
				return result;
			}
			HubEntry entry = ((HubEntry)Hub.entries[index]);
			if (entry != null)
			{
				return entry.slotsTotal;
			}
			return 0;
		}
		public static int getEntrySlotsTaken(int index)
		{
			if (MP.hasSteam)
			{
				string value = SteamLobbyList.getData(index, "players");
				int result = Std.parseInt(value).value;
				return result;
			}
			HubEntry entry = ((HubEntry)Hub.entries[index]);
			if (entry != null)
			{
				return entry.slotsTaken;
			}
			return 0;
		}
		/// <summary>
		/// Non-Steam: sends type 185 with the local uid and sets refreshingEntries. handle's case
		/// 186 clears the flag and empties entries, and each 187 packet appends one entry.
		/// </summary>
		public static void refreshEntries()
		{
			if (MP.hasSteam)
			{
				SteamLobbyList.request(Hub.distanceFilter);
			}
			else
			{
				Buffer out1 = MpTools.@out;
				out1.position = 0;
				out1.writeByteUnsigned(185);
				out1.writeIntSigned(Hub.localUID);
				Hub.link.send(out1, default(global::haxe.lang.Null<int>));
				Hub.refreshingEntries = true;
			}
		}
		public static bool isLoadingEntries()
		{
			if (MP.hasSteam)
			{
				return SteamLobbyList.isLoading();
			}
			return Hub.refreshingEntries;
		}
		/// <summary>
		/// Pings every listed hub entry; on Steam it does nothing.
		/// </summary>
		public static void pingEntries()
		{
			if (MP.hasSteam)
			{
				return;
			}
			int count = Hub.entries.length;
			for (int index = 0; index < count; index++)
			{
				((HubEntry)Hub.entries[index]).ping();
			}
		}
		/// <summary>
		/// On Steam it delegates to SteamLobbyList.join. Otherwise a null entry returns false.
		/// Otherwise it opens a NetLink to the entry, hole-punches once per uid, and sends an auth
		/// packet. On success the link becomes the server link and is registered in both Link.list
		/// and Link.map, as Link.add would do. On failure the link is destroyed with false.
		/// </summary>
		public static bool joinPublic(int index)
		{
			if (MP.hasSteam)
			{
				return SteamLobbyList.join(index);
			}
			HubEntry entry = ((HubEntry)Hub.entries[index]);
			if (entry == null)
			{
				return false;
			}
			NetLink target = new NetLink(entry.socket, entry.url, entry.port);
			target.isConnecting = true;
			Buffer out1 = MpTools.@out;
			int uid = entry.uid;
			object url = entry.url;
			int port = entry.port;
			if (!Hub.holepunched.ContainsKey(uid))
			{
				Hub.holepunch(( (string) (url) ), port, Hub.link.socket);
				Hub.holepunched[uid] = true;
			}
			draterex.net._Packet.Packet_Impl_._auth(out1, new global::haxe.lang.Null<int>(-1, true));
			if (target.send(out1, default(global::haxe.lang.Null<int>)))
			{
				NetCore.serverLink = target;
				NetCore.isServer = false;
				Link.list.push(target);
				Link.map[target.uid] = target;
				return true;
			}
			target.destroy(false);
			return false;
		}
		/// <summary>
		/// On Steam it creates a lobby with room for Lobby.slotCountMax + 4, then still runs the
		/// host configuration below. On the hub path it instead makes the hub link's socket the
		/// server socket and sends type 190 with the title.
		/// </summary>
		public static void hostPublic(string title)
		{
			if (MP.hasSteam)
			{
				SteamLobby.create(2, Lobby.slotCountMax + 4, title);
			}
			MP.__hostConf(true);
			NetCore.password = string.Empty;
			if (MP.hasSteam)
			{
				return;
			}
			// Because the hub socket is reused for serving, close destroys that socket only when
			// Lobby and Flow are both inactive.
			NetCore.serverSocket = Hub.link.socket;
			Buffer output = MpTools.@out;
			output.position = 0;
			output.writeByteUnsigned(190);
			output.writeString(title);
			Hub.link.send(output, default(global::haxe.lang.Null<int>));
		}
		/// <summary>
		/// gameName is stored first so that handle's cases 191 and 193 act only on replies naming
		/// this game. On Steam, hosting is configured at once instead.
		/// </summary>
		public static void hostPrivate(string name)
		{
			Hub.gameName = name;
			if (MP.hasSteam)
			{
				SteamLobby.create(1, Lobby.slotCountMax + 4, name);
				MP.__hostConf(true);
				NetCore.password = string.Empty;
			}
			else
			{
				Buffer out1 = MpTools.@out;
				out1.position = 0;
				out1.writeByteUnsigned(191);
				out1.writeString(name);
				Hub.link.send(out1, default(global::haxe.lang.Null<int>));
			}
		}
		public static void hostStop()
		{
			if (MP.hasSteam)
			{
				SteamLobby.leave();
			}
			else
			{
				Buffer out1 = MpTools.@out;
				out1.position = 0;
				out1.writeByteUnsigned(192);
				Hub.link.send(out1, default(global::haxe.lang.Null<int>));
			}
		}
		/// <summary>
		/// Does nothing on Steam. On the hub path it stores the name so the 193 reply can be
		/// matched, then sends type 193.
		/// </summary>
		public static void joinPrivate(string name)
		{
			if (MP.hasSteam)
			{
				return;
			}
			Hub.gameName = name;
			Buffer out1 = MpTools.@out;
			out1.position = 0;
			out1.writeByteUnsigned(193);
			out1.writeString(name);
			Hub.link.send(out1, default(global::haxe.lang.Null<int>));
		}
		/// <summary>
		/// The branches run in priority order. A refresh in progress only pushes the timer back.
		/// Established contact ends the search. Only when no connection is under way does update
		/// join or refresh. Because wasRefreshingEntries is set from loading at the end, the join
		/// step runs only on the first call after a refresh finishes.
		/// </summary>
		public static void update()
		{
			bool loading = false;
			if (Hub.isActive)
			{
				loading = Hub.isLoadingEntries();
				double now = ((int)((Sys.time() - MpTools.haxeTimeOffset) * 1000) - MpTools.timeOffset);
				bool contact = Lobby.isActive && Slot.countRemote() > 0;
				// A search that contact interrupted resumes once contact is lost, with tries reset
				// and the timer due immediately.
				if (!Hub.isSearching && Hub.wasSearching && !contact)
				{
					Hub.isSearching = true;
					Hub.searchRefreshTries = 0;
					Hub.searchRefreshAt = now;
				}
				if (!Hub.isSearching)
				{
				}
				else if (loading)
				{
					// Example: now = 10000 gives 10000 + 3210 + (30000 % 2731 = 2690) = 15900. The
					// next refresh therefore lands between 3.21 and about 5.94 seconds ahead,
					// depending on the time.
					Hub.searchRefreshAt = (now + 3210 + now * 3 % 2731);
				}
				else if (contact)
				{
					Hub.isSearching = false;
					// The endpoint that produced contact is excluded, so a resumed search skips
					// it.
					Hub.searchExclude[Hub.searchEndpoint] = true;
					Hub.searchEndpoint = string.Empty;
				}
				else if (!Status.isConnecting)
				{
					if (Hub.wasRefreshingEntries)
					{
						// Joins the first listed endpoint whose key is not in searchExclude. If
						// every key is excluded, nothing is joined until the timer triggers
						// another refresh.
						Dictionary<string, bool> searchExclude = Hub.searchExclude;
						int count = Hub.getEntryCount();
						for (int index = 0; index < count; index++)
						{
							string hash = null;
							if (Steam.isActive)
							{
								hash = SteamLobbyList.getData(index, "owner");
							}
							else
							{
								hash = global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(Hub.getEntryURL(index), ":"), global::haxe.lang.Runtime.toString(Hub.getEntryPort(index)));
							}
							if (!searchExclude.ContainsKey(hash))
							{
								Hub.searchEndpoint = hash;
								global::draterex.Hub.joinPublic(index);
								break;
							}
						}
					}
					else if (((int)((Sys.time() - MpTools.haxeTimeOffset) * 1000) - MpTools.timeOffset) >= Hub.searchRefreshAt)
					{
						Hub.searchRefreshAt = (now + 3000);
						global::draterex.Hub.searchRefreshTries++;
						// Example: the first and second due times each refresh the list. On the
						// third, if no lobby is active, it hosts a public game titled with the
						// local alias plus "'s game".
						if ((Hub.searchRefreshTries >= 3) && !Lobby.isActive)
						{
							Hub.hostPublic(global::haxe.lang.Runtime.concat(Player.localAlias, "\'s game"));
						}
						else
						{
							// Setting loading here makes wasRefreshingEntries true on the next
							// call, so the finished refresh is noticed.
							Hub.refreshEntries(); loading = true;
						}
					}
				}
			}
			else
			{
				loading = false;
			}
			Hub.wasRefreshingEntries = loading;
		}
		/// <summary>
		/// Reads the type byte, then that type's fields in wire order; a short or reordered packet
		/// would misread every later field. Replies reuse the shared out buffer. Unknown types are
		/// logged only when Debug.warnings is set.
		/// </summary>
		public static void handle(NetLink link, Buffer buf)
		{
			int type = buf.readByteUnsigned();
			string url = null;
			int port = 0;
			int uid = 0;
			NetLink holepunch1 = null;
			Buffer output = MpTools.@out;
			int i = 0;
			int k = 0;
			switch (type)
			{
				// Punches toward the url:port the hub sent, from the socket this packet arrived
				// on.
				case 181:
				{
					url = buf.readString();
					port = buf.readIntSigned();
					if (Debug.state)
					{
						Debug.log("State", global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat("Considering ", url), ":"), global::haxe.lang.Runtime.toString(port)), "..."));
					}
					Hub.holepunch(url, port, link.socket);
					break;
				}
				case 183:
				{
					Hub.motd = buf.readString();
					if (Debug.state)
					{
						Debug.log("State", global::haxe.lang.Runtime.concat("MOTD set to ", Hub.motd));
					}
					break;
				}
				// Stores the two counts and answers with type 184 plus an idle byte, which is 1
				// when no lobby is active.
				case 184:
				{
					Hub.playersTotal = buf.readIntUnsigned();
					Hub.playersSeeking = buf.readIntUnsigned();
					output.position = 0;
					output.writeByteUnsigned(184);
					bool idle = !Lobby.isActive;
					// Grows the buffer by hand: if position + 1 exceeds its length, the length
					// doubles, for example 64 to 128 when position is 64, before the byte is
					// written.
					int size = output.length;
					if (output.position + 1 > size)
					{
						output.resize(size * 2);
					}
					int pos = output.position;
					output.position = pos + 1;
					output.b[pos] = (byte)(idle ? 1 : 0);
					link.send(output, default(global::haxe.lang.Null<int>));
					break;
				}
				// Ends a list refresh and empties the old list; the 187 packets that follow refill
				// it.
				case 186:
				{
					Hub.refreshingEntries = false;
					Hub.entries.splice(0, Hub.entries.length);
					break;
				}
				// Appends the entry and pings it immediately, so its endpoint is hole-punched as
				// soon as it is listed.
				case 187:
				{
					uid = buf.readIntSigned();
					object title = buf.readString();
					url = buf.readString();
					port = buf.readIntSigned();
					HubEntry entry = new HubEntry(uid, (( (string) (title) )), url, port, link.socket);
					Hub.entries.push(entry);
					entry.ping();
					break;
				}
				// The flag byte is optional, and a missing byte counts as false. Only a reply
				// whose name equals gameName is acted on. With the flag set, it configures hosting
				// on the hub socket and uses the name as the password.
				case 191:
				{
					string game = buf.readString();
					bool public1 = !((buf.position >= buf.length));
					if (public1)
					{
						int pos = buf.position;
						buf.position = pos + 1;
						public1 = (buf.b[pos] != 0);
					}
					if (string.Equals(game, Hub.gameName))
					{
						if (public1)
						{
							MP.__hostConf(true);
							NetCore.serverSocket = link.socket;
							NetCore.password = game;
						}
						else if (Debug.state)
						{
							Debug.log("State", global::haxe.lang.Runtime.concat("Can\'t host a game: ", game));
						}
					}
					break;
				}
				// Removes only the first entry with a matching uid.
				case 192:
				{
					uid = buf.readIntSigned();
					i = Hub.entries.length;
					for (k = 0; k < i; k++)
					{
						if (( (HubEntry) (Hub.entries[k]) ).uid == uid)
						{
							Hub.entries.splice(k, 1);
							break;
						}
					}
					break;
				}
				// Uses the same optional flag and name match as 191. With the flag set it reads
				// the host's uid, url and port and connects as joinPublic does, with the game name
				// as the password.
				case 193:
				{
					string game1 = buf.readString();
					bool public2 = !((buf.position >= buf.length));
					if (public2)
					{
						int pos = buf.position;
						buf.position = pos + 1;
						public2 = (buf.b[pos] != 0);
					}
					if (string.Equals(game1, Hub.gameName))
					{
						if (public2)
						{
							uid = buf.readIntSigned();
							url = buf.readString();
							port = buf.readIntSigned();
							holepunch1 = new NetLink(link.socket, url, port);
							holepunch1.isConnecting = true;
							if (!Hub.holepunched.ContainsKey(uid))
							{
								Hub.holepunch(url, port, Hub.link.socket);
								Hub.holepunched[uid] = true;
							}
							NetCore.password = game1;
							draterex.net._Packet.Packet_Impl_._auth(output, new global::haxe.lang.Null<int>(-1, true));
							if (holepunch1.send(output, default(global::haxe.lang.Null<int>)))
							{
								NetCore.serverLink = holepunch1;
								NetCore.isServer = false;
								Link.list.push(holepunch1);
								Link.map[holepunch1.uid] = holepunch1;
							}
							else
							{
								holepunch1.destroy(false);
								if (Debug.state)
								{
									Debug.log("State", global::haxe.lang.Runtime.concat("Can\'t join a game: ", game1));
								}
							}
						}
						else if (Debug.state)
						{
							Debug.log("State", global::haxe.lang.Runtime.concat("Can\'t find a game: ", game1));
						}
					}
					break;
				}
				// Punches toward the given endpoint, once per uid, then echoes uid, url, port and
				// game back to the hub under type 194.
				case 194:
				{
					uid = buf.readIntSigned();
					url = buf.readString();
					port = buf.readIntSigned();
					object game2 = buf.readString();
					if (!Hub.holepunched.ContainsKey(uid))
					{
						Hub.holepunch(url, port, link.socket);
						Hub.holepunched[uid] = true;
					}
					output.position = 0;
					output.writeByteUnsigned(194);
					output.writeIntSigned(uid);
					output.writeString(url);
					output.writeIntUnsigned(port);
					output.writeString(( (string) (game2) ));
					link.send(output, default(global::haxe.lang.Null<int>));
					break;
				}
				default:
				{
					if (Debug.warnings)
					{
						Debug.log("Warning", global::haxe.lang.Runtime.concat("Unknown hub packet type: ", global::haxe.lang.Runtime.toString(type)));
					}
					break;
				}
			}
		}
		/// <summary>
		/// Resets every search flag and count. The hub link is destroyed with true. Its socket is
		/// destroyed only when neither Lobby nor Flow is active, since hostPublic may have made it
		/// the server socket. Clearing holepunched lets a later session punch the same uids again.
		/// </summary>
		public static void close()
		{
			Hub.isActive = false;
			Hub.isSearching = false;
			Hub.wasSearching = false;
			if (Hub.link != null)
			{
				Hub.link.destroy(true);
				if (!Lobby.isActive && !Flow.isActive)
				{
					MpTools.adapter.destroySocket(Hub.link.socket);
				}
				Hub.link = null;
			}
			Hub.playersTotal = 0;
			Hub.playersSeeking = 0;
			Hub.entries.splice(0, Hub.entries.length);
			Hub.holepunched.Clear();
			Hub.motd = string.Empty;
			Hub.localUID = 0;
		}
		/// <summary>
		/// Calls close only while active, so an inactive hub is left untouched.
		/// </summary>
		public static void reset()
		{
			if (Hub.isActive)
			{
				Hub.close();
			}
		}
		/// <summary>
		/// Must run before any entry access, ping or hole-punch, because every one of those reads
		/// entries or holepunched.
		/// </summary>
		public static void init()
		{
			Hub.entries = ArrayList._new<object>();
			System.Collections.Generic.Dictionary<int, bool> dictionary = new System.Collections.Generic.Dictionary<int, bool>();
			Hub.holepunched = dictionary;
		}
	}
}
