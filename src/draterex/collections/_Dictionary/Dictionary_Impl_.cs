/*
 * Static lookup helpers over a .NET Dictionary built on TryGetValue, so a missing key never
 * throws. nget returns default(V), which for NetLink is null, the case Slot's link lookups test
 * for.
 */
using draterex;
using HaxeRuntime;
using System.Collections.Generic;
using haxe.lang;
using haxe.root;
using draterex.core;
using draterex.input;
using Steamworks;


namespace draterex.collections._Dictionary{
	public sealed class Dictionary_Impl_{
		
		
		public Dictionary_Impl_(){
		}
		
		
		/// <summary>
		/// Returns the fallback v when the key is absent.
		/// </summary>
		public static V get<K,V>(global::System.Collections.Generic.Dictionary<K,V> this1, K k, V v){

            V result = v;
			if(!this1.TryGetValue(k,out result))result=v;
			return global::haxe.lang.Runtime.genericCast<V>(result);
		}
		
		
		public static V nget<K,V>(global::System.Collections.Generic.Dictionary<K,V> this1, K k){
			V result = default(V);
			this1.TryGetValue(k,out result);
			return global::haxe.lang.Runtime.genericCast<V>(result);
		}
	}
}
