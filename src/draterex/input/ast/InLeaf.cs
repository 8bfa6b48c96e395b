/*
 * Defines the node kinds of an input expression tree as a Haxe enum. Each instance stores an
 * integer index naming its kind and a params array holding its arguments in declaration order.
 * Factory methods build the nodes, nesting InLeaf children for ternaries, operators and functions,
 * and getTag turns the index back into the kind's name. Readers such as InLeafTools switch on
 * index and cast params by position, so neither order may change.
 */
using System;
using global::haxe.lang;

namespace draterex.input.ast{
    public class InLeaf : global::haxe.lang.ParamEnum
	{
		/// <summary>
		/// A name's position in this array is its node index; each factory below passes the
		/// matching number.
		/// </summary>
		public static readonly string[] __hx_constructs = new string[]{"InCurrent", "InConst", "InTernary", "InKey", "InMouseButton", "InMouseAxis", "InJoyButton", "InJoyAxis", "InUnop", "InBinop", "InFunc", "InFunc1", "InFunc2", "InFunc3", "InFuncX"};

		public InLeaf( int index, object[] @params ) : base(index, @params){}

		/// <summary>
		/// This is a single shared instance with null params.
		/// </summary>
		public static readonly InLeaf InCurrent = new global::draterex.input.ast.InLeaf(0, null);

		public static global::draterex.input.ast.InLeaf InConst( double f ) { return new global::draterex.input.ast.InLeaf(1, new object[]{f}); }

		public static global::draterex.input.ast.InLeaf InTernary( global::draterex.input.ast.InLeaf cond, global::draterex.input.ast.InLeaf ethen, global::draterex.input.ast.InLeaf eelse ) { return new global::draterex.input.ast.InLeaf(2, new object[]{cond, ethen, eelse}); }

		public static global::draterex.input.ast.InLeaf InKey( int code ) { return new global::draterex.input.ast.InLeaf(3, new object[]{code}); }

		public static global::draterex.input.ast.InLeaf InMouseButton( int id ) { return new global::draterex.input.ast.InLeaf(4, new object[]{id}); }

		public static global::draterex.input.ast.InLeaf InMouseAxis( int id ) { return new global::draterex.input.ast.InLeaf(5, new object[]{id}); }

		public static global::draterex.input.ast.InLeaf InJoyButton( int joy, int button ) { return new global::draterex.input.ast.InLeaf(6, new object[]{joy, button}); }

		public static global::draterex.input.ast.InLeaf InJoyAxis( int joy, int axis ) { return new global::draterex.input.ast.InLeaf(7, new object[]{joy, axis}); }

		/// <summary>
		/// Operator nodes store the operator id first, so their children start at params[1].
		/// </summary>
		public static global::draterex.input.ast.InLeaf InUnop( int id, global::draterex.input.ast.InLeaf a ) { return new global::draterex.input.ast.InLeaf(8, new object[]{id, a}); }

		public static global::draterex.input.ast.InLeaf InBinop( int id, global::draterex.input.ast.InLeaf a, global::draterex.input.ast.InLeaf b ) { return new global::draterex.input.ast.InLeaf(9, new object[]{id, a, b}); }

		/// <summary>
		/// This node holds a delegate and its extra argument rather than child nodes.
		/// </summary>
		public static global::draterex.input.ast.InLeaf InFunc( global::System.Func<double, int, object, double> func, object arg ) { return new global::draterex.input.ast.InLeaf(10, new object[]{func, arg}); }

		/// <summary>
		/// InFunc1, InFunc2 and InFunc3 store the function index first and their children after it.
		/// </summary>
		public static global::draterex.input.ast.InLeaf InFunc1( int index, global::draterex.input.ast.InLeaf a ) { return new global::draterex.input.ast.InLeaf(11, new object[]{index, a}); }

		public static global::draterex.input.ast.InLeaf InFunc2( int index, global::draterex.input.ast.InLeaf a, global::draterex.input.ast.InLeaf b ) { return new global::draterex.input.ast.InLeaf(12, new object[]{index, a, b}); }

		public static global::draterex.input.ast.InLeaf InFunc3( int index, global::draterex.input.ast.InLeaf a, global::draterex.input.ast.InLeaf b, global::draterex.input.ast.InLeaf c ) { return new global::draterex.input.ast.InLeaf(13, new object[]{index, a, b, c}); }

		/// <summary>
		/// The children are kept in an untyped object array, so readers cast each element back to
		/// InLeaf.
		/// </summary>
		public static global::draterex.input.ast.InLeaf InFuncX( int index, global::haxe.root.Array<object> arr ) { return new global::draterex.input.ast.InLeaf(14, new object[]{index, arr}); }

		public override string getTag() { return __hx_constructs[this.index]; }
	}
}
