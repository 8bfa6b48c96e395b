/*
 * Supplies the arithmetic behind named input functions. Four static tables map a function name to
 * an index, and call1, call2, call3 and callx evaluate the function at that index for one, two,
 * three or any number of arguments. The static constructor only creates the empty tables; init
 * fills them, so a name lookup made before init finds nothing. Several names share an index as
 * aliases, and an index that a call method does not know yields 0.
 */
using System;
using System.Collections.Generic;

namespace draterex.input.ast{
    public class InFuncDef : global::haxe.lang.HxObject
	{
		public InFuncDef( global::haxe.lang.EmptyObject empty ){}
		public InFuncDef(){
			global::draterex.input.ast.InFuncDef.__hx_ctor_dp_input_ast_InFuncDef(this);
		}

		static InFuncDef() {
			InFuncDef.map1 = new Dictionary<string, int>();
			InFuncDef.map2 = new Dictionary<string, int>();
			InFuncDef.map3 = new Dictionary<string, int>();
			InFuncDef.mapx = new Dictionary<string, int>();
		}

		public static void __hx_ctor_dp_input_ast_InFuncDef( global::draterex.input.ast.InFuncDef __hx_this ) {
		}

		/// <summary>
		/// These are the name tables by argument count; each value is an index understood by the
		/// call method of the same arity.
		/// </summary>
		public static Dictionary<string, int> map1;
		public static Dictionary<string, int> map2;
		public static Dictionary<string, int> map3;

		/// <summary>
		/// Index 0 is the absolute value and index 1 the sign, giving -1, 0 or 1; a NaN input fails
		/// both comparisons and gives 0.
		/// </summary>
		public static double call1( int index, double v1 ) {
			switch (index) {
				case 0:
				{
					return ((double) (global::System.Math.Abs(v1)) );
				}
				case 1:
				{
					if (( v1 < 0 )) {
						return ((double) (-1) );
					}
					if (( v1 > 0 )) {
						return ((double) (1) );
					}
					return ((double) (0) );
				}
				default:
				{
					return ((double) (0) );
				}
			}

		}


		/// <summary>
		/// Index 0 is a deadzone: v1 passes through unchanged when its magnitude reaches the
		/// threshold v2, and is otherwise 0. With v2 = 0.2, an input of -0.5 stays -0.5 and 0.1
		/// becomes 0; the value that is kept is not rescaled.
		/// </summary>
		public static double call2( int index, double v1, double v2 ) {
			if (( index == 0 )) {
				if (( global::System.Math.Abs(v1) >= v2 )) {
					return v1;
				}
				return ((double) (0) );
			}
			return ((double) (0) );
		}


		public static double call3( int index, double v1, double v2, double v3 ) {
			switch (index) {
				case 0:
				{
					if (( v1 < v2 )) {
						return v2;
					}
					if (( v1 > v3 )) {
						return v3;
					}
					return v1;
				}
				case 1:
				{
					return ( v1 + ((( v2 - v1 ) * v3)) );
				}
				case 2:
				{
					if (( v2 != v3 )) {
						return ((( v1 - v2 )) / (( v3 - v2 )));
					}
					return ((double) (0) );
				}
				case 3:
				{
					if (( v1 < v2 )) {
						v1 += v3;
						if (( v1 < v2 )) {
							return v1;
						}
						return v2;
					}
					v1 -= v3;
					if (( v1 > v2 )) {
						return v1;
					}
					return v2;
				}
				default:
				{
					return ((double) (0) );
				}
			}

		}


		/// <summary>
		/// This is the name table for callx, whose functions take any number of arguments.
		/// </summary>
		public static Dictionary<string, int> mapx;

		public static double callx( int index, global::haxe.root.Array<double> vx ) {
			double min = ((double) (0) );
			double v = default(double);
			double vmin = default(double);
			double vdf = default(double);
			double vout = default(double);
			int __temp_i31 = 0;
			int len = default(int);
			len = (( vx ).length);
			switch (index) {
				case 0:
				{
					// Minimum: starts from the first element and keeps any smaller one.
					min = vx[0];
					__temp_i31 = 1;
					while (( __temp_i31 < len )){
						v = vx[__temp_i31++];
						if (( v < min )) {
							min = v;
						}
					}
					return min;
				}
				case 1:
				{
					// Maximum: here vmin holds the running largest element.
					vmin = vx[0];
					__temp_i31 = 1;
					while (( __temp_i31 < len )){
						v = vx[__temp_i31++];
						if (( v > vmin )) {
							vmin = v;
						}
					}
					return vmin;
				}
				case 2:
				{
					// Mean: sums every element and then divides by len, so {1, 2, 6} gives 3.
					vmin = vx[0];
					__temp_i31 = 1;
					while (( __temp_i31 < len )){
						vmin += vx[__temp_i31++];
					}
					return ( vmin / len );
				}
				case 3:
				{
					// Nearest: vx[0] is the reference, and the result is the element of vx[1..]
					// closest to it. With (5, 1, 4, 7) the distances are 4, 1 and 2, so 4 is
					// returned. Ties keep the earlier element because the test is strict, and a
					// single-element array returns the reference itself.
					vout = vx[0];
					if (( len <= 1 )) {
						return vout;
					}
					vmin = vx[1];
					min = global::System.Math.Abs(( vmin - vout ));
					__temp_i31 = 2;
					while (( __temp_i31 < len )){
						v = vx[__temp_i31++];
						vdf = global::System.Math.Abs(( v - vout ));
						if (( vdf < min )) {
							vmin = v;
							min = vdf;
						}
					}
					return vmin;
				}
				case 4:
				{
					// Farthest: the same scan with the comparison reversed, so (5, 1, 4, 7)
					// returns 1, whose distance of 4 beats 1 and 2.
					vout = vx[0];
					if (( len <= 1 )) {
						return vout;
					}
					vmin = vx[1];
					min = global::System.Math.Abs(( vmin - vout ));
					__temp_i31 = 2;
					while (( __temp_i31 < len )){
						v = vx[__temp_i31++];
						vdf = global::System.Math.Abs(( v - vout ));
						if (( vdf > min )) {
							vmin = v;
							min = vdf;
						}
					}
					return vmin;
				}
				default:
				{
					return ((double) (0) );
				}
			}

		}


		/// <summary>
		/// Fills the tables through the indexer, so a second call overwrites the same entries
		/// instead of throwing on duplicate keys. Aliases share an index: dz with deadzone, and
		/// mean, avg and average.
		/// </summary>
		public static void init() {
			InFuncDef.map1[((string) ("abs") )] = 0;
			InFuncDef.map1[((string) ("sign") )] = 1;
			InFuncDef.map2[((string) ("deadzone") )] = 0;
			InFuncDef.map2[((string) ("dz") )] = 0;
			InFuncDef.map3[((string) ("clamp") )] = 0;
			InFuncDef.map3[((string) ("lerp") )] = 1;
			InFuncDef.map3[((string) ("unlerp") )] = 2;
			InFuncDef.map3[((string) ("approach") )] = 3;
			InFuncDef.mapx[((string) ("min") )] = 0;
			InFuncDef.mapx[((string) ("max") )] = 1;
			InFuncDef.mapx[((string) ("mean") )] = 2;
			InFuncDef.mapx[((string) ("avg") )] = 2;
			InFuncDef.mapx[((string) ("average") )] = 2;
			InFuncDef.mapx[((string) ("near") )] = 3;
			InFuncDef.mapx[((string) ("far") )] = 4;
		}


	}
}
