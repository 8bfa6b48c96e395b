/*
 * Non-generic view of the Haxe Array, tied to Array<object> by its attribute, with join, reverse,
 * splicing, indexing and iteration.
 */
using System;
using ArrayT = haxe.root.Array<object>;

namespace haxe.root {
[haxe.lang.GenericInterface(typeof(haxe.root.Array<object>))]
public interface Array : haxe.lang.IHxObject, haxe.lang.IGenericObject
{
	
	Object Array_cast<T_c>()
	;
	
	String join(String sep)
	;
	
	void reverse()
	;
	
	void spliceVoid(int pos, int len)
	;
	
	String toString()
	;
	
	Object this[int key] { get;  set; }
	
	Object iterator()
	;
}


}
