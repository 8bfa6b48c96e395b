/*
 * Static gamepad queries forwarded to Meta.adapter. count and isConnected always reach the
 * adapter, while button and axis return 0 whenever isEnabled is false, so reads can be muted
 * without touching the adapter.
 */
using draterex;
using HaxeRuntime;
using haxe.lang;
using haxe.root;
using draterex.core;
using draterex.input;
using Steamworks;


namespace draterex.device{
	public class Gamepad : haxe.lang.HxObject{
		
		/// <summary>
		/// Shared switch read on every button and axis call; it starts enabled.
		/// </summary>
		public static bool isEnabled = true;

		public Gamepad(haxe.lang.EmptyObject empty){
		}
		
		public Gamepad(){
			draterex.device.Gamepad.__hx_ctor_dp_device_Gamepad(this);
		}


		public static int count{
			get{
				return _get_count();
			}
		}
		
		public static void __hx_ctor_dp_device_Gamepad(draterex.device.Gamepad __hx_this)
		{
		}
		
		private static int _get_count(){
			return draterex.input.Meta.adapter.getGamepadSlotCount();
		}
		
		public static bool isConnected(int index){
			return draterex.input.Meta.adapter.getGamepadConnected(((int) (index) ));
		}
		
		public static double button(int index, int buttonIndex){
			if (draterex.device.Gamepad.isEnabled)
			{
				return ((double) (draterex.input.Meta.adapter.getGamepadButton(((int) (index) ), ((int) (buttonIndex) )) ));
			}
			else
			{
				return ((double) (0) );
			}
		}

		public static double axis(int index, int axisIndex){
			if (draterex.device.Gamepad.isEnabled)
			{
				return ((double) (draterex.input.Meta.adapter.getGamepadAxis(((int) (index) ), ((int) (axisIndex) )) ));
			}
			else
			{
				return ((double) (0) );
			}
		}
	}
}
