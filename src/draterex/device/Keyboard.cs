/*
 * Gates keyboard polling behind one static switch: check forwards a key code to the input adapter
 * and returns its reading as a double, or returns 0 while isEnabled is false.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace draterex.device
{
	public class Keyboard : haxe.lang.HxObject
	{
		/// <summary>
		/// Set to true in the static constructor; clearing it makes every check return 0 without
		/// asking the adapter.
		/// </summary>
		public static bool isEnabled;

		static Keyboard()
		{
			unchecked
			{
				draterex.device.Keyboard.isEnabled = true;
			}
		}
		
		
		public Keyboard(haxe.lang.EmptyObject empty)
		{
		}
		
		public Keyboard()
		{
			unchecked
			{
				draterex.device.Keyboard.__hx_ctor_dp_device_Keyboard(this);
			}
		}
		
		public static void __hx_ctor_dp_device_Keyboard(Keyboard __hx_this)
		{
			
		}
		
		public static double check(int keyCode)
		{
			unchecked
			{
				if (draterex.device.Keyboard.isEnabled) {
					return ((double) (draterex.input.Meta.adapter.getKey(keyCode)) );
				}
				 else {
					return 0;
				}
				
			}
		}
	}
}
