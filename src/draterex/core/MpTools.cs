/*
 * Shared utilities. The static constructor sets up the network adapter, a 1024-byte scratch output
 * buffer that Slot reuses for outgoing messages, a separate buffer for hex dumps, and the clock
 * origin. getTimer and sleep share timeOffset, so time spent sleeping is left out of the reported
 * time. random and randomSetSeed defer to MP hooks when set and to Unity's Random otherwise, and
 * crc32 and crc16 checksum a Buffer's raw bytes.
 */
using draterex;
using HaxeRuntime;
using System;
using haxe.lang;
using haxe.root;
using draterex.core;
using draterex.input;
using Steamworks;


namespace draterex.core{
	public class MpTools : haxe.lang.HxObject{
		
		public static global::draterex.net.Adapter adapter;

		/// <summary>
		/// Shared scratch buffer for outgoing messages: writers reset position to 0, and each
		/// message must be sent before the next writer reuses it.
		/// </summary>
		public static global::draterex.Buffer @out;
		
		public static global::draterex.Buffer printBufferBuffer;

		/// <summary>
		/// Milliseconds spent in sleep, subtracted by getTimer.
		/// </summary>
		public static double timeOffset;

		/// <summary>
		/// Sys.time() taken at class initialisation; this is the zero point of getTimer.
		/// </summary>
		public static double haxeTimeOffset;

		public MpTools(haxe.lang.EmptyObject empty){
		}
		
		public MpTools(){
			draterex.core.MpTools.__hx_ctor_dp_core_MpTools(this);
		}

		static MpTools(){
			{
				global::draterex.net.adapters.AdpSteamWrap this1 = new global::draterex.net.adapters.AdpSteamWrap();
				draterex.net.Adapter adapter = ((global::draterex.net.Adapter) (this1) );
				draterex.core.MpTools.adapter = ((global::draterex.net.Adapter) (adapter) );
			}
			{
				global::draterex.Buffer this1 = new global::draterex.Buffer(((int) (1024) ));
				draterex.core.MpTools.@out = ((global::draterex.Buffer) (this1) );
			}
			{
				global::draterex.Buffer this1 = new global::draterex.Buffer(((int) (1024) ));
				draterex.core.MpTools.printBufferBuffer = ((global::draterex.Buffer) (this1) );
			}
			draterex.core.MpTools.timeOffset = ((double) (0) );
			draterex.core.MpTools.haxeTimeOffset = ((double) (global::haxe.root.Sys.time()) );
			
		}
		
		public static void __hx_ctor_dp_core_MpTools(draterex.core.MpTools __hx_this)
		{
		}

		public static global::haxe.root.Array<T> makeArray<T>(){
			return MpTools.makeArray<T>(0, default(haxe.lang.Null<T>));
		}
		
		public static global::haxe.root.Array<T> makeArray<T>(int length){
			return MpTools.makeArray<T>(length, default(haxe.lang.Null<T>));
		}
		
		/// <summary>
		/// Assigns indices 0 to length-1 in order on an initially empty array. The shorter
		/// overloads pass a default Null&lt;T&gt;, whose value field fills every index.
		/// </summary>
		public static global::haxe.root.Array<T> makeArray<T>(int length, haxe.lang.Null<T> value){
			global::haxe.root.Array<T> array = new global::haxe.root.Array<T>(new T[]{});
			int _g = 0;
			while (_g < length)
			{
				int i = _g++;
				array[i] = value.@value;
			}
			return array;
		}

		public static bool funcValid(object f){
			return ! ( f == default(object) );
		}

		public static global::draterex.Buffer makeBuffer(int size){
			return new global::draterex.Buffer(((int) (size) ));
		}
		
		public static void freeBuffer(global::draterex.Buffer b){
			b.destroy();
		}
		
		public static string printBuffer(global::draterex.Buffer buf){
			return draterex.core.MpTools.printBuffer(buf, default(haxe.lang.Null<int>), 0);
		}
		
		public static string printBuffer(global::draterex.Buffer buf, int in_len){
			return draterex.core.MpTools.printBuffer(buf, new haxe.lang.Null<int>(in_len, true), 0);
		}
		
		/// <summary>
		/// Hex dump: writes the length in square brackets, then each byte from offset as two
		/// uppercase hex digits followed by a space. Without in_len, the length is buf.position.
		/// Example: bytes 10 and 255 give "[2]0A FF ". buf.position is restored afterwards, and the
		/// text is built in the shared printBufferBuffer.
		/// </summary>
		public static string printBuffer(global::draterex.Buffer buf, haxe.lang.Null<int> in_len, int offset){
			int save = buf.position;
			global::draterex.Buffer cbuf = draterex.core.MpTools.printBufferBuffer;
			int len = in_len.hasValue ? in_len.@value : save;
			buf.position = ((int) (offset) );
			cbuf.position = 0;
			string str = global::haxe.root.Std.@string(((object) (len) ));
			cbuf.writeByteUnsigned(((int) (91) ));
			cbuf.writeChars(((string) (str) ));
			cbuf.writeByteUnsigned(((int) (93) ));
			{
				int _g = 0;
				while (_g < len)
				{
					_g++;
					int userByte = buf.readByteUnsigned();
					{
						int shift = 4;
						while (shift >= 0)
						{
							// A shift of 4 and then 0 emits the high nibble before the low one; 48
							// + nibble gives 0-9 and 55 + nibble gives A-F.
							int nibble = ( ( userByte ) >> shift ) & 15;
							if (nibble > 9)
							{
								cbuf.writeByteUnsigned(((int) (( 55 + nibble )) ));
							}
							else
							{
								cbuf.writeByteUnsigned(((int) (( 48 + nibble )) ));
							}
							shift -= 4;
						}
					}
					cbuf.writeByteUnsigned(((int) (32) ));
				}
			}
			buf.position = ((int) (save) );
			// A zero byte ends the text before the buffer is rewound and read back with
			// readString.
			cbuf.writeByteUnsigned(0);
			cbuf.position = 0;
			return cbuf.readString();
		}

		/// <summary>
		/// Bitwise CRC without a table. h starts at -1, and each byte is XORed into its low eight
		/// bits and run through eight conditional shifts and XORs with k before being folded back
		/// into h. The result is XORed with -1. It reads b.b directly for length bytes starting at
		/// offset.
		/// </summary>
		public static int crc32(global::draterex.Buffer b, int offset, int length){
			int i = -1;
			int k = ((int) (-306674912) );
			int h = i;
			int j = offset;
			offset += length;
			while (j < offset)
			{
				int g = b.b[j++];

				int f = ((int) (( ( h ) ^ g )) );
				f &= ((int) (255) );
				
				{
					int _g = 0;
					while (_g < 8)
					{
						_g++;
						if (( ( f ) & ((int) (1) ) ) == 1)
						{
							f = ((int) (( ( ( f ) >> 1 ) ^ k )) );
						}
						else
						{
							f >>= 1;
						}
					}
				}
				h = ((int) (( ( ( h ) >> 8 ) ^ f )) );
			}
			return h ^ i;
		}

		/// <summary>
		/// Folds the 32-bit value to 16 bits by XORing its low and high halves. For a negative v
		/// the arithmetic shift copies the sign bit, so the high half is masked to 15 bits and bit
		/// 15 is set explicitly. Both branches give a result from 0 to 65535.
		/// </summary>
		public static int crc16(global::draterex.Buffer b, int offset, int length){
			int v = draterex.core.MpTools.crc32(((global::draterex.Buffer) (b) ), ((int) (offset) ), ((int) (length) ));
			int f = ((int) (( ( ( v ) & ((int) (65535) )) )) );

            if (v < 0) {
				return f ^ ( ( ( ( v ) >> 16 ) & 32767 ) | 32768 );
			}
			else {
				return f ^ ( ( ( v ) >> 16 ) & 65535 );
			}
		}
		/// <summary>
		/// Busy-waits instead of yielding. Afterwards timeOffset grows by ms, so getTimer drops
		/// back: at 500, sleep(100) spins until 600 and then reports about 500 again.
		/// </summary>
		public static void sleep(int ms){
			double k = MpTools.getTimer();
			double f = k + ms;
			double l;
			do {
                l = MpTools.getTimer();
			} while (l < f);
			MpTools.timeOffset += ms;
		}
		
		/// <summary>
		/// Milliseconds since class initialisation, truncated to an int before timeOffset is
		/// subtracted.
		/// </summary>
		public static double getTimer(){
			return ((int) (( global::haxe.root.Sys.time() - draterex.core.MpTools.haxeTimeOffset ) * 1000 )) - draterex.core.MpTools.timeOffset;
		}

		/// <summary>
		/// When MP.onRandomNext is set, it replaces UnityEngine.Random.value as the source.
		/// </summary>
		public static double random(){
			global::System.Func<double> _hx_func = draterex.MP.onRandomNext;

			if (_hx_func != default(System.Func<double>))
			{
				return ((double) (_hx_func()) );
			}
			else
			{
				return ((double) (global::UnityEngine.Random.value) );
			}
		}
		
		/// <summary>
		/// Mirrors random: when MP.onRandomSetSeed is set, it receives the seed instead of Unity's
		/// Random.
		/// </summary>
		public static void randomSetSeed(int r){

			global::System.Action<int> _hx_func = draterex.MP.onRandomSetSeed;

			if (_hx_func != null)
			{
				if (_hx_func != default(System.Action<int>))
				{
					_hx_func(r);
				}
			}

			else
			{
				global::UnityEngine.Random.seed = ((int) (r) );
			}
		}
		
		/// <summary>
		/// Next(0, int.MaxValue) yields 0 to 2147483646. The modulo folds 2147483646 to 0, and the
		/// +1 shifts the range to 1 to 2147483646, so the seed is never 0.
		/// </summary>
		public static void randomize(){
			System.Random ns = new System.Random();
			int value = ns.Next(0, int.MaxValue);
			int result = ((int) (( value % 2147483646 )) );
			if (result < 0)
			{
				result += 2147483646;
			}

			MpTools.randomSetSeed(((int) (( ( result ) + 1 )) ));
		}
	}
}
