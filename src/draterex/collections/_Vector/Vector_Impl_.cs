using draterex;
using HaxeRuntime;
using haxe.lang;
using haxe.root;
using draterex.core;
using draterex.input;
using Steamworks;


namespace draterex.collections._Vector{
	public sealed class Vector_Impl_{
		
		
		public Vector_Impl_(){
		}
		
		
		/// <summary>
		/// Allocates a .NET array of the given size and fills every element with value, walking
		/// from the last index down to zero; a size of zero yields an empty array.
		/// </summary>
		public static T[] _new<T>(int size, T value){
			T[] result = default(T[]);
			int i = ((int) (size) );
			{
				T[] this_ = ((T[]) (new T[((int) (i) )]) );
				result = ((T[]) (this_) );
			}
			{
				T[] _g = result;
				int _g1 = result.Length;
				while ((_g1 = ( _g1 - 1 )) >= 0)
				{
					_g[_g1] = value;
				}
			}
			return result;
		}
	}
}
