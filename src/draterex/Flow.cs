using System;
using System.Collections.Generic;
using System.Threading;
using draterex.core;
using draterex.input;
using draterex.net;
using haxe.lang;

namespace draterex
{
	using State = input.State;

	/// <summary>
	/// The lockstep engine. Every peer polls its local players each frame and sends that state
	/// (230) to the others; a state is played delay frames later, once every player's state for
	/// that frame is in. Each state also carries the hash of the game state when it was polled,
	/// so peers see desyncs when the states of one frame disagree.
	/// </summary>
	public class Flow : HxObject
	{
		public static bool isActive = false;
		public static int delay = 0;
		public static int initialSeed = 0;
		public static int currentSeed = 0;
		/// <summary>With syncStart the flow starts at the end of the next Handle.update.</summary>
		public static bool syncStart = false;
		public static bool syncStartFlag = false;
		/// <summary>Delay change that the next local state carries to every peer.</summary>
		public static int delayDeltaNext = 0;
		/// <summary>Milliseconds to wait for a missing player's input before dropping it.</summary>
		public static int timeout = 10000;
		public static string dumpDirectory = "dumps";
		public static string dumpPrefix = "";
		public static bool detectDesyncs = true;
		public static bool dropOnDesyncs = false;

		public static Action onStart;
		public static Action onEnd;
		public static Action onFrame;
		/// <summary>Called at each poll while waiting for missing input, with the time waited now and at the poll before (ms).</summary>
		public static Action<double, double> onSyncWait;
		public static Action<Buffer> onStateHash;
		public static Action<int> onDesync;
		public static Action<int> onResync;
		public static Action<int, int> onDelayChange;
		/// <summary>Chat packets that arrive during the flow; Lobby.onMessage when not set.</summary>
		public static Action<string, int, int> onMessage;

		static Buffer hashBuffer = new Buffer(1024);
		static double waitStart = -1;
		static double waitLast = 0;
		static bool desynced = false;
		static Dictionary<int, int> skip = new Dictionary<int, int>();
		static HashSet<int> leaving = new HashSet<int>();

		public Flow(EmptyObject empty)
		{
		}

		public Flow()
		{
		}

		static State blank()
		{
			var s = new State();
			s.seed = initialSeed;
			return s;
		}

		public static void start()
		{
			if (isActive)
				return;
			isActive = true;
			MP.currentFrame = 0;
			MP.currentTime = 0;
			MP.currentTimeAcc = 0;
			currentSeed = initialSeed;
			MpTools.randomSetSeed(initialSeed);
			delayDeltaNext = 0;
			waitStart = -1;
			desynced = false;
			skip.Clear();
			leaving.Clear();
			Lobby.isLocked = true;
			for (int i = 0; i < Player.list.length; i++)
			{
				var p = (Player) Player.list[i];
				if (p == null)
					continue;
				p.destroyStates();
				p.current = blank();
				p.previous = blank();
				for (int k = 0; k < delay; k++)
					p.states.push(blank());
				p.isViewed = p.uid == MP.uid;
			}
			if (Debug.state)
				Debug.log("State", "Flow started with seed " + initialSeed + " and delay " + delay + ".");
			Action a = onStart;
			if (a != null)
				a();
		}

		/// <summary>Ends the flow; players keep their slots and get fresh states.</summary>
		public static void reset()
		{
			if (!isActive)
				return;
			isActive = false;
			syncStartFlag = false;
			delayDeltaNext = 0;
			Lobby.isLocked = false;
			for (int i = 0; i < Player.list.length; i++)
			{
				var p = (Player) Player.list[i];
				if (p == null)
					continue;
				p.destroyStates();
				p.current = new State();
				p.previous = new State();
			}
			if (Replay.isRecording || Replay.isPlaying)
				Replay.reset();
			Action a = onEnd;
			if (a != null)
				a();
		}

		/// <summary>One lockstep frame; while some player's input is missing it first waits for it, polling the network, until the timeout drops that player.</summary>
		public static void update()
		{
			if (!isActive)
				return;
			if (Replay.isPlaying)
				Replay.readNext();
			int missing;
			while ((missing = missingSlots()) != 0)
			{
				double now = MpTools.getTimer();
				if (waitStart < 0)
				{
					waitStart = now;
					waitLast = 0;
				}
				double waited = now - waitStart;
				Action<double, double> w = onSyncWait;
				if (w != null)
					w(waited, waitLast);
				waitLast = waited;
				if (waited <= timeout)
				{
					Thread.Sleep(1);
					NetCore.update();
					if (!isActive)
						return;
					continue;
				}
				for (int i = 0; i < Player.list.length; i++)
				{
					var p = (Player) Player.list[i];
					if (p == null || (missing & (1 << (i & 31))) == 0)
						continue;
					if (Debug.state)
						Debug.log("State", "Timed out waiting for slot " + (i + 1) + ".");
					NetLink link = Link.getLink(p.uid);
					leave(p.uid);
					if (link != null)
					{
						Link.remove(link);
						link.destroy(true);
					}
				}
			}
			waitStart = -1;

			if (detectDesyncs && onStateHash != null)
			{
				hashBuffer.position = 0;
				onStateHash(hashBuffer);
				currentSeed = MpTools.crc32(hashBuffer, 0, hashBuffer.position);
			}

			var o = MpTools.@out;
			for (int i = 0; i < Player.list.length; i++)
			{
				var p = (Player) Player.list[i];
				if (p == null)
					continue;
				bool local = p.uid == MP.uid;
				if (!local && p.states.length == 0)
					p.states.push(leavingState());
				p.advance(i);
				if (local && Link.list.length > 0)
				{
					o.position = 0;
					o.writeByteUnsigned(230);
					o.writeIntSigned(MP.currentFrame);
					o.writeByteUnsigned(i);
					p.next.write(o);
					Link.send(o);
				}
			}

			int delta = 0;
			var gone = new List<int>();
			for (int i = 0; i < Player.list.length; i++)
			{
				var p = (Player) Player.list[i];
				if (p == null || p.current == null)
					continue;
				var events = p.current.events;
				for (int k = 0; k < events.length; k++)
				{
					var e = (StateEvent) events[k];
					if (e.index == 0)
						gone.Add(i);
					else if (e.index == 1)
						p.uid = Runtime.toInt(e.@params[0]);
					else if (e.index == 3)
						delta += Runtime.toInt(e.@params[0]);
				}
			}
			if (delta != 0)
				applyDelay(delay + delta);

			checkSync();
			if (Replay.isRecording)
				Replay.writeNext();
			Action f = onFrame;
			if (f != null)
				f();

			foreach (int i in gone)
				removePlayer(i);
			MP.currentFrame++;
			MP.currentTimeAcc += 1000000 / MP.framerate;
			MP.currentTime += MP.currentTimeAcc / 1000;
			MP.currentTimeAcc %= 1000;
			Meta.next();
		}

		static int missingSlots()
		{
			int missing = 0;
			for (int i = 0; i < Player.list.length; i++)
			{
				var p = (Player) Player.list[i];
				if (p != null && p.uid != MP.uid && p.states.length == 0)
					missing |= 1 << (i & 31);
			}
			return missing;
		}

		static State leavingState()
		{
			var s = blank();
			s.events.push(StateEvent.Leaving);
			return s;
		}

		/// <summary>The players of uid leave once the states already queued for them are played.</summary>
		public static void leave(int uid)
		{
			for (int i = 0; i < Player.list.length; i++)
			{
				var p = (Player) Player.list[i];
				if (p == null || p.uid != uid || leaving.Contains(i))
					continue;
				leaving.Add(i);
				p.states.push(leavingState());
			}
		}

		static void removePlayer(int slot)
		{
			var p = (Player) Player.list[slot];
			leaving.Remove(slot);
			if (p == null)
				return;
			if (Debug.state)
				Debug.log("State", "Slot " + (slot + 1) + " left the game.");
			p.destroy();
			Player.list[slot] = null;
			Action<int> d = Player.onDeparture;
			if (d != null)
				d(slot);
			Action<int> c = Player.onChange;
			if (c != null)
				c(slot);
		}

		/// <summary>
		/// Applied by every peer on the same frame: a longer delay puts copies of the current state
		/// before each player's queue, a shorter one drops queued states (or ones still to come).
		/// </summary>
		static void applyDelay(int next)
		{
			if (next < 0)
				next = 0;
			int old = delay, d = next - old;
			delay = next;
			for (int i = 0; i < Player.list.length; i++)
			{
				var p = (Player) Player.list[i];
				if (p == null)
					continue;
				for (int k = 0; k < d; k++)
					p.states.insert(0, p.current.clone(true));
				int drop = -d;
				while (drop > 0 && p.states.length > 0)
				{
					((State) p.states[0]).destroy();
					p.states.splice(0, 1);
					drop--;
				}
				if (drop > 0)
				{
					int s;
					skip.TryGetValue(i, out s);
					skip[i] = s + drop;
				}
			}
			if (Debug.state)
				Debug.log("State", "Input delay changed from " + old + " to " + next + ".");
			Action<int, int> a = onDelayChange;
			if (a != null)
				a(old, next);
		}

		/// <summary>Asks all peers to change the input delay, through the next local state.</summary>
		public static bool changeDelay(int frames)
		{
			if (!isActive)
			{
				delay = frames;
				return true;
			}
			if (Slot.findLocal() < 0)
				return false;
			delayDeltaNext = frames - delay;
			return true;
		}

		static void checkSync()
		{
			if (!detectDesyncs)
				return;
			int refSlot = Slot.findLocal();
			if (refSlot < 0)
				refSlot = Slot.findActive();
			if (refSlot < 0)
				return;
			int seed = Slot.getSeed(refSlot), flags = 0;
			for (int i = 0; i < Player.list.length; i++)
				if (Slot.isActive(i) && !leaving.Contains(i) && Slot.getSeed(i) != seed)
					flags |= 1 << (i & 31);
			if (flags != 0 && !desynced)
			{
				desynced = true;
				if (Debug.warnings)
					Debug.log("Warning", "Desync at frame " + MP.currentFrame + ".");
				Action<int> a = onDesync;
				if (a != null)
					a(flags);
				if (dropOnDesyncs && Status.isServer)
					for (int i = 0; i < Player.list.length; i++)
						if ((flags & (1 << (i & 31))) != 0 && Slot.isRemote(i))
							Slot.drop(i);
			}
			else if (flags == 0 && desynced)
			{
				desynced = false;
				Action<int> a = onResync;
				if (a != null)
					a(flags);
			}
		}

		/// <summary>Packets during the flow: remote states (230), departures (244), chat; others go on.</summary>
		public static void handle(NetLink link, Buffer buf)
		{
			int start = buf.position;
			int cmd = buf.readByteUnsigned();
			switch (cmd)
			{
				case 230:
				{
					buf.readIntSigned();
					int slot = buf.readByteUnsigned();
					var s = new State();
					s.read(buf);
					var p = slot < Player.list.length ? (Player) Player.list[slot] : null;
					int n;
					if (p == null || p.uid != link.uid || leaving.Contains(slot))
						s.destroy();
					else if (skip.TryGetValue(slot, out n) && n > 0)
					{
						skip[slot] = n - 1;
						s.destroy();
					}
					else
						p.states.push(s);
					break;
				}
				case 244:
					buf.readIntUnsigned();
					if (Debug.state)
						Debug.log("State", link.print() + " left the game.");
					leave(link.uid);
					Link.remove(link);
					link.destroy(false);
					if (link == NetCore.serverLink)
						NetCore.serverLink = null;
					break;
				case 253:
				{
					int slot = buf.readByteUnsigned();
					string text = buf.readString();
					Action<string, int, int> m = onMessage ?? Lobby.onMessage;
					if (m != null)
						m(text, slot == 255 ? -1 : slot, link.uid);
					break;
				}
				default:
					buf.position = start;
					if (Status.isServer)
						Server.handle(link, buf);
					else
						Client.handle(link, buf);
					break;
			}
		}
	}
}
