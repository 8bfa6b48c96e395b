/*
 * Dynamic field access for Haxe objects, where each field is addressed by name and an int hash.
 * The _f variants read or write doubles. The interface also covers deleting a field, invoking one
 * with an argument array and listing field names into an array.
 */
using System;

namespace haxe.lang 
{
	public interface IHxObject
	{
		bool __hx_deleteField(String field, int hash);
		
		Object __hx_lookupField(String field, int hash, bool throwErrors, bool isCheck);
		
		double __hx_lookupField_f(String field, int hash, bool throwErrors);
		
		Object __hx_lookupSetField(String field, int hash, Object value);
		
		double __hx_lookupSetField_f(String field, int hash, double value);
		
		double __hx_setField_f(string field, int hash, double value, bool handleProperties);
		
		Object __hx_setField(String field, int hash, Object value, bool handleProperties);
		
		Object __hx_getField(String field, int hash, bool throwErrors, bool isCheck, bool handleProperties);
		
		double __hx_getField_f(String field, int hash, bool throwErrors, bool handleProperties);
		
		Object __hx_invokeField(String field, int hash, haxe.root.Array dynargs);
		
		void __hx_getFields(haxe.root.Array<object> baseArr);
	}

}
