/*
 * Reads and sends per-player text. send picks a slot, turns away players whose uid is not the
 * local MP.uid, and then acts according to the static mode. It can broadcast the text over Link,
 * raise Lobby.onMessage, and queue it on the player's texts.
 */
using System;
using draterex.input;
using haxe.lang;
using haxe.root;
using draterex.core;

namespace draterex {
	namespace input {
		public class Text : HxObject {
			/// <summary>
			/// Below 0: nothing is broadcast, and sending for a missing player fails. Exactly 0:
			/// the text is both broadcast and queued. Above 0: the text is broadcast only.
			/// </summary>
			public static int mode = -1;
			
			public Text(EmptyObject empty) {
			}
			
			public Text() {
				unchecked {
					Text.__hx_ctor_dp_input_Text(this);
				}
			}
			
			
			public static void __hx_ctor_dp_input_Text(Text __hx_this) {
			}
			
			
			/// <summary>
			/// Returns the text of the player's current state, or empty when the slot holds no
			/// player.
			/// </summary>
			public static string get(int player) {
				Player p = ((Player) (global::draterex.Player.list[((int) (player) )]) );
				if ((p != null)) {
					return p.current.text;
				}
				
				return global::System.String.Empty;
			}
			
			
			public static bool send(string text) {
				return global::draterex.input.Text.send(text, default(global::haxe.lang.Null<int>));
			}
			
			
			public static bool send(string text, global::haxe.lang.Null<int> player) {
				// With no player given, the local slot is used.
				int slot = (( (player.hasValue==false) ) ? (global::draterex.Slot.findLocal()) : (player.value));
				Player p = ((Player) (global::draterex.Player.list[((int) (slot) )]) );
				if ((p == null)) {
					if ((global::draterex.input.Text.mode < 0)) {
						return false;
					}
					
				}
				 else {
					if ((p.uid != global::draterex.MP.uid)) {
						return false;
					}
					
				}
				
				if ((global::draterex.input.Text.mode >= 0)) {
					Buffer buffer = global::draterex.core.MpTools.@out;
					// A negative slot is sent as 255 so that it fits one unsigned byte.
					int slotByte = ((int) ((( (slot < 0) ) ? (255) : (slot))) );
					buffer.position = 0;
					buffer.writeByteUnsigned(253);
					buffer.writeByteUnsigned(slotByte);
					buffer.writeString(text);
					global::draterex.Link.send(buffer);
					Action<string, int, int> evt = global::draterex.Lobby.onMessage;
					int uid = global::draterex.MP.uid;
					if ((evt != null)) {
						evt(text, slot, uid);
					}
					
				}
				
				if (((global::draterex.input.Text.mode <= 0) && !((p == null)))) {
					p.texts.push(text);
				}
				
				return true;
			}
			
		}
	}
}
