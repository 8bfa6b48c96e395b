/*
 * String-keyed Dictionary with haxe-style get, exists and set. get uses the indexer, so a missing
 * key throws KeyNotFoundException rather than returning a default.
 */
using draterex;
using HaxeRuntime;
using System.Collections.Generic;
using haxe.lang;
using haxe.root;
using draterex.core;
using draterex.input;
using Steamworks;


namespace draterex.type{
	public class InputMap<T> : global::System.Collections.Generic.Dictionary<string,T>{
		
		public InputMap() { }
		
		public T get(string key){
			return this[ key];
		}
		
		public bool exists(string key){
			return this.ContainsKey(key);
		}
		
		
		public void set(string key, T val){
			this[ key] = val;
		}
	}
}
