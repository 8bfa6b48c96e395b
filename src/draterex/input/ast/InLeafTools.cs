/*
 * Walks InLeaf expression trees: contains searches a tree for a given node, and toString renders a
 * tree as text. Both switch on the node's index and pull children out of params by position,
 * matching the order used by the InLeaf factories, and both recurse into child nodes. Kinds
 * without a branch get default handling: contains treats them as having no children, and toString
 * falls back to Std.string.
 */
using haxe.lang;

namespace draterex.input.ast{
    
    public partial class InLeafTools : HxObject
	{
		public InLeafTools( EmptyObject empty ){}
		public InLeafTools(){
			global::draterex.input.ast.InLeafTools.__hx_ctor_dp_input_ast_InLeafTools(this);
		}

		public static void __hx_ctor_dp_input_ast_InLeafTools( global::draterex.input.ast.InLeafTools __hx_this ) {
		}

		/// <summary>
		/// Returns true when b equals a under Equals or appears anywhere below it, searching depth
		/// first and stopping at the first match. A null a matches only a null b; for any other b,
		/// reading a.index on null throws.
		/// </summary>
		public static bool contains( global::draterex.input.ast.InLeaf a, global::draterex.input.ast.InLeaf b ) {
			if (Equals(a, b)) {
				return true;
			}
			global::draterex.input.ast.InLeaf __temp_cond43 = ( (((global::draterex.input.ast.InLeaf) (a) )) );
			switch (__temp_cond43.index) {
				// For a ternary, the condition is searched as well as both branches.
				case 2:
				{
					global::draterex.input.ast.InLeaf eelse = ((global::draterex.input.ast.InLeaf) (__temp_cond43.@params[2]) );
					global::draterex.input.ast.InLeaf ethen = ((global::draterex.input.ast.InLeaf) (__temp_cond43.@params[1]) );
					global::draterex.input.ast.InLeaf cond = ((global::draterex.input.ast.InLeaf) (__temp_cond43.@params[0]) );
					return ( ( ( global::draterex.input.ast.InLeafTools.contains(cond, b) || global::draterex.input.ast.InLeafTools.contains(ethen, b) ) || global::draterex.input.ast.InLeafTools.contains(eelse, b) ) );
				}
				// Unop and binop children sit after the operator id, so reading params starts at
				// index 1.
				case 8:
				{
					global::draterex.input.ast.InLeaf ia = ((global::draterex.input.ast.InLeaf) (__temp_cond43.@params[1]) );
					return global::draterex.input.ast.InLeafTools.contains(ia, b);
				}
				case 9:
				{
					global::draterex.input.ast.InLeaf bb = ((global::draterex.input.ast.InLeaf) (__temp_cond43.@params[2]) );
					global::draterex.input.ast.InLeaf ba = ((global::draterex.input.ast.InLeaf) (__temp_cond43.@params[1]) );
					return ( global::draterex.input.ast.InLeafTools.contains(ba, b) || global::draterex.input.ast.InLeafTools.contains(bb, b) );
				}
				// Func1 and Func2 skip params[0], which is the function index.
				case 11:
				{
					global::draterex.input.ast.InLeaf func1b1 = ((global::draterex.input.ast.InLeaf) (__temp_cond43.@params[1]) );
					return global::draterex.input.ast.InLeafTools.contains(func1b1, b);
				}
				case 12:
				{
					global::draterex.input.ast.InLeaf b3 = ((global::draterex.input.ast.InLeaf) (__temp_cond43.@params[2]) );
					global::draterex.input.ast.InLeaf b2 = ((global::draterex.input.ast.InLeaf) (__temp_cond43.@params[1]) );
					if (!( global::draterex.input.ast.InLeafTools.contains(b2, b) )) {
						return global::draterex.input.ast.InLeafTools.contains(b3, b);
					}
					return true;
				}
				case 13:
				{
					global::draterex.input.ast.InLeaf func3b3 = ((global::draterex.input.ast.InLeaf) (__temp_cond43.@params[3]) );
					global::draterex.input.ast.InLeaf func3b2 = ((global::draterex.input.ast.InLeaf) (__temp_cond43.@params[2]) );
					global::draterex.input.ast.InLeaf func3b1 = ((global::draterex.input.ast.InLeaf) (__temp_cond43.@params[1]) );
					return ( ( global::draterex.input.ast.InLeafTools.contains(func3b1, b) || global::draterex.input.ast.InLeafTools.contains(func3b2, b) ) || global::draterex.input.ast.InLeafTools.contains(func3b3, b) );
				}
				// For a function of any arity, each child in the array is checked in turn until
				// one matches; an empty array yields false.
				case 14:
				{
					global::haxe.root.Array<object> funcarr = ((global::haxe.root.Array<object>) (global::haxe.root.Array<object>.__hx_cast<object>(((global::haxe.root.Array) (__temp_cond43.@params[1]) ))) );
					int __temp_i39 = 0;
					int len2 = ( funcarr.length );
					while (( __temp_i39 < len2 )){
						int i2 = __temp_i39++;
						if (global::draterex.input.ast.InLeafTools.contains(((global::draterex.input.ast.InLeaf) (funcarr[i2]) ), b)) {
							return true;
						}
					}
				}
				break;
				// Constants, inputs, InCurrent and InFunc are not searched further, so they match
				// only through the Equals test above.
				default:
				{
				}
				break;
			}

			return false;
		}


		/// <summary>
		/// Renders a node and its children as text, and null renders as "null". For example
		/// InBinop(64, InKey(32), InCurrent) renders as "(Key(32) &amp;&amp; Current)".
		/// </summary>
		public static string toString( global::draterex.input.ast.InLeaf o ) {
			if (( o == default(global::draterex.input.ast.InLeaf) )) {
				return "null";
			}
			global::draterex.input.ast.InLeaf __temp_cond44 = ( (((global::draterex.input.ast.InLeaf) (o) )) );
			switch (__temp_cond44.index) {
				case 0:
				{
					return "Current";
				}
				case 1:
				{
					// Constants print through Std.string rather than through C# number formatting.
					double f = ((double) (global::haxe.lang.Runtime.toDouble(__temp_cond44.@params[0])) );
					return global::haxe.root.Std.@string(f);
				}
				case 2:
				{
					global::draterex.input.ast.InLeaf eelse = ((global::draterex.input.ast.InLeaf) (__temp_cond44.@params[2]) );
					global::draterex.input.ast.InLeaf ethen = ((global::draterex.input.ast.InLeaf) (__temp_cond44.@params[1]) );
					global::draterex.input.ast.InLeaf cond = ((global::draterex.input.ast.InLeaf) (__temp_cond44.@params[0]) );
					return ( ( ( ( ( ( "(" + global::draterex.input.ast.InLeafTools.toString(cond) ) + " ? " ) + global::draterex.input.ast.InLeafTools.toString(ethen) ) + " : " ) + global::draterex.input.ast.InLeafTools.toString(eelse) ) + ")" );
				}
				case 3:
				{
					int code = ((int) (global::haxe.lang.Runtime.toInt(__temp_cond44.@params[0])) );
					return ( ( "Key(" + code ) + ")" );
				}
				case 4:
				{
					int id1 = ((int) (global::haxe.lang.Runtime.toInt(__temp_cond44.@params[0])) );
					return ( ( "MouseButton(" + id1 ) + ")" );
				}
				case 5:
				{
					int id2 = ((int) (global::haxe.lang.Runtime.toInt(__temp_cond44.@params[0])) );
					return ( ( "MouseAxis(" + id2 ) + ")" );
				}
				// Joystick nodes print the pad first, then the button or axis, in params order.
				case 6:
				{
					int __temp_button70 = ((int) (global::haxe.lang.Runtime.toInt(__temp_cond44.@params[1])) );
					int __temp_joy69 = ((int) (global::haxe.lang.Runtime.toInt(__temp_cond44.@params[0])) );
					int button = ( __temp_button70 );
					int joy = ( __temp_joy69 );
					return ( ( ( ( "JoyButton(" + joy ) + ", " ) + button ) + ")" );
				}
				case 7:
				{
					int __temp_axis72 = ((int) (global::haxe.lang.Runtime.toInt(__temp_cond44.@params[1])) );
					int __temp_joy71 = ((int) (global::haxe.lang.Runtime.toInt(__temp_cond44.@params[0])) );
					int axis = ( __temp_axis72 );
					int joy1 = ( __temp_joy71 );
					return ( ( ( ( "JoyAxis(" + joy1 ) + ", " ) + axis ) + ")" );
				}
				// Unary operator ids 0 and 1 print as - and !, and any other id prints as ?; no
				// parentheses are added around the operand.
				case 8:
				{
					global::draterex.input.ast.InLeaf a = ((global::draterex.input.ast.InLeaf) (__temp_cond44.@params[1]) );
					int id3 = ((int) (global::haxe.lang.Runtime.toInt(__temp_cond44.@params[0])) );
					string sid = default(string);
					int __temp_key73 = ( id3 );
					switch (__temp_key73) {
						case 0:
						{
							sid = "-";
						}
						break;
						case 1:
						{
							sid = "!";
						}
						break;
						default:
						{
							sid = "?";
						}
						break;
					}

					return ( sid + global::draterex.input.ast.InLeafTools.toString(a) );
				}
				// Only binop ids 64 and 80 have symbols; any other id prints as ? between the two
				// parenthesized operands.
				case 9:
				{
					global::draterex.input.ast.InLeaf b = ((global::draterex.input.ast.InLeaf) (__temp_cond44.@params[2]) );
					global::draterex.input.ast.InLeaf a1 = ((global::draterex.input.ast.InLeaf) (__temp_cond44.@params[1]) );
					int id4 = ((int) (global::haxe.lang.Runtime.toInt(__temp_cond44.@params[0])) );
					string sid1 = default(string);
					int __temp_key74 = ( id4 );
					switch (__temp_key74) {
						case 64:
						{
							sid1 = "&&";
						}
						break;
						case 80:
						{
							sid1 = "||";
						}
						break;
						default:
						{
							sid1 = "?";
						}
						break;
					}

					return ( ( ( ( ( ( "(" + global::draterex.input.ast.InLeafTools.toString(a1) ) + " " ) + sid1 ) + " " ) + global::draterex.input.ast.InLeafTools.toString(b) ) + ")" );
				}
				// The delegate and its argument print through Std.string, so the text shows the
				// delegate value and not the function it runs.
				case 10:
				{
					object arg = ((object) (__temp_cond44.@params[1]) );
					global::System.Func<double, int, object, double> __temp_func75 = ((global::System.Func<double, int, object, double>) (__temp_cond44.@params[0]) );
					global::System.Func<double, int, object, double> func = ( __temp_func75 );
					return ( ( ( ( "Func(" + global::haxe.root.Std.@string(func) ) + ", " ) + global::haxe.root.Std.@string(arg) ) + ")" );
				}
				// InFunc1, InFunc2, InFunc3 and InFuncX have no branch here and fall back to
				// Std.string of the whole node.
				default:
				{
					return global::haxe.root.Std.@string(o);
				}
			}

		}


	}
}
