/*
 * Static helpers over per-player sequences of Buffer objects held in Player.list. count, buffer
 * and size read the player's current.sequence and give 0 or null when the player slot is empty or
 * the index is out of range. send copies the first part of a buffer into a new Buffer and appends
 * it to the player's sequence field, not to current.sequence, and only when that player's uid
 * equals MP.uid.
 */
namespace draterex.input {
	using draterex.input;
	
	public class Sequence : global::haxe.lang.HxObject {
		
		public Sequence(global::haxe.lang.EmptyObject empty) {
		}
		
		
		public Sequence() {
			unchecked {
				#line 21 "src/draterex/input/Sequence.hx"
				global::draterex.input.Sequence.__hx_ctor_dp_input_Sequence(this);
			}
		}
		
		
		public static void __hx_ctor_dp_input_Sequence(global::draterex.input.Sequence __hx_this) {
		}
		
		
		/// <summary>
		/// The player argument is used directly as an index into Player.list, with no range check
		/// here; a null slot gives 0.
		/// </summary>
		public static int count(int player) {
			unchecked {
				#line 24 "src/draterex/input/Sequence.hx"
				if (( draterex.Player.list[player] != default(global::draterex.Player) )) {
					#line 24 "src/draterex/input/Sequence.hx"
					return ( ((global::draterex.Player) (global::draterex.Player.list[player]) ).current.sequence ).length;
				}
				#line 27 "src/draterex/input/Sequence.hx"
				return 0;
			}
		}
		
		
		/// <summary>
		/// Returns null for an empty player slot, a negative index, or an index at or past the end;
		/// with three buffers, index 3 gives null.
		/// </summary>
		public static global::draterex.Buffer buffer(int player, int index) {
			unchecked {
				#line 31 "src/draterex/input/Sequence.hx"
				if (( ( draterex.Player.list[player] != default(global::draterex.Player) ) && ( index >= 0 ) )) {
					#line 32 "src/draterex/input/Sequence.hx"
					global::haxe.root.Array<object> this1 = ((global::draterex.Player) (global::draterex.Player.list[player]) ).current.sequence;
					#line 32 "src/draterex/input/Sequence.hx"
					if (( index < this1.length )) {
						#line 32 "src/draterex/input/Sequence.hx"
						return ((global::draterex.Buffer) (this1[index]) );
					}
				}
				#line 38 "src/draterex/input/Sequence.hx"
				return default(global::draterex.Buffer);
			}
		}
		
		
		/// <summary>
		/// Length of the same buffer that buffer() would return, with 0 in every case where
		/// buffer() gives null.
		/// </summary>
		public static int size(int player, int index) {
			unchecked {
				#line 41 "src/draterex/input/Sequence.hx"
				if (( ( draterex.Player.list[player] != default(global::draterex.Player) ) && ( index >= 0 ) )) {
					#line 42 "src/draterex/input/Sequence.hx"
					global::haxe.root.Array<object> this1 = ((global::draterex.Player) (global::draterex.Player.list[player]) ).current.sequence;
					#line 42 "src/draterex/input/Sequence.hx"
					if (( index < this1.length )) {
						#line 42 "src/draterex/input/Sequence.hx"
						return ((global::draterex.Buffer) (this1[index]) ).length;
					}
				}
				#line 48 "src/draterex/input/Sequence.hx"
				return 0;
			}
		}
		
		
		/// <summary>
		/// Leaves both player and size unset, so the full overload picks Slot.findLocal() and the
		/// buffer's position.
		/// </summary>
		public static bool send(global::draterex.Buffer buffer) {
			unchecked {
				#line 51 "src/draterex/input/Sequence.hx"
				return global::draterex.input.Sequence.send(buffer, default(global::haxe.lang.Null<int>), default(global::haxe.lang.Null<int>));
			}
		}
		
		
		/// <summary>
		/// Sets player but leaves size unset, so buffer.position decides how much is copied.
		/// </summary>
		public static bool send(global::draterex.Buffer buffer, int player) {
			unchecked {
				#line 53 "src/draterex/input/Sequence.hx"
				return global::draterex.input.Sequence.send(buffer, new global::haxe.lang.Null<int>(player, true), default(global::haxe.lang.Null<int>));
			}
		}
		
		
		/// <summary>
		/// An unset player falls back to Slot.findLocal(), and an unset size falls back to
		/// buffer.position. A buffer at position 12 therefore yields a new Buffer of length 12
		/// filled from offset 0.
		/// </summary>
		public static bool send(global::draterex.Buffer buffer, global::haxe.lang.Null<int> player, global::haxe.lang.Null<int> size) {
			unchecked {
				#line 56 "src/draterex/input/Sequence.hx"
				int player1 = ((int) ((player.hasValue) ? (player.@value) : (global::draterex.Slot.findLocal())) );
				#line 57 "src/draterex/input/Sequence.hx"
				int size1 = ((int) ((size.hasValue) ? (size.@value) : (buffer.position)) );
				#line 59 "src/draterex/input/Sequence.hx"
				// Only a present player whose uid equals MP.uid gets the buffer; an empty slot or
				// any other uid returns false with nothing appended.
				if (( ( draterex.Player.list[player1] != default(global::draterex.Player) ) && ( ((global::draterex.Player) (global::draterex.Player.list[player1]) ).uid == global::draterex.MP.uid ) )) {
					#line 60 "src/draterex/input/Sequence.hx"
					// A new Buffer sized size1 is filled by blit from offset 0 of the source, so
					// the object pushed is not the caller's buffer.
					global::draterex.Buffer sndb = new global::draterex.Buffer(size1);
					#line 61 "src/draterex/input/Sequence.hx"
					sndb.blit(((int) (0) ), buffer, ((int) (0) ), size1);
					#line 62 "src/draterex/input/Sequence.hx"
					global::haxe.root.Array<object> this1 = ((global::draterex.Player) (global::draterex.Player.list[player1]) ).sequence;
					#line 62 "src/draterex/input/Sequence.hx"
					this1.push(sndb);
					#line 63 "src/draterex/input/Sequence.hx"
					return true;
				}
				#line 66 "src/draterex/input/Sequence.hx"
				return false;
			}
		}
	}
}
