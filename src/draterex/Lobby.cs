using System;
using haxe.lang;

namespace draterex
{
	public class Lobby : HxObject
	{
		#region Events

		/// <summary>
		/// The function to call when the game should start.
		/// </summary>
		public static Action onStart;

		/// <summary>
		/// The function to call when a slot gets occupied.
		/// </summary>
		public static Action<int> onArrival;

		/// <summary>
		/// The function to call when a slot gets freed.
		/// </summary>
		public static Action<int> onDeparture;

		/// <summary>
		/// The function to call when a message was recieved.
		/// </summary>
		public static Action<string, int, int> onMessage;

		/// <summary>
		/// The function to call when a buffer with user data was recieved.
		/// </summary>
		public static Action<Buffer, int, int, int> onBuffer;

		/// <summary>
		/// The function to call when a hub error occurs.
		/// </summary>
		public static Action<string, string, int> onError;

		/// <summary>
		/// The function to call when a hub peer requests joining.
		/// </summary>
		public static Func<bool> onJoinRequested;

		/// <summary>
		/// The function to call when a hub connection gets established.
		/// </summary>
		public static Action<string, int, string> onConnect;

		#endregion

		#region Config properties

		/// <summary>
		/// Whether empty slots are allowed at game start or not.
		/// </summary>
		public static bool allowEmptySlots = true;

		/// <summary>
		/// Whether to allow observers/spectators to join the lobby.
		/// Requires a Steam DP Hub build.
		/// Can only be configured after initialization.
		/// </summary>
		public static bool allowViewers = false;

		#endregion

		#region Public properties

		/// <summary>
		/// True while the lobby is active.
		/// </summary>
		public static bool isActive = false;

		/// <summary>
		/// True when the lobby is done waiting for players.
		/// At this point, the game is waiting to start.
		/// While locked, peers on the network can't be connected/disconnected.
		/// </summary>
		public static bool isLocked = false;

		#endregion

		#region Constructor

		public Lobby(EmptyObject empty)
		{
		}

		public Lobby()
		{
			__hx_ctor_dp_Lobby(this);
		}

		public static void __hx_ctor_dp_Lobby(Lobby __hx_this)
		{
		}

		#endregion

		/// <summary>
		/// Marks the lobby active before calling onStart, so handlers see isActive as true.
		/// </summary>
		public static void open ()
		{
			isActive = true;
			Action _onStart = onStart;
			if (Runtime.eq(_onStart, null))
				return;
			_onStart();
		}

		public static void close ()
		{
			// Network state is torn down only while online. The Steam lobby is left independently
			// whenever Steam is present, and the active and locked flags are always cleared.
			if (net.NetCore.isOnline)
			{
				Link.clear(true);
				if (Hub.isActive)
				{
					//send disconnect packet
					if (Status.isServer)
						Hub.hostStop();
					// These are cleared before NetCore.reset() runs.
					net.NetCore.serverLink = null;
					net.NetCore.serverSocket = null;
					if (!Hub.isSearching)
						Hub.refreshEntries();
				}
				net.NetCore.reset();
				Player.reset();
			}
			if (MP.hasSteam)
			{
				steam.SteamLobby.leave();
				if (Hub.isActive)
					steam.SteamLobbyList.request(Hub.distanceFilter);
			}
			isActive = false;
			isLocked = false;
			MP.uid = 0;
		}

		public static void reset ()
		{
			if (isActive)
				close();
			// allowViewers and automatic delay are restored to defaults even if the lobby was not
			// active.
			allowViewers = false;
			autoInputDelayDisabled = false;
		}

		public static void update ()
		{
			// Automatic input delay
			if (!isActive)
				return;
			// Runs only on the server, once per framerate frames (about once a second), and only
			// while the lobby is still unlocked. It stops once a delay has been set by hand
			// through setInputDelay outside a running flow.
			if (Status.isServer && MP.currentFrame % MP.framerate == 0 && autoInputDelay
				&& autoInputDelayDisabled == false && isLocked == false)
			{
				int i = 0;
				int len = Player.list.length;
				int att = 0;
				i = 0;
				while (i < len)
				{
					int slotATT = Slot.getATT(i);
					if (slotATT > att)
						att = slotATT;
					i++;
				}
				if (att > 0)
				{
					// Converts the largest measured latency into whole frames: one frame lasts
					// 1000/framerate ms, so 2000/framerate is two frames. At 30 fps with att =
					// 100, 100 / 66.67 + 0.85 = 2.35, which floors to 2. The 0.85 bias rounds up
					// once the fraction reaches 0.15.
					int delay = (int) Math.Floor(att / (2000.0 / MP.framerate) + 0.85);
					if (Flow.delay != delay)
					{
						setInputDelay(delay);
						// setInputDelay may set this flag, so it is cleared again here; automatic
						// tuning must not switch itself off.
						autoInputDelayDisabled = false;
					}
				}
			}
		}

		public static void init ()
		{
		}

		/// <summary>
		/// True if every peer in the lobby has a connection with low enough ping
		/// to run the game with the current input delay.
		/// </summary>
		public static bool inputDelaySufficient ()
		{
			var len = Slot.countTotal();
			// Allowed round trip in ms is two times the input delay in frames times the frame
			// length. At 30 fps with delay 3, that is 33.3 * 3 * 2 = 200 ms. A delay of 0 makes
			// any nonzero round trip fail.
			var ping = 1000.0 / MP.framerate * Flow.delay * 2;
			
			for (int i = 0; i < len; i++)
			{
				if (Slot.getRTT(i) > ping)
					return false;
			}
			return true;
		}

		#region Config methods

		/// <summary>
		/// Sets the input delay in frames.
		/// Returns true if successful, false on error.
		/// </summary>
		public static bool setInputDelay (int frames)
		{
			if (!Status.isServer)
				return false;
			
			// An online session needs at least one frame of delay so remote input can arrive; a
			// local-only session may run with none. A replay's recorded delay then raises the
			// floor, and maxInputDelay caps the value last, so the cap wins over both floors.
			if (Slot.countRemote() > 0)
			{
				//clamp to minimum of 1 if online
				if (frames < 1)
					frames = 1;
			}
			else
			{
				//clamp to minimum of 0 if local
				if (frames < 0)
					frames = 0;
			}
			//clamp to at least as big as in the input file
			if (draterex.input.Replay.isPlaying && frames < draterex.input.Replay.fileDelay)
				frames = draterex.input.Replay.fileDelay;
			
			//clamp to maximum of 10
			if (frames > maxInputDelay)
				frames = maxInputDelay;
			
			// During a running flow the change goes through Flow.changeDelay and its result is
			// returned. Before the flow starts, the value is broadcast at once and stored locally.
			if (Flow.isActive)
			{
				//send new value if online
				return Flow.changeDelay(frames);
			}
			else
			{
				//don't do anything if identical
				if (Flow.delay == frames)
					return true;
				
				//no packets. just send it
				var p = core.MpTools.@out;
				net._Packet.Packet_Impl_._delay_change_write(p, frames);
				Link.send(p);
				// A delay set here marks it as chosen by hand, so update() stops tuning it
				// automatically.
				autoInputDelayDisabled = true;
				Flow.delay = frames;
				return true;
			}
		}

		public static int maxInputDelay = 10;

		public static int get_slotCount ()
		{
			return Player.list.length;
		}

		public static int set_slotCount (int count)
		{
			int i = get_slotCount();
			// Clients cannot change the slot count while online, so they get the current count
			// back. Out-of-range requests are clamped to slotCountMin..slotCountMax, and an
			// unchanged count sends nothing.
			if (net.NetCore.isOnline && !Status.isServer)
				return i;
			if (count < slotCountMin)
				count = slotCountMin;
			if (count > slotCountMax)
				count = slotCountMax;
			if (i == count)
				return count;
			// Player.set_count trims or pads Player.list, destroying players past the new count,
			// before peers are told the new count.
			Player.set_count(count);
			var out_ = core.MpTools.@out;
			net._Packet.Packet_Impl_._slot_count(out_, count);
			Link.send(out_);
			return get_slotCount();
		}

		public static int slotCountMin = 1;

		public static int slotCountMax = 2;

		public static int slotCountDefault = 2;

		public static bool autoInputDelay = true;

		public static bool autoInputDelayDisabled = false;
		
		#endregion
		
		#region Messaging methods
		
		public static void sendMessage (string text)
		{
			sendMessage(text, default(Null<int>));
		}
		
		public static void sendMessage (string text, Null<int> player)
		{
			// With no player given, the message is tagged with the local slot. A negative slot is
			// written as 255 because the field is a single unsigned byte.
			var recepient = !player.hasValue ? Slot.findLocal() : player.value;
			
			var out_ = core.MpTools.@out;
			out_.position = 0;
			out_.writeByteUnsigned(253);
			if (recepient >= 0)
				out_.writeByteUnsigned(recepient);
			else
				out_.writeByteUnsigned(255);
			out_.writeString(text);
			Link.send(out_);
			
			// The local handler is called directly with this peer's uid as sender, so the sender
			// sees its own message without a network echo.
			Action<string, int, int> handleMessage = onMessage;
			if (!Runtime.eq(handleMessage, null))
				handleMessage(text, recepient, MP.uid);
		}
		
		public static void sendBuffer (Buffer buffer)
		{
			sendBuffer(buffer, default(Null<int>), default(Null<int>));
		}
		
		public static void sendBuffer (Buffer buffer, int length)
		{
			sendBuffer(buffer, new Null<int>(length, true), default(Null<int>));
		}
		
		/// <summary>
		/// if length is not specified, the whole buffer will be transferred without regard
		/// to the current position in the buffer.
		/// </summary>
		public static void sendBuffer (Buffer buffer, Null<int> length, Null<int> player)
		{
			// With no length, the byte count is the buffer's current position, i.e. everything
			// written so far.
			var segment = !length.hasValue ? buffer.position : length.value;
			var recepient = !player.hasValue ? Slot.findLocal() : player.value;
			
			var out_ = core.MpTools.@out;
			out_.position = 0;
			out_.writeByteUnsigned(254);
			if (recepient >= 0)
				out_.writeByteUnsigned(recepient);
			else
				out_.writeByteUnsigned(255);
			out_.writeIntUnsigned(segment);
			out_.writeBuffer((Buffer) buffer, segment);
			Link.send(out_);
			
			// The buffer is rewound so the local handler reads from the start, then restored so
			// the caller's write position stays unchanged.
			int position = buffer.position;
			buffer.position = 0;

			Action<Buffer, int, int, int> handleBuffer = onBuffer;
			if (!Runtime.eq(handleBuffer, null))
				handleBuffer(buffer, segment, recepient, MP.uid);
			
			buffer.position = position;
		}
		
		/// <summary>
		/// Send the contents of a buffer to a specific peer.
		/// if length is not specified, the whole buffer will be transferred without regard
		/// to the current position in the buffer.
		/// </summary>
		public static bool sendBufferTo (int recepientUID, Buffer buffer)
		{
			return sendBufferTo(recepientUID, buffer, default(Null<int>), default(Null<int>));
		}
		
		/// <summary>
		/// Send the contents of a buffer to a specific peer.
		/// if length is not specified, the whole buffer will be transferred without regard
		/// to the current position in the buffer.
		/// </summary>
		public static bool sendBufferTo (int recepientUID, Buffer buffer, int length)
		{
			return sendBufferTo(recepientUID, buffer, new Null<int>(length, true), default(Null<int>));
		}
		
		/// <summary>
		/// Send the contents of a buffer to a specific peer.
		/// if length is not specified, the whole buffer will be transferred without regard
		/// to the current position in the buffer.
		/// </summary>
		public static bool sendBufferTo (int recepientUID, Buffer buffer, Null<int> length, Null<int> player)
		{
			var segment = !length.hasValue ? buffer.position : length.value;
			var origin = !player.hasValue ? Slot.findLocal() : player.value;
			
			var out_ = core.MpTools.@out;
			out_.position = 0;
			out_.writeByteUnsigned(254);
			if (origin >= 0)
				out_.writeByteUnsigned(origin);
			else
				out_.writeByteUnsigned(255);
			out_.writeIntUnsigned(segment);
			out_.writeBuffer((Buffer) buffer, segment);
			
			// For another peer the packet goes only to that peer's link, and false is returned if
			// no link exists. Sending to this peer's own uid skips the network and only calls
			// onBuffer.
			if (recepientUID != MP.uid)
			{
				var recepient = collections._Dictionary.Dictionary_Impl_.nget<int, net.NetLink>(Link.map, recepientUID);
				if (recepient != null)
					recepient.send(out_);
				else
					return false;
			}
			
			if (recepientUID == MP.uid)
			{
				int position = buffer.position;
				buffer.position = 0;
				Action<Buffer, int, int, int> handleBuffer = onBuffer;
				if (!Runtime.eq(handleBuffer, null))
					handleBuffer(buffer, segment, origin, MP.uid);
				buffer.position = position;
			}

			return true;
		}

		public static bool showInviteOverlay ()
		{
			return MP.hasSteam && steam.SteamLobby.showInviteOverlay();
		}
		
		#endregion
	}
}
