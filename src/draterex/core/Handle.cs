/*
 * Drives the library's lifecycle. init and exit reset MP state, and exit also cleans up Steam.
 * update polls network, hub and input each frame, then either steps the active flow or ticks the
 * lobby clock. advance resets a running flow.
 */
using draterex;
using HaxeRuntime;
using haxe.lang;
using haxe.root;
using draterex.core;
using draterex.input;
using Steamworks;


namespace draterex.core{
	public class Handle : haxe.lang.HxObject{
		public Handle(haxe.lang.EmptyObject empty){
		}
		
		public Handle(){
			draterex.core.Handle.__hx_ctor_dp_core_Handle(this);
		}
		
		
		public static void __hx_ctor_dp_core_Handle(draterex.core.Handle __hx_this)
		{
		}

		
		public static void init(){
			draterex.MP.reset();
		}

		
		public static void update(){
			draterex.net.NetCore.update();
			draterex.Hub.update();
			draterex.input.Meta.update();
			if (draterex.Flow.isActive)
			{
				draterex.Flow.update();
			}
			else
			{
				draterex.Lobby.update();
				draterex.input.Meta.next();
				draterex.MP.currentFrame++;
				// Keeps a microsecond remainder: at 60 fps each frame adds 16666 µs, so 16 ms go
				// to currentTime and 666 carry over; the next frame then adds 17 ms.
				draterex.MP.currentTimeAcc += 1000000 / draterex.MP.framerate;
				draterex.MP.currentTime += draterex.MP.currentTimeAcc / 1000;
				draterex.MP.currentTimeAcc %= 1000;
			}
			// Handled after the flow or lobby step, so a requested start runs at the end of the
			// current update.
			if (draterex.Flow.syncStartFlag)
			{
				draterex.Flow.syncStartFlag = false;
				draterex.Flow.start();
			}
		}

		
		public static void advance(){
			if (draterex.Flow.isActive)
			{
				draterex.Flow.reset();
			}
		}

		
		public static void exit(){
			draterex.MP.reset();
			draterex.steam.Steam.cleanup();
		}
	}
}
