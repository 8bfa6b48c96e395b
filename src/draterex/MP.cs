using System;
using draterex.input;
using haxe.lang;

namespace draterex
{
	public class MP : HxObject
	{
		#region Static properties

		/// <summary>
		/// Framerate at which the core handler is ticking and calculating input.
		/// Rendering can occur at a different rate.
		/// If a server is already hosted or joined when changed, it's shutdown.
		/// </summary>
		public static int framerate = 30;

		public static int currentFrame = 0;

		public static double currentTime = 0;

		public static int currentTimeAcc = 0;

		public static double timeScale = 1.0;

		/// <summary>
		/// The game version.
		/// </summary>
		public static int gameVersion = 0;

		/// <summary>
		/// The game name.
		/// </summary>
		public static string gameName = "";

		/// <summary>
		/// This peer's Unique Identifier.
		/// </summary>
		public static int uid = 0;

		/// <summary>
		/// Whether the peer is currently typing a chat message.
		/// </summary>
		public static bool chatting = false;

		public static string hubURL = Environment.GetEnvironmentVariable("HUB_URL") ?? "127.0.0.1"; // the setting that points the released hub address (203.0.113.10) at this machine

		public static int hubPort = int.Parse(Environment.GetEnvironmentVariable("HUB_PORT") ?? "5394");

		public static int screenWidth = 1024;

		public static int screenHeight = 768;

		/// <summary>
		/// Event called to fetch the next pseudorandom number.
		/// The number must stay between float 0..1.
		/// </summary>
		public static Func<double> onRandomNext;

		/// <summary>
		/// Event called to initialize a pseudorandom number generator with a specified seed.
		/// </summary>
		public static Action<int> onRandomSetSeed;

		public static bool framerateCap = false;

		/// <summary>
		/// If Steam is detected to be running and no community backend has been specified,
		/// this value is set to false.
		/// </summary>
		public static bool hasNetwork = true;

		/// <summary>
		/// True if Steam was detected at runtime.
		/// Note that this value changes continuously!
		/// </summary>
		public static bool hasSteam = true;

		#endregion

		#region Constructor

		public MP(EmptyObject empty)
		{
		}

		public MP()
		{
			__hx_ctor_dp_MP(this);
		}

		public static void __hx_ctor_dp_MP(MP __hx_this)
		{
		}

		#endregion

		public static bool host (int port)
		{
			return host(port, "");
		}

		public static bool host (int port, string password)
		{
			reset();
			// A negative port hosts without opening a socket, giving a local-only session.
			if (port >= 0)
			{
				if (!net.NetCore.host(port))
					return false;
				net.NetCore.password = password;
			}
			__hostConf(port >= 0);
			return true;
		}

		public static void __hostConf (bool online)
		{
			//Debug: Others may not need to set these, it may be enough if the
			//rest of thegame sets these when starting the game. Still, no
			//harm setting them all to 0 here.
			net.NetCore.isServer = true;
			// A hosted online game starts with one frame of input delay; a local game starts with
			// none.
			Flow.delay = online ? 1 : 0;
			// The UID counter is restarted so the host takes the first uid that UID.create hands
			// out.
			haxe.root.dp.UID.next = 1;
			var i = haxe.root.dp.UID.create();
			uid = i;
			Player player = new Player();
			player.uid = uid;
			player.alias = Player.localAlias;
			Player.list.push(player);
			// Pads Player.list to the default slot count with empty entries after the host's own
			// player.
			Player.set_count(Lobby.slotCountDefault);
			Lobby.open();
		}

		public static bool join (string url, int port)
		{
			return join(url, port, "");
		}

		public static bool join (string url, int port, string password)
		{
			reset();
			net.NetCore.password = password;
			return net.NetCore.join(url, port);
		}

		public static void leave ()
		{
			// isOnline is cleared before reset, and remote slots are dropped. The lobby is closed
			// only if no game flow is running.
			net.NetCore.isOnline = false;
			net.NetCore.reset();
			int i = 0;
			int len = Slot.countTotal();
			while (i < len)
			{
				int i2 = i++;
				if (Slot.isRemote(i2))
					Slot.drop(i2);
			}
			if (!Flow.isActive && Lobby.isActive)
				Lobby.close();
		}

		public static bool joinHub ()
		{
			reset();
			net.NetCore.password = "";
			if (hasSteam)
			{
				net.NetCore.isOnline = true;
				Hub.isActive = true;
				Hub.refreshEntries();
				return true;
			}
			else
				return net.NetCore.join(hubURL, hubPort);
		}

		public static bool start ()
		{
			int slotTotal = Slot.countTotal();
			int i = 0;
			bool online = false;
			// The session counts as online when any link exists. Only the server may start.
			online = Link.list.length > 0;
			if (!Status.isServer)
				return false;

			bool needsFull = !Lobby.allowEmptySlots;
			i = 0;
			while (i < slotTotal)
			{
				int index = i++;
				// Every slot is checked: an empty slot blocks the start unless empty slots are
				// allowed, and a remote slot with negative MTT blocks it with a message sent to
				// onMessage.
				if (needsFull && Slot.isEmpty(index))
				{
					if (core.Debug.state)
						core.Debug.log("State", Runtime.concat(Runtime.concat("Can't start - slot #", Runtime.toString(index)), " is empty."));
					return false;
				}
				else if (Slot.isRemote(index) && Slot.getMTT(index) < 0)
				{
					Action<string, int, int> handleMessage = Lobby.onMessage;
					if (!Runtime.eq(handleMessage, null))
						handleMessage("Can't start with players not connected to each other.", -1, -2);
					
					return false;
				}
			}
			
			//if starting from replay - skip pseudorandom seed generation

			bool isReplaying = Replay.isPlaying;
			if (!isReplaying)
			{
				core.MpTools.randomize();
				// The seed is scaled from the 0..1 random value into the non-negative int range. A
				// replay keeps its own seed instead.
				Flow.initialSeed = (int) (core.MpTools.random() * 2147483647);
			}
			
			if (!online)
			{
				// Local starts drop the input delay to 0 unless it was set by hand. Replays stay
				// marked online.
				if (!Lobby.autoInputDelayDisabled)
					Flow.delay = 0;
				if (!isReplaying)
					net.NetCore.isOnline = false;
				
				if (core.Debug.state)
					core.Debug.log("State", "Starting in local mode.");
				if (Flow.syncStart)
					Flow.syncStartFlag = true;
				else
					Flow.start();
				return true;
			}
			// Builds a dump file prefix of the form directory/year-MM-xx_HH-mm-ss, with each part
			// below 10 zero-padded.
			var date_ = new haxe.root.Date(DateTime.Now);
			string date = Runtime.concat(Runtime.concat(Runtime.concat(Flow.dumpDirectory, "/"), 
				Runtime.toString(date_.date.Year)), "-");
			i = date_.date.Month - 1 + 1;
			if (i < 10)
				date = Runtime.concat(date, "0");
			date = Runtime.concat(date, Runtime.concat(Runtime.toString(i), "-"));
			i = Runtime.toInt(date_.date.DayOfWeek);
			if (i < 10)
				date = Runtime.concat(date, "0");
			date = Runtime.concat(date, Runtime.concat(Runtime.toString(i), "_"));
			i = date_.date.Hour;
			if (i < 10)
				date = Runtime.concat(date, "0");
			date = Runtime.concat(date, Runtime.concat(Runtime.toString(i), "-"));
			i = date_.date.Minute;
			if (i < 10)
				date = Runtime.concat(date, "0");
			date = Runtime.concat(date, Runtime.concat(Runtime.toString(i), "-"));
			i = date_.date.Second;
			if (i < 10)
				date = Runtime.concat(date, "0");
			date = Runtime.concat(date, Runtime.toString(i));
			Flow.dumpPrefix = date;
			
			if (!Status.isServer)
				return false;

			// The start offset is recorded in milliseconds before the start packet is sent.
			net.Server.start_offset = (int) ((haxe.root.Sys.time() - core.MpTools.haxeTimeOffset) * 1000) - core.MpTools.timeOffset;
			
			var out_ = core.MpTools.@out;
			out_.position = 0;
			out_.writeByteUnsigned(250);
			Link.send(out_);
			if (core.Debug.state)
				core.Debug.log("State", "Sent start-packets.");
			Hub.close();
			return true;
		}

		/// <summary>
		/// Resets the uid and UID counter, then players, lobby, network, hub and replay, and
		/// finally the input delay and flow flag.
		/// </summary>
		public static void reset ()
		{
			uid = 0;
			haxe.root.dp.UID.next = 1;
			Player.reset();
			Lobby.reset();
			net.NetCore.isOnline = false;
			net.NetCore.reset();
			Hub.reset();
			Replay.reset();
			Flow.delay = 0;
			if (Flow.isActive)
				Flow.isActive = false;
		}

		public static void main ()
		{
			core.Debug.init();
			Player.init();
			input.Meta.init();
			Lobby.init();
			net.NetCore.init();
			Hub.init();
			haxe.Log.trace = new Closure(typeof(core.Debug), "logHaxe", 1792165578);
			if (steam.Steam.isActive)
				steam.Steam.init();
		}
		
	}
}
