/*
 * Reads Unity's legacy Input class and reports each query as a number. Keys, mouse buttons and
 * gamepad buttons come back as 1 or 0, and axes and the mouse as their raw readings. Integer codes
 * from the caller are turned into Unity KeyCode values or axis-name strings through fixed switch
 * tables just before each poll. The class keeps no state, and each query reads Unity when it is
 * called, except the gamepad connection and slot count, which are constants. The two Haxe field
 * hooks at the end let dynamic callers reach the same methods by a hash of the method name.
 */
using draterex.input.ast;
using haxe.lang;
using System;
using UnityEngine;

namespace draterex.input.adapters{
    public class InAdpUnity : HxObject, InputAdapter {

		/// <summary>
		/// This constructor runs no construction logic; the parameterless one calls the static ctor
		/// hook, which is itself empty.
		/// </summary>
		public InAdpUnity( EmptyObject empty ){}
		public InAdpUnity(){
			global::draterex.input.adapters.InAdpUnity.__hx_ctor_dp_input_adapters_InAdpUnity(this);
		}

		public static void __hx_ctor_dp_input_adapters_InAdpUnity( global::draterex.input.adapters.InAdpUnity __hx_this ) {
		}

		/// <summary>
		/// Maps a caller key code onto a Unity KeyCode, then returns 1 while that key is held and 0
		/// otherwise. Only 13, 27, 32 and 37 through 40 get a KeyCode of their own; for example
		/// keyCode 38 becomes KeyCode 273 before Input.GetKey is called.
		/// </summary>
		public virtual double getKey( int keyCode ) {//draterex.input.adapters.InAdpUnity::getKey
			KeyCode key = ((KeyCode) (0) );
			int __temp_key9 = ( keyCode );
			switch (__temp_key9) {
			case 13:
			{
				key = ((KeyCode) (13) );
			}
			break;
			case 27:
			{
				key = ((KeyCode) (27) );
			}
			break;
			case 32:
			{
				key = ((KeyCode) (32) );
			}
			break;
			// Codes 33 through 36 match a case but leave key at its zero start value, so they poll
			// the same KeyCode as any unmapped code.
			case 33:
			{
			}
			break;
			case 34:
			{
			}
			break;
			case 35:
			{
			}
			break;
			case 36:
			{
			}
			break;
			case 37:
			{
				key = ((KeyCode) (276) );
			}
			break;
			case 38:
			{
				key = ((KeyCode) (273) );
			}
			break;
			case 39:
			{
				key = ((KeyCode) (275) );
			}
			break;
			case 40:
			{
				key = ((KeyCode) (274) );
			}
			break;
			// Any other code also polls KeyCode zero rather than throwing.
			default:
			{
				key = ((KeyCode) (0) );
			}
			break;
			}
			// GetKey reports held state, not a press edge; the bool becomes 1.0 or 0.0 so buttons
			// share the double result type of the axis methods.
			return ((bool) (Input.GetKey(key)) ) ? ((double) (1) ) : ((double) (0) );
		}


		/// <summary>
		/// Picks a Unity joystick-button KeyCode from a pad index and a button number; pad 0 uses
		/// codes from 350 and pad 1 codes from 370, with the same button layout in each. Button 5,
		/// buttons above 8, and any index other than 0 or 1 fall back to KeyCode zero.
		/// </summary>
		public virtual double getGamepadButton( int index, int button ) {//draterex.input.adapters.InAdpUnity::getGamepadButton
			KeyCode key = ((KeyCode) (0) );
			int __temp_key11 = ( index );
			switch (__temp_key11) {
			case 0:
			{
				int __temp_key12 = ( button );
				switch (__temp_key12) {
				case 0:
				{
					key = ((KeyCode) (350) );
				}
				break;
				case 1:
				{
					key = ((KeyCode) (351) );
				}
				break;
				case 2:
				{
					key = ((KeyCode) (352) );
				}
				break;
				case 3:
				{
					key = ((KeyCode) (353) );
				}
				break;
				// The offsets do not follow button order: button 4 takes 355 while button 6 takes
				// 354, and buttons 7 and 8 take 357 and 356. The pad 1 table mirrors this, so a
				// change to one table has to be made in both to keep the pads alike.
				case 4:
				{
					key = ((KeyCode) (355) );
				}
				break;
				case 6:
				{
					key = ((KeyCode) (354) );
				}
				break;
				case 7:
				{
					key = ((KeyCode) (357) );
				}
				break;
				case 8:
				{
					key = ((KeyCode) (356) );
				}
				break;
				default:
				{
					key = ((KeyCode) (0) );
				}
				break;
				}

			}
			break;
			case 1:
			{
				int __temp_key13 = ( button );
				switch (__temp_key13) {
				case 0:
				{
					key = ((KeyCode) (370) );
				}
				break;
				case 1:
				{
					key = ((KeyCode) (371) );
				}
				break;
				case 2:
				{
					key = ((KeyCode) (372) );
				}
				break;
				case 3:
				{
					key = ((KeyCode) (373) );
				}
				break;
				case 4:
				{
					key = ((KeyCode) (375) );
				}
				break;
				case 6:
				{
					key = ((KeyCode) (374) );
				}
				break;
				case 7:
				{
					key = ((KeyCode) (377) );
				}
				break;
				case 8:
				{
					key = ((KeyCode) (376) );
				}
				break;
				default:
				{
					key = ((KeyCode) (0) );
				}
				break;
				}

			}
			break;
			// Only pads 0 and 1 have tables here.
			default:
			{
				key = ((KeyCode) (0) );
			}
			break;
			}
			return ((bool) (Input.GetKey(key)) ) ? ((double) (1) ) : ((double) (0) );
		}


		/// <summary>
		/// Builds a Unity input-axis name from an axis prefix and the 1-based pad number, then
		/// returns its raw value with no smoothing. For index 0 and axis 2 the name is "R_XAxis_1".
		/// Axis numbers outside 0 to 5 return 0 without calling Unity. The index is not
		/// range-checked, so the named axes must be defined in the project's input settings for
		/// each pad number that is queried.
		/// </summary>
		public virtual double getGamepadAxis( int index, int axis ) {//draterex.input.adapters.InAdpUnity::getGamepadAxis
			string name = default(string);
			int __temp_key14 = ( axis );
			switch (__temp_key14) {
			case 0:
			{
				name = "L_XAxis_";
			}
			break;
			case 1:
			{
				name = "L_YAxis_";
			}
			break;
			case 2:
			{
				name = "R_XAxis_";
			}
			break;
			case 3:
			{
				name = "R_YAxis_";
			}
			break;
			case 4:
			{
				name = "DPad_XAxis_";
			}
			break;
			case 5:
			{
				name = "DPad_YAxis_";
			}
			break;
			default:
			{
				return ((double) (0) );
			}
			}
			// Adding 1 makes pad 0 read the axes whose names end in 1.
			return ((double) (Input.GetAxisRaw((("" + ((object) (name) )) + ((index + 1))))) );
		}


		/// <summary>
		/// Returns true for every index, so a caller can't tell a missing pad from an idle one.
		/// </summary>
		public virtual bool getGamepadConnected( int index ) {//draterex.input.adapters.InAdpUnity::getGamepadConnected
			return true;
		}


		/// <summary>
		/// Fixed at four slots; nothing here asks Unity how many pads are present.
		/// </summary>
		public virtual int getGamepadSlotCount() {//draterex.input.adapters.InAdpUnity::getGamepadSlotCount
			return 4;
		}


		/// <summary>
		/// Passes the button number straight to Unity, which numbers the primary button 0.
		/// </summary>
		public virtual double getMouseButton( int button ) {//draterex.input.adapters.InAdpUnity::getMouseButton
			return ((bool) (Input.GetMouseButton(button)) ) ? ((double) (1) ) : ((double) (0) );
		}


		/// <summary>
		/// Screen position in pixels as Unity reports it, with y measured up from the bottom edge.
		/// </summary>
		public virtual double getMouseX() {//draterex.input.adapters.InAdpUnity::getMouseX
			return ((double) (Input.mousePosition.x) );
		}


		public virtual double getMouseY() {//draterex.input.adapters.InAdpUnity::getMouseY
			return ((double) (Input.mousePosition.y) );
		}


		/// <summary>
		/// Only the vertical scroll delta for this frame is used; horizontal scroll is dropped.
		/// </summary>
		public virtual double getMouseWheel() {//draterex.input.adapters.InAdpUnity::getMouseWheel
			return ((double) (Input.mouseScrollDelta.y) );
		}


		/// <summary>
		/// Resolves a method for dynamic Haxe access by its precomputed name hash and returns a
		/// Closure bound to this instance. The field string is used only when the hash is not one
		/// of these methods and the lookup passes to the base class.
		/// </summary>
		public override object __hx_getField(string field, int hash, bool throwErrors, bool isCheck, bool handleProperties) {
			switch (hash) {
				case 1214567369:
				{
					return  new Closure(this, "getMouseX", 1214567369);
				}
				case 1214567370:
				{
					return  new Closure(this, "getMouseY", 1214567370);
				}
				default:
				{
					switch (hash) {
						case 881045150:
						{
							return  new Closure(this, "getGamepadConnected", 881045150);
						}
						case 1007430086:
						{
							return  new Closure(this, "getGamepadSlotCount", 1007430086);
						}
						case 1140425836:
						{
							return  new Closure(this, "getMouseWheel", 1140425836);
						}
						case 1460070657:
						{
							return  new Closure(this, "getMouseButton", 1460070657);
						}
						case 1483333868:
						{
							return  new Closure(this, "getGamepadAxis", 1483333868);
						}
						case 1656950525:
						{
							return  new Closure(this, "getGamepadButton", 1656950525);
						}
						case 589349545:
						{
							return  new Closure(this, "getKey", 589349545);
						}
						default:
						{
							return base.__hx_getField(field, hash, throwErrors, isCheck, handleProperties);
						}
					}

				}
			}
		}


		/// <summary>
		/// Calls the method selected by name hash, taking arguments from dynargs in order and
		/// converting each with Runtime.toInt. Unknown hashes go to the base class.
		/// </summary>
		public override object __hx_invokeField(string field, int hash, global::haxe.root.Array dynargs) {
			switch (hash) {
				case 1214567369:
				{
					return this.getMouseX();
				}
				case 1214567370:
				{
					return this.getMouseY();
				}
				default:
				{
					switch (hash) {
						case 589349545:
						{
							return this.getKey(((int) (global::haxe.lang.Runtime.toInt(dynargs[0])) ));
						}
						case 881045150:
						{
							return this.getGamepadConnected(((int) (global::haxe.lang.Runtime.toInt(dynargs[0])) ));
						}
						case 1007430086:
						{
							return this.getGamepadSlotCount();
						}
						case 1140425836:
						{
							return this.getMouseWheel();
						}
						case 1460070657:
						{
							return this.getMouseButton(((int) (global::haxe.lang.Runtime.toInt(dynargs[0])) ));
						}
						case 1483333868:
						{
							return this.getGamepadAxis(((int) (global::haxe.lang.Runtime.toInt(dynargs[0])) ), ((int) (global::haxe.lang.Runtime.toInt(dynargs[1])) ));
						}
						case 1656950525:
						{
							return this.getGamepadButton(((int) (global::haxe.lang.Runtime.toInt(dynargs[0])) ), ((int) (global::haxe.lang.Runtime.toInt(dynargs[1])) ));
						}
						default:
						{
							return base.__hx_invokeField(field, hash, dynargs);
						}
					}

				}
			}
		}


	}
}
