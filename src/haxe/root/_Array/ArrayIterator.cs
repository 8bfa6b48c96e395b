/*
 * Non-generic Haxe array iterator tied to ArrayIterator<object>, exposing a cast and hasNext.
 */
using System;

namespace haxe.root._Array
{

	[haxe.lang.GenericInterface(typeof(haxe.root._Array.ArrayIterator<object>))]
	public interface ArrayIterator : haxe.lang.IHxObject, haxe.lang.IGenericObject
	{
		
		Object _Array_ArrayIterator_cast<T_c>();
		
		bool hasNext();
	}


}
