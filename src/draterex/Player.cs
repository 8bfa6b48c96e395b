using System;
using draterex._Player;
using draterex.input;
using haxe.lang;

namespace draterex
{
	using State = input.State;
	public class Player : HxObject
	{
		#region Public events

		public static Action<int> onDeparture;

		public static Action<int, int> onSwap;

		public static Action<int> onChange;

		public static Action onReset;

		#endregion

		#region Public properties

		/// <summary>
		/// Unique identification number.
		/// </summary>
		public int uid;

		/// <summary>
		/// The alias of the player on this machine.
		/// Can only be configured before initialization.
		/// </summary>
		public static string localAlias = "Player";

		public string alias;

		public int gamepad;

		/// <summary>
		/// The binding contains mapping from MP.keyboard and MP.gamepad
		/// to the inputs used by the game. It should be instantly reconfigured before
		/// initializing MP each time the player controls the game in a new way.
		/// </summary>
		public Scheme scheme;

		/// <summary>
		/// The list of input states to use when polling the next data.
		/// Should not contain any null elements.
		/// </summary>
		public haxe.root.Array<object> states;

		public State async0;

		public State async1;

		/// <summary>
		/// The active input state at the current frame of the game loop.
		/// </summary>
		public State current;

		/// <summary>
		/// The previously active input state before the switch of `current`.
		/// This will be destroyed on the next switch.
		/// </summary>
		public State previous;

		/// <summary>
		/// The next active input state. This will well be cloned to other peers.
		/// </summary>
		public State next;

		public bool isRemote
		{
			get { return _get_isRemote(); }
		}

		public bool isLocal
		{
			get { return _get_isLocal(); }
		}

		/// <summary>
		/// Text messages waiting to be transferred to the other connected peers.
		/// The elements of this array list should be strings.
		/// </summary>
		public haxe.root.Array<object> texts;

		/// <summary>
		/// Input events for the next frame. More events can be added to this
		/// state in a asychronous matter, since their propagation is managed
		/// by the core.
		/// </summary>
		public haxe.root.Array<object> sequence;

		public bool isViewed = false;

		/// <summary>
		/// In a networked game, gets set to true when destroy is called.
		/// This is to avoid a race condition when resetting the game.
		/// </summary>
		public bool isDestroyed = false;

		public static haxe.root.Array<object> list;

		public static haxe.root.Array<object> @async;

		#endregion

		#region Public static internal properties

		public static ActivePlayerIterator activePlayers
		{
			get { return _get_activePlayers(); }
		}

		#endregion

		#region Constructor

		public Player (EmptyObject empty)
		{
		}

		public Player () 
		{
			__hx_ctor_dp_Player(this);
		}
		#endregion

		public bool isSync;

		/// <summary>
		/// Gets the player object with the specified index on the current timeline.
		/// Can access async players.
		/// </summary>
		/// <returns>Null or a player object that may be unintialized.</returns>
		public static Player getInstance (int index)
		{
			if (Flow.isActive)
				return (Player) list[index];
			else
				return (Player) @async[index];
		}

		private static ActivePlayerIterator _get_activePlayers ()
		{
			return new ActivePlayerIterator(list);
		}

		/// <summary>
		/// Sets, but does not create, the maximum amount of players in the game.
		/// This will clear all current player objects.
		/// </summary>
		public static int set_count (int count)
		{
			haxe.root.Array<object> list = Player.list;
			int len = list.length;
			// Trims from the end, destroying non-null players, then pads with null entries. Slots
			// stay empty until a Player object is assigned to them.
			while (len > count)
			{
				var player = (Player) list[--len];
				if (player != null)
					player.destroy();
				list.splice(len, 1);
			}
			
			while (len < count)
			{
				list.push(null);
				len++;
			}
			
			return count;
		}
		
		/// <summary>
		/// Use this function after enableAsync to reconfigure
		/// the scheme used by the player using the given slot.
		/// </summary>
		/// <returns>True on success.</returns>
		public static bool enableAsync (int slot)
		{
			return enableAsync(slot, null);
		}
		
		/// <summary>
		/// Assumes at least one other peer is using this function.
		/// Makes player input from this connection be recorded and visible in this peer.
		/// This has no effect on other peers in the game.
		/// </summary>
		/// <returns>True on success.</returns>
		public static bool enableAsync (int slot, Scheme scheme)
		{
			if (slot < 0)
				return false;
			// The async list is padded with nulls up to the slot. A Player is created only on
			// first use, and later calls just replace the scheme.
			while (@async.length <= slot)
				@async.push(null);
			Player player = (Player) @async[slot];
			if (player == null)
			{
				player = new Player();
				player.current = new State();
				player.previous = new State();
				@async[slot] = player;
			}
			player.scheme = scheme;
			return true;
		}

		/// <summary>
		/// Assumes at least one other peer is using this function
		/// to enable it's player input.
		/// Makes player input from this connection no longer be recorded in this peer.
		/// This has no effect on other peers in the game.
		/// </summary>
		/// <returns>True on success.</returns>
		public static bool disableAsync (int slot)
		{
			if (slot < 0 || slot >= @async.length)
				return false;
			Player player = (Player) @async[slot];
			if (player == null)
				return true;
			player.destroy();
			@async[slot] = null;
			// Trailing null entries are removed so the async list ends at the last enabled slot.
			int i = @async.length;
			while (i > 0 && (Player) @async[i - 1] == null)
				@async.splice(--i, 1);
			return true;
		}

		/// <summary>
		/// Destroys all players.
		/// </summary>
		public static void reset()
		{
			int i = 0;
			int l = list.length;
			for (i = 0; i < l; i++)
				if ((Player) list[i] != null)
					((Player) list[i]).destroy();
			list.splice(0, list.length);
			l = @async.length;
			for (i = 0; i < l; i++)
				if ((Player) @async[i] != null)
					((Player) @async[i]).destroy();
			@async.splice(0, @async.length);
			// Without an onReset handler, async slot 0 is enabled by default. With a handler,
			// setting up async slots is left to it.
			if (onReset == null)
				Player.enableAsync(0);
			else
			{
				Action _onReset = onReset;
				if (!Runtime.eq(_onReset, null))
					_onReset();
			}
		}

		public static void init ()
		{
			haxe.root.Array<object> newList = draterex.collections.ArrayList._new<object>();
			list = newList;
			@async = draterex.collections.ArrayList._new<object>();
		}

		public virtual void destroy ()
		{
			// A second destroy throws, because the arrays below are set to null and could not be
			// cleared again.
			if (isDestroyed)
				throw HaxeException.wrap("Trying to destroy a Player for a second time.");
			isDestroyed = true;
			if (async0 != null)
			{
				async0.destroy();
				async0 = null;
			}
			if (async1 != null)
			{
				async1.destroy();
				async1 = null;
			}
			// destroyStates must run while states, sequence and texts are still non-null, since it
			// walks those arrays.
			destroyStates();
			states.splice(0, states.length);
			states = null;
			texts.splice(0, texts.length);
			texts = null;
			var sequenceIterator = new haxe.root._Array.ArrayIterator<object>(sequence);
			while (sequenceIterator.hasNext())
			{
				var item = (Buffer) sequenceIterator.next();
				item.destroy();
			}
			sequence.splice(0, sequence.length);
			sequence = null;
		}

		public virtual void destroyStates ()
		{
			int i = states.length;
			while (--i >= 0)
			{
				((State) states[i]).destroy();
				states.splice(i, 1);
			}
			if (current != null)
			{
				current.destroy();
				current = null;
			}
			if (previous != null)
			{
				previous.destroy();
				previous = null;
			}
			i = sequence.length;
			while (--i >= 0)
			{
				((Buffer) sequence[i]).destroy();
				sequence.splice(i, 1);
			}
			texts.splice(0, texts.length);
		}

		public virtual void advance (int slot)
		{
			// Only the local player polls input. async1 becomes the new poll and async0 keeps the
			// previous one. A clone carries the poll with the queued buffers, one pending text and
			// any delay change into the state queue.
			if (uid == MP.uid)
			{
				async0.setTo(async1, false);
				async1.poll(scheme, slot);
				async1.seed = Flow.currentSeed;
				next = async1.clone(true);
				haxe.root.Array<object> pending = sequence;
				haxe.root.Array<object> s = next.sequence;
				int index = 0;
				int count = pending.length;
				while (index < count)
				{
					s.push((Buffer) pending[index]);
					index++;
				}
				// Pending buffers are removed from the list without being destroyed, because
				// next.sequence now holds them.
				int i = count;
				while (--i >= 0)
				{
					pending.splice(i, 1);
				}
				// Only one text is sent per frame; the rest stay queued for later frames.
				if (texts.length > 0)
				{
					next.text = Runtime.toString(texts[0]);
					texts.splice(0, 1);
				}
				var delayDelta = Flow.delayDeltaNext;
				if (delayDelta != 0)
				{
					next.events.push(StateEvent.DelayChange(delayDelta));
					// The delay change is consumed, so it is sent in only one state.
					Flow.delayDeltaNext = 0;
				}
				states.push(next);
			}
			// Each advance destroys the old previous state and makes the queue head current. The
			// states queue must not be empty at this point, for remote players as well.
			if (previous != null)
				previous.destroy();
			previous = current;
			current = (State) states[0];
			states.splice(0, 1);
		}

		public static void __hx_ctor_dp_Player (Player __hx_this)
		{
			__hx_this.isSync = true;
			__hx_this.isDestroyed = false;
			__hx_this.isViewed = false;
			// A gamepad value of -1 and a uid of -1 mean none is assigned yet, so a new player is
			// never local, since this peer's uid comes from UID.create.
			__hx_this.gamepad = -1;
			__hx_this.sequence = draterex.collections.ArrayList._new<object>();
			__hx_this.texts = draterex.collections.ArrayList._new<object>();
			__hx_this.next = null;
			__hx_this.previous = null;
			__hx_this.current = null;
			__hx_this.async1 = new State();
			__hx_this.async0 = new State();
			__hx_this.states = draterex.collections.ArrayList._new<object>();
			__hx_this.scheme = null;
			__hx_this.alias = "";
			__hx_this.uid = -1;
		}

		private bool _get_isLocal ()
		{
			return uid == MP.uid;
		}

		private bool _get_isRemote ()
		{
			return uid != MP.uid;
		}

		/// <summary>
		/// These Haxe reflection switches map field-name hashes to members. A new field needs
		/// matching cases in every switch and in __hx_getFields.
		/// </summary>
		public override double __hx_setField_f (string field, int hash, double value,
												bool handleProperties)
		{
			switch (hash)
			{
				case 159768737:
					{
						gamepad = (int) value;
						return value;
					}
				case 5841808:
					{
						uid = (int) value;
						return value;
					}
				default:
					{
						return base.__hx_setField_f(field, hash, value, handleProperties);
					}
			}
		}

		public override object __hx_setField (string field, int hash, object value,
											  bool handleProperties)
		{
			switch (hash)
			{
				case 1342264693:
					{
						async1 = (State) value;
						return value;
					}
				case 1342264692:
					{
						async0 = (State) value;
						return value;
					}
			}
			switch (hash)
			{
				case 1774616421:
					{
						isSync = Runtime.toBool(value);
						return value;
					}
				case 1386737295:
					{
						isDestroyed = Runtime.toBool(value);
						return value;
					}
				case 1052133774:
					{
						isViewed = Runtime.toBool(value);
						return value;
					}
				case 159768737:
					{
						gamepad = Runtime.toInt(value);
						return value;
					}
				case 1760370241:
					{
						sequence = haxe.root.Array<object>.__hx_cast<object>((haxe.root.Array) value);
						return value;
					}
				case 228150054:
					{
						texts = haxe.root.Array<object>.__hx_cast<object>((haxe.root.Array) value);
						return value;
					}
				case 1224901875:
					{
						next = (State) value;
						return value;
					}
				case 598785079:
					{
						previous = (State) value;
						return value;
					}
				case 1273207865:
					{
						current = (State) value;
						return value;
					}
				case 100391234:
					{
						states = haxe.root.Array<object>.__hx_cast<object>((haxe.root.Array) value);
						return value;
					}
				case 1086398501:
					{
						scheme = (Scheme) value;
						return value;
					}
				case 563171728:
					{
						alias = Runtime.toString(value);
						return value;
					}
				case 5841808:
					{
						uid = Runtime.toInt(value);
						return value;
					}
				default:
					{
						return base.__hx_setField(field, hash, value, handleProperties);
					}
			}
		}

		public override object __hx_getField (string field, int hash, bool throwErrors,
											  bool isCheck, bool handleProperties)
		{
			switch (hash)
			{
				case 1342264693:
					{
						return async1;
					}
				case 1342264692:
					{
						return async0;
					}
			}
			switch (hash)
			{
				case 1863059586:
					{
						return new Closure(this, "advance", 1863059586);
					}
				case 1408594396:
					{
						return new Closure(this, "destroyStates", 1408594396);
					}
				case 612773114:
					{
						return new Closure(this, "destroy", 612773114);
					}
				case 1774616421:
					{
						return isSync;
					}
				case 1386737295:
					{
						return isDestroyed;
					}
				case 302770713:
					{
						return new Closure(this, "get_isRemote", 302770713);
					}
				case 460377400:
					{
						return new Closure(this, "get_isLocal", 460377400);
					}
				case 1559377424:
				{
					return isRemote;
				}
				case 360082721:
				{
					return isLocal;
				}
				case 1052133774:
					{
						return isViewed;
					}
				case 159768737:
					{
						return gamepad;
					}
				case 1760370241:
					{
						return sequence;
					}
				case 228150054:
					{
						return texts;
					}
				case 1224901875:
					{
						return next;
					}
				case 598785079:
					{
						return previous;
					}
				case 1273207865:
					{
						return current;
					}
				case 100391234:
					{
						return states;
					}
				case 1086398501:
					{
						return scheme;
					}
				case 563171728:
					{
						return alias;
					}
				case 5841808:
					{
						return uid;
					}
				default:
					{
						return base.__hx_getField(field, hash, throwErrors, isCheck, handleProperties);
					}
			}
		}

		public override double __hx_getField_f (string field, int hash, bool throwErrors,
												bool handleProperties)
		{
			switch (hash)
			{
				case 159768737:
					{
						return gamepad;
					}
				case 5841808:
					{
						return uid;
					}
				default:
					{
						return base.__hx_getField_f(field, hash, throwErrors, handleProperties);
					}
			}
		}

		public override object __hx_invokeField (string field, int hash, haxe.root.Array dynargs)
		{
			switch (hash)
			{
				case 1863059586:
					{
						advance(Runtime.toInt(dynargs[0]));
						break;
					}
				case 1408594396:
					{
						destroyStates();
						break;
					}
				case 612773114:
					{
						destroy();
						break;
					}
				case 302770713:
					{
						return isRemote;
					}
				case 460377400:
					{
						return isLocal;
					}
				default:
					{
						return base.__hx_invokeField(field, hash, dynargs);
					}
			}
			return null;
		}

		public override void __hx_getFields (haxe.root.Array<object> baseArr)
		{
			baseArr.push("isSync");
			baseArr.push("isDestroyed");
			baseArr.push("isRemote");
			baseArr.push("isLocal");
			baseArr.push("isViewed");
			baseArr.push("gamepad");
			baseArr.push("sequence");
			baseArr.push("texts");
			baseArr.push("next");
			baseArr.push("previous");
			baseArr.push("current");
			baseArr.push("async1");
			baseArr.push("async0");
			baseArr.push("states");
			baseArr.push("scheme");
			baseArr.push("alias");
			baseArr.push("uid");
			base.__hx_getFields(baseArr);
		}
	}
}

namespace draterex._Player
{
	public class ActivePlayerIterator : HxObject
	{
		public haxe.root.Array<object> list;

		public int index;

		public int length;

		public Player value;

		public ActivePlayerIterator (EmptyObject empty)
		{
		}

		public ActivePlayerIterator (haxe.root.Array<object> subject)
		{
			__hx_ctor_dp__Player_ActivePlayerIterator(this, subject);
		}

		public static void __hx_ctor_dp__Player_ActivePlayerIterator (ActivePlayerIterator __hx_this,
																	  haxe.root.Array<object> subject)
		{
			// The length is captured at construction, so changes to the list's size later are not
			// seen by this iterator.
			__hx_this.list = subject;
			__hx_this.length = __hx_this.list.length;
			__hx_this.index = -1;
			__hx_this.value = null;
		}

		public override double __hx_setField_f (string field, int hash, double value,
												bool handleProperties)
		{
			switch (hash)
			{
				case 520590566:
					{
						length = (int) value;
						return value;
					}
				case 1041537810:
					{
						index = (int) value;
						return value;
					}
				default:
					{
						return base.__hx_setField_f(field, hash, value, handleProperties);
					}
			}
		}

		public override object __hx_setField (string field, int hash, object value,
											  bool handleProperties)
		{
			switch (hash)
			{
				case 834174833:
					{
						this.value = (Player) value;
						return value;
					}
				case 520590566:
					{
						length = Runtime.toInt(value);
						return value;
					}
				case 1041537810:
					{
						index = Runtime.toInt(value);
						return value;
					}
				case 1202920542:
					{
						list = haxe.root.Array<object>.__hx_cast<object>((haxe.root.Array) value);
						return value;
					}
				default:
					{
						return base.__hx_setField(field, hash, value, handleProperties);
					}
			}
		}

		public override object __hx_getField (string field, int hash, bool throwErrors,
											  bool isCheck, bool handleProperties)
		{
			switch (hash)
			{
				case 834174833:
					{
						return value;
					}
				case 520590566:
					{
						return length;
					}
				case 1041537810:
					{
						return index;
					}
				case 1202920542:
					{
						return list;
					}
				default:
					{
						return base.__hx_getField(field, hash, throwErrors, isCheck, handleProperties);
					}
			}
		}

		public override double __hx_getField_f (string field, int hash, bool throwErrors,
												bool handleProperties)
		{
			switch (hash)
			{
				case 520590566:
					{
						return length;
					}
				case 1041537810:
					{
						return index;
					}
				default:
					{
						return base.__hx_getField_f(field, hash, throwErrors, handleProperties);
					}
			}
		}

		public override void __hx_getFields (haxe.root.Array<object> baseArr)
		{
			baseArr.push("value");
			baseArr.push("length");
			baseArr.push("index");
			baseArr.push("list");
			base.__hx_getFields(baseArr);
		}
	}
}
