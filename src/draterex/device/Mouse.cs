/*
 * Tracks mouse state from the input adapter. update adds wheel readings into wheelDeltaNext,
 * possibly several times, and next samples the position, sets moved, commits the collected wheel
 * movement to wheelDelta and clears the collector, so next is meant to run once per step after the
 * updates. Button properties query the adapter live on each read. Every read path checks isEnabled
 * first.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace draterex.device
{
	public class Mouse : haxe.lang.HxObject
	{
		public static double btMiddle
		{
			get
			{
				return draterex.device.Mouse._get_btMiddle();
			}
			
		}
		
		
		public static double btRight
		{
			get
			{
				return draterex.device.Mouse._get_btRight();
			}
			
		}
		
		
		public static double btLeft
		{
			get
			{
				return draterex.device.Mouse._get_btLeft();
			}
			
		}
		
		
		/// <summary>
		/// Shared switch for all mouse reads. While it is false, the buttons read 0, next stops
		/// sampling, and update stops collecting wheel input.
		/// </summary>
		public static bool isEnabled;

		public static double x;

		public static double y;

		public static haxe.lang.Function onVecX;

		public static haxe.lang.Function onVecY;

		public static bool moved;

		/// <summary>
		/// Wheel movement committed by the last next call; wheelDeltaNext collects adapter readings
		/// between calls.
		/// </summary>
		public static double wheelDelta;

		public static double wheelDeltaNext;

		static Mouse()
		{
			unchecked
			{
				draterex.device.Mouse.isEnabled = true;
				draterex.device.Mouse.x = 0.0;
				draterex.device.Mouse.y = 0.0;
				draterex.device.Mouse.onVecX = default(haxe.lang.Function);
				draterex.device.Mouse.onVecY = default(haxe.lang.Function);
				draterex.device.Mouse.moved = false;
				draterex.device.Mouse.wheelDelta = 0.0;
				draterex.device.Mouse.wheelDeltaNext = 0.0;
			}
		}
		
		
		public Mouse(haxe.lang.EmptyObject empty)
		{
		}
		
		public Mouse()
		{
			unchecked
			{
				draterex.device.Mouse.__hx_ctor_dp_device_Mouse(this);
			}
		}
		
		public static void __hx_ctor_dp_device_Mouse(Mouse __hx_this)
		{
			
		}
		
		
		/// <summary>
		/// The three button getters pass index 0 for left, 1 for right and 2 for middle to the
		/// adapter, and give 0 while input is disabled.
		/// </summary>
		private static double _get_btLeft()
		{
			unchecked
			{
				if (draterex.device.Mouse.isEnabled) {
					return ((double) (draterex.input.Meta.adapter.getMouseButton(0)) );
				}
				 else {
					return 0;
				}
				
			}
		}
		
		
		private static double _get_btRight()
		{
			unchecked
			{
				if (draterex.device.Mouse.isEnabled) {
					return ((double) (draterex.input.Meta.adapter.getMouseButton(1)) );
				}
				 else {
					return 0;
				}
				
			}
		}
		
		
		private static double _get_btMiddle()
		{
			unchecked
			{
				if (draterex.device.Mouse.isEnabled) {
					return ((double) (draterex.input.Meta.adapter.getMouseButton(2)) );
				}
				 else {
					return 0;
				}
				
			}
		}
		
		
		/// <summary>
		/// Compares the new adapter position with the stored one, so moved is true when either
		/// coordinate changed, then stores the position and commits the collected wheel movement.
		/// wheelDeltaNext is cleared on both branches, so wheel input gathered before disabling is
		/// dropped.
		/// </summary>
		public static void next()
		{
			unchecked
			{
				if (draterex.device.Mouse.isEnabled) {
					double mouseX = ((double) (draterex.input.Meta.adapter.getMouseX()) );
					double mouseY = ((double) (draterex.input.Meta.adapter.getMouseY()) );
					draterex.device.Mouse.moved = ( ! (( (draterex.device.Mouse.x == mouseX) )) || ( ! (( (draterex.device.Mouse.y == mouseY) ))) );
					draterex.device.Mouse.x = mouseX;
					draterex.device.Mouse.y = mouseY;
					draterex.device.Mouse.wheelDelta = draterex.device.Mouse.wheelDeltaNext;
				}
				 else {
					draterex.device.Mouse.moved = false;
					draterex.device.Mouse.wheelDelta = 0.0;
				}
				
				draterex.device.Mouse.wheelDeltaNext = 0.0;
			}
		}
		
		
		/// <summary>
		/// Adds the adapter's current wheel reading to the pending total; two calls before next
		/// with readings 1 and 2 give a wheelDelta of 3.
		/// </summary>
		public static void update()
		{
			unchecked
			{
				if (draterex.device.Mouse.isEnabled) {
					draterex.device.Mouse.wheelDeltaNext = draterex.device.Mouse.wheelDeltaNext + ((double) (draterex.input.Meta.adapter.getMouseWheel()) );
				}
				
			}
		}
	}
}
