using haxe.lang;

namespace draterex.core
{
	/// <summary>
	/// Log switches of the library: state changes, warnings, the reliable layer and raw packets.
	/// </summary>
	public class Debug : HxObject
	{
		public static bool state = true;
		public static bool warnings = true;
		public static bool rel = true;
		public static bool packets = false;

		public static void init()
		{
		}

		public static void log(string type, string text)
		{
			UnityEngine.Debug.Log("[MP " + type + "] " + text);
		}

		/// <summary>Target of haxe.Log.trace.</summary>
		public static void logHaxe(object v, object infos)
		{
			log("Trace", Runtime.toString(v));
		}
	}
}
