/*
 * Creates an empty haxe Array of the requested element type; the class itself holds no state.
 */
using draterex;
using HaxeRuntime;
using System;
using haxe.lang;
using haxe.root;
using draterex.core;
using draterex.input;
using Steamworks;


namespace draterex.collections{
	public sealed class ArrayList{
		
		
		public ArrayList(){
		}
		
		
		public static global::haxe.root.Array<T> _new<T>(){
			global::haxe.root.Array<T> array = new global::haxe.root.Array<T>();
			return array;
		}
	}
}
