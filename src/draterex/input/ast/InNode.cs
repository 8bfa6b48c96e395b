/*
 * Parses text expressions into a tree of InLeaf values and evaluates that tree whenever a number
 * is needed from keyboard, mouse, gamepad or callback state. setExpr passes the text to the static
 * Parser and stores the resulting tree in leaf. When the parser reports an error, setExpr stores
 * the shared zero constant instead. exec and execExpr then call the recursive execLeaf with a
 * current value and a player slot; execLeaf dispatches on each leaf's index and recurses into
 * child leaves with a depth counter, treating any magnitude of at least 0.5 as true.
 * leafUsesGamepad and leafUsesMousePos walk the same tree shape to report which devices an
 * expression reads, and the reflection overrides expose fields and methods to the Haxe runtime by
 * name hash.
 */
using System;
using draterex.@input.ast;
using global::haxe.lang;
namespace draterex.@input.ast
{
	/// <summary>
	/// Each instance holds one parsed expression: expr keeps the text last given to setExpr and
	/// leaf holds the tree built from it. The static zeroLeaf is shared by every node whose text is
	/// empty or failed to parse, and the static usesInput_node is a scratch node that usesInput
	/// reparses on each call.
	/// </summary>
	public class InNode : global::haxe.lang.HxObject
	{
		//shared zero-constant leaf
		public static global::draterex.@input.ast.InLeaf zeroLeaf;

		//calculation leaf
		public global::draterex.@input.ast.InLeaf leaf;
		
		//expression
		public string expr;

		//tester node for checking if input used
		public static global::draterex.@input.ast.InNode usesInput_node;
		
		/// <summary>
		/// Runs no initializer, so leaf and expr stay null until something assigns them.
		/// </summary>
		public InNode(global::haxe.lang.EmptyObject empty)
		{
			{
			}
		}
		
		
		/// <summary>
		/// Produces a node with empty text whose tree is the shared zero constant, so exec returns
		/// 0.
		/// </summary>
		public InNode() : 
				base(global::haxe.lang.EmptyObject.EMPTY)
		{
			global::draterex.@input.ast.InNode.__hx_ctor_dp_input_ast_InNode(this);
		}
		
		
		/// <summary>
		/// Parses expr immediately through the constructor helper below.
		/// </summary>
		public InNode(string expr) : 
				base(global::haxe.lang.EmptyObject.EMPTY)
		{
			global::draterex.@input.ast.InNode.__hx_ctor_dp_input_ast_InNode(this, expr);
		}
		
		
		/// <summary>
		/// Order matters: zeroLeaf must be assigned before usesInput_node is built, because the
		/// parameterless constructor copies zeroLeaf into leaf and would otherwise copy null.
		/// </summary>
		static InNode()
		{
			object zeroLeafValue = null;
			global::draterex.@input.ast.InLeaf constLeaf = ((global::draterex.@input.ast.InLeaf) (global::draterex.@input.ast.InLeaf.InConst(((double) (0)))) );
			zeroLeafValue = constLeaf;
			global::draterex.@input.ast.InNode.zeroLeaf = ((global::draterex.@input.ast.InLeaf) (zeroLeafValue) );
			global::draterex.@input.ast.InNode.usesInput_node = new global::draterex.@input.ast.InNode();
		}
		
		
		public static void __hx_ctor_dp_input_ast_InNode(global::draterex.@input.ast.InNode __hx_this)
		{
			__hx_this.leaf = global::draterex.@input.ast.InNode.zeroLeaf;
			__hx_this.expr = global::System.String.Empty;
		}
		
		/// <summary>
		/// Empty text skips the parser entirely. Any other text goes through setExpr, whose error
		/// string is discarded here, so a malformed expression silently leaves leaf at zeroLeaf.
		/// </summary>
		public static void __hx_ctor_dp_input_ast_InNode(global::draterex.@input.ast.InNode __hx_this, string expr)
		{
			__hx_this.leaf = global::draterex.@input.ast.InNode.zeroLeaf;
			if (! (string.Equals(expr, global::System.String.Empty)))
			{
				__hx_this.setExpr(((string) (expr) ));
			}
			else
			{
				__hx_this.expr = global::System.String.Empty;
			}
		}
		
		
		/// <summary>
		/// Evaluates one leaf and, recursively, its children. current is a caller-supplied value
		/// that some leaves return or subtract from; slot indexes Player.list and is passed to
		/// callbacks; depth counts recursion from 0 at the root.
		/// </summary>
		public static double execLeaf(global::draterex.@input.ast.InLeaf leaf, double current, int slot, int depth)
		{
			// A depth above 40 throws, so a tree may nest at most 41 levels counting the root at
			// depth 0; each recursive call below adds one.
			if (depth > 40)
			{
				throw global::haxe.lang.HaxeException.wrap(((string) ("Too much nesting in an input node.") ));
			}

			switch (((int) (leaf.index) ))
			{
				case ((int) (0) ):
				{
					// Returns the caller's current value unchanged.
					return current;
				}
				
				
				case ((int) (1) ):
				{
					// Returns the number stored in params[0].
					double val = ((double) (global::haxe.lang.Runtime.toDouble(((object) (leaf.@params[0]) ))) );
					return val;
				}
				
				
				case ((int) (2) ):
				{
					// Conditional: params[0] is the test, params[1] the branch taken when true and
					// params[2] the other branch; only the chosen branch is evaluated.
					global::draterex.@input.ast.InLeaf @false = ((global::draterex.@input.ast.InLeaf) (leaf.@params[2]) );
					global::draterex.@input.ast.InLeaf @true = ((global::draterex.@input.ast.InLeaf) (leaf.@params[1]) );
					global::draterex.@input.ast.InLeaf testy = ((global::draterex.@input.ast.InLeaf) (leaf.@params[0]) );
					// The test uses magnitude, so -0.7 counts as true and 0.3 as false under the
					// same 0.5 threshold used elsewhere.
					double ret = ((double) (global::System.Math.Abs(((double) (global::draterex.@input.ast.InNode.execLeaf(testy, current, slot, (depth + 1))) ))) );
					bool ok = ((bool) ((ret >= 0.5)) );
					if (ok)
					{
						return global::draterex.@input.ast.InNode.execLeaf(@true, current, slot, (depth + 1));
					}
					else
					{
						return global::draterex.@input.ast.InNode.execLeaf(@false, current, slot, (depth + 1));
					}

				}
				
				
				case ((int) (3) ):
				{
					int key = ((int) (global::haxe.lang.Runtime.toInt(((object) (leaf.@params[0]) ))) );
					return ((double) (global::draterex.device.Keyboard.check(key)) );
				}
				
				
				case ((int) (4) ):
				{
					// params[0] selects a mouse button or a wheel direction; any unlisted type
					// yields 0.
					int type = ((int) (global::haxe.lang.Runtime.toInt(((object) (leaf.@params[0]) ))) );
					switch (type)
					{
						case 0:
						{
							return ((double) (global::draterex.device.Mouse.btLeft) );
						}
						
						
						case 1:
						{
							return ((double) (global::draterex.device.Mouse.btRight) );
						}
						
						
						case 2:
						{
							return ((double) (global::draterex.device.Mouse.btMiddle) );
						}
						
						
						case 3:
						{
							// Type 3 reports 1 only while wheelDelta is negative and type 4 only
							// while it is positive, so a zero delta gives 0 for both.
							if ((global::draterex.device.Mouse.wheelDelta < 0))
							{
								return 1.0;
							}
							
							return 0.0;
						}
						
						
						case 4:
						{
							if ((global::draterex.device.Mouse.wheelDelta > 0))
							{
								return 1.0;
							}
							
							return 0.0;
						}
						
						
						default:
						{
							return 0.0;
						}
						
					}
					
				}
				
				
				case ((int) (5) ):
				{
					int type = ((int) (global::haxe.lang.Runtime.toInt(((object) (leaf.@params[0]) ))) );
					global::haxe.lang.Function vec = null;
					switch (type)
					{
						case 0:
						{
							// Types 0 and 1 return the pointer coordinate minus current, so
							// passing a previous position as current yields a movement delta. For
							// example, x 250 with current 200 gives 50.
							return ((double) (((double) (global::draterex.device.Mouse.x) - current)) );
						}
						
						
						case 1:
						{
							return ((double) (((double) (global::draterex.device.Mouse.y) - current)) );
						}
						
						
						case 2:
						{
							return ((double) (global::draterex.device.Mouse.wheelDelta) );
						}
						
						
						case 3:
						case 4:
						{
							// Types 3 and 4 centre the pointer on the screen and divide by the
							// smaller half-dimension. On an 800 by 600 screen vecMag is 300, so x
							// 700 gives (700 - 400) / 300 = 1, while x 800 gives about 1.33; the
							// wider axis can therefore exceed 1.
							double halfWidth = ((double) (((double) (MP.screenWidth) / 2)) );
							double halfHeight = ((double) (((double) (MP.screenHeight) / 2)) );
							double vecMag = ((double) (global::System.Math.Min(((double) (halfWidth) ), ((double) (halfHeight) ))) );
							if ((type == 3))
							{
								// When onVecX is set, it replaces the screen computation: the
								// callback receives the slot as a double, and its result is
								// converted back to a double.
								vec = global::draterex.device.Mouse.onVecX;
								if ((vec != null))
								{
									object returnValue = vec.__hx_invoke1_f(((double) (((double) (slot))) ), ((object) (global::haxe.lang.Runtime.undefined) ));
									return ((double) (global::haxe.lang.Runtime.toDouble(((object) (returnValue) ))) );
								}
								
								return ((double) (((double) (((double) (((double) (global::draterex.device.Mouse.x) - halfWidth)) )) / vecMag)) );
							}
							else
							{
								vec = global::draterex.device.Mouse.onVecY;
								if ((vec != null))
								{
									object returnValue1 = vec.__hx_invoke1_f(((double) (((double) (slot))) ), ((object) (global::haxe.lang.Runtime.undefined) ));
									return ((double) (global::haxe.lang.Runtime.toDouble(((object) (returnValue1) ))) );
								}
								
								return ((double) (((double) (((double) (((double) (global::draterex.device.Mouse.y) - halfHeight)) )) / vecMag)) );
							}

						}
						
						
						default:
						{
							return 0.0;
						}
						
					}
					
				}
				
				
				case ((int) (6) ):
				{
					// Gamepad button leaf: params[0] is the gamepad index and params[1] the
					// button.
					int btn = ((int) (global::haxe.lang.Runtime.toInt(((object) (leaf.@params[1]) ))) );
					int gamepad = ((int) (global::haxe.lang.Runtime.toInt(((object) (leaf.@params[0]) ))) );
					int i = ((int) (gamepad) );
					double val1 = default(double);
					int button = ((int) (btn) );
					// With a negative index the pad is resolved at evaluation time. While
					// Flow.isActive, the slot's player decides: no player gives 0, and a player
					// with a pad reads that pad. Otherwise, or when that player has no pad, every
					// connected pad is scanned and the first value of magnitude at least 0.5 wins,
					// so pads reading 0.2 and 0.9 return 0.9.
					if ((i < 0))
					{
						if (Flow.isActive)
						{
							global::draterex.Player P = ((global::draterex.Player) (global::draterex.Player.list[((int) (slot) )]) );
							if ((P == null))
							{
								return 0.0;
							}
							
							int val2 = ((int) (P.gamepad) );
							i = ((int) (val2) );
							if ((i >= 0))
							{
								return ((double) (global::draterex.device.Gamepad.button(i, button)) );
							}
						}
						
						int count = ((int) (global::draterex.device.Gamepad.count) );
						
						for (int gamepad1 = 0; (gamepad1 < count); ++gamepad1)
						{
							val1 = ((double) (global::draterex.device.Gamepad.button(gamepad1, button)) );
							if ((global::System.Math.Abs(((double) (val1) )) >= 0.5))
							{
								return ((double) (val1) );
							}
							
						}
						
						return 0.0;
					}
					
					// A fixed index also binds. If the slot holds a player whose gamepad is still
					// negative, this pad is assigned to that player as a side effect of
					// evaluation, before the button is read.
					global::draterex.Player P1 = ((global::draterex.Player) (global::draterex.Player.list[((int) (slot) )]) );
					if ((P1 != null))
					{
						if ((P1.gamepad < 0))
						{
							int val3 = ((int) (i) );
							P1.gamepad = ((int) (val3) );
						}
						
					}
					
					val1 = ((double) (global::draterex.device.Gamepad.button(i, button)) );
					return ((double) (val1) );
				}
				
				
				case ((int) (7) ):
				{
					// Resolves the pad in the same way as the button leaf but reads Gamepad.axis.
					// The scan over all pads returns an axis value only when its magnitude reaches
					// 0.5, so smaller deflections on unbound pads read as 0.
					int axs = ((int) (global::haxe.lang.Runtime.toInt(((object) (leaf.@params[1]) ))) );
					int gamepad2 = ((int) (global::haxe.lang.Runtime.toInt(((object) (leaf.@params[0]) ))) );
					int i1 = ((int) (gamepad2) );
					double val4 = default(double);
					int axis = ((int) (axs) );
					if ((i1 < 0))
					{
						if (Flow.isActive)
						{
							global::draterex.Player P2 = ((global::draterex.Player) (global::draterex.Player.list[((int) (slot) )]) );
							if ((P2 == null))
							{
								return 0.0;
							}
							
							int val5 = ((int) (P2.gamepad) );
							i1 = ((int) (val5) );
							if ((i1 >= 0))
							{
								return ((double) (global::draterex.device.Gamepad.axis(i1, axis)) );
							}
						}
						
						int count1 = ((int) (global::draterex.device.Gamepad.count) );
						
						for (int gamepad3 = 0; (gamepad3 < count1); ++gamepad3)
						{
							val4 = ((double) (global::draterex.device.Gamepad.axis(gamepad3, axis)) );
							if ((global::System.Math.Abs(((double) (val4) )) >= 0.5))
							{
								return ((double) (val4) );
							}
							
						}
						
						return 0.0;
					}
					
					global::draterex.Player P3 = ((global::draterex.Player) (global::draterex.Player.list[((int) (slot) )]) );
					if ((P3 != null))
					{
						if ((P3.gamepad < 0))
						{
							int val6 = ((int) (i1) );
							P3.gamepad = ((int) (val6) );
						}
						
					}
					
					val4 = ((double) (global::draterex.device.Gamepad.axis(i1, axis)) );
					return ((double) (val4) );
				}
				
				
				case ((int) (8) ):
				{
					// Unary: op 0 negates, and op 1 is a logical not using the 0.5 threshold, so
					// 0.4 gives 1 and -0.6 gives 0. Any other op passes the child value through.
					global::draterex.@input.ast.InLeaf l = ((global::draterex.@input.ast.InLeaf) (leaf.@params[1]) );
					int op = ((int) (global::haxe.lang.Runtime.toInt(((object) (leaf.@params[0]) ))) );
					double ret1 = ((double) (global::draterex.@input.ast.InNode.execLeaf(l, current, slot, (depth + 1))) );
					switch (op)
					{
						case 0:
						{
							return ((double) (-ret1) );
						}
						
						
						case 1:
						{
							if ((global::System.Math.Abs(((double) (ret1) )) >= 0.5))
							{
								return 0.0;
							}
							else
							{
								return 1.0;
							}

						}
						
						
						default:
						{
							return ((double) (ret1) );
						}
						
					}
					
				}
				
				
				case ((int) (9) ):
				{
					// Binary: both children are always evaluated, left before right, and the op
					// code in params[0] then picks the operation. An unlisted op returns left
					// unchanged.
					global::draterex.@input.ast.InLeaf r = ((global::draterex.@input.ast.InLeaf) (leaf.@params[2]) );
					global::draterex.@input.ast.InLeaf l1 = ((global::draterex.@input.ast.InLeaf) (leaf.@params[1]) );
					int op1 = ((int) (global::haxe.lang.Runtime.toInt(((object) (leaf.@params[0]) ))) );
					double left = ((double) (global::draterex.@input.ast.InNode.execLeaf(l1, current, slot, (depth + 1))) );
					double right = ((double) (global::draterex.@input.ast.InNode.execLeaf(r, current, slot, (depth + 1))) );
					switch (op1)
					{
						case 0:
						{
							left = ((double) (((double) (left) * right)) );
							break;
						}
						
						
						case 1:
						{
							// A zero divisor yields 0 rather than infinity or NaN, so 7 / 0 gives
							// 0.
							if ((right != 0))
							{
								left = ((double) (((double) (left) / right)) );
							}
							else
							{
								left = 0.0;
							}
							
							break;
						}
						
						
						case 2:
						{
							// A zero divisor yields 0 here too. Otherwise C# remainder keeps the
							// sign of left, so -7 % 3 gives -1.
							if ((right != 0))
							{
								left = ((double) (((double) (left) % right)) );
							}
							else
							{
								left = 0.0;
							}
							
							break;
						}
						
						
						case 16:
						{
							left = ((double) (((double) (left) + right)) );
							break;
						}
						
						
						case 17:
						{
							left = ((double) (((double) (left) - right)) );
							break;
						}
						
						
						case 32:
						{
							bool value = false;
							// Comparisons return exactly 1.0 or 0.0, so their results can feed
							// conditionals and the 0.5 threshold directly.
							if ((left < right))
							{
								value = true;
							}
							
							if (value)
							{
								left = 1.0;
							}
							else
							{
								left = 0.0;
							}

							break;
						}
						
						
						case 33:
						{
							bool value1 = false;
							if ((left <= right))
							{
								value1 = true;
							}
							
							if (value1)
							{
								left = 1.0;
							}
							else
							{
								left = 0.0;
							}

							break;
						}
						
						
						case 34:
						{
							bool value2 = false;
							if ((left > right))
							{
								value2 = true;
							}
							
							if (value2)
							{
								left = 1.0;
							}
							else
							{
								left = 0.0;
							}

							break;
						}
						
						
						case 35:
						{
							bool value3 = false;
							if ((left >= right))
							{
								value3 = true;
							}
							
							if (value3)
							{
								left = 1.0;
							}
							else
							{
								left = 0.0;
							}

							break;
						}
						
						
						case 48:
						{
							bool value4 = false;
							if ((left == right))
							{
								value4 = true;
							}
							
							if (value4)
							{
								left = 1.0;
							}
							else
							{
								left = 0.0;
							}

							break;
						}
						
						
						case 49:
						{
							bool value5 = false;
							if ((left != right))
							{
								value5 = true;
							}
							
							if (value5)
							{
								left = 1.0;
							}
							else
							{
								left = 0.0;
							}

							break;
						}
						
						
						case 64:
						{
							// When left is true by the 0.5 threshold, the result is right;
							// otherwise it is left itself. For example, 1 and 0.8 give 0.8, while
							// 0.2 and 0.8 give 0.2.
							if ((global::System.Math.Abs(((double) (left) )) >= 0.5))
							{
								left = ((double) (right) );
							}
							
							break;
						}
						
						
						case 80:
						{
							// Keeps whichever operand has the larger magnitude, and ties keep
							// left, so -0.9 and 0.5 give -0.9.
							if ((global::System.Math.Abs(((double) (right) )) > global::System.Math.Abs(((double) (left) ))))
							{
								left = ((double) (right) );
							}
							
							break;
						}
						
					}
					
					return ((double) (left) );
				}
				
				
				case ((int) (10) ):
				{
					// Callback leaf: the delegate in params[0] receives current, slot and the
					// params[1] data. depth is not passed on, so the limit does not apply inside
					// the callback.
					object data = ((object) (leaf.@params[1]) );
					global::System.Func<double, int, object, double> fn = ((global::System.Func<double, int, object, double>) (leaf.@params[0]) );
					return ((double) (fn(current, slot, data)) );
				}
				
				
				case ((int) (11) ):
				{
					// Calls a built-in function numbered by params[0] with one evaluated argument;
					// the two- and three-argument cases below evaluate their arguments in
					// parameter order before the call.
					global::draterex.@input.ast.InLeaf arg = ((global::draterex.@input.ast.InLeaf) (leaf.@params[1]) );
					int fn1 = ((int) (global::haxe.lang.Runtime.toInt(((object) (leaf.@params[0]) ))) );
					return ((double) (global::draterex.@input.ast.InFuncDef.call1(fn1, ((double) (global::draterex.@input.ast.InNode.execLeaf(arg, current, slot, (depth + 1))) ))) );
				}
				
				
				case ((int) (12) ):
				{
					global::draterex.@input.ast.InLeaf arg2 = ((global::draterex.@input.ast.InLeaf) (leaf.@params[2]) );
					global::draterex.@input.ast.InLeaf arg1 = ((global::draterex.@input.ast.InLeaf) (leaf.@params[1]) );
					int fn2 = ((int) (global::haxe.lang.Runtime.toInt(((object) (leaf.@params[0]) ))) );
					return ((double) (global::draterex.@input.ast.InFuncDef.call2(fn2, ((double) (global::draterex.@input.ast.InNode.execLeaf(arg1, current, slot, (depth + 1))) ), ((double) (global::draterex.@input.ast.InNode.execLeaf(arg2, current, slot, (depth + 1))) ))) );
				}
				
				
				case ((int) (13) ):
				{
					global::draterex.@input.ast.InLeaf arg3 = ((global::draterex.@input.ast.InLeaf) (leaf.@params[3]) );
					global::draterex.@input.ast.InLeaf arg21 = ((global::draterex.@input.ast.InLeaf) (leaf.@params[2]) );
					global::draterex.@input.ast.InLeaf arg11 = ((global::draterex.@input.ast.InLeaf) (leaf.@params[1]) );
					int fn3 = ((int) (global::haxe.lang.Runtime.toInt(((object) (leaf.@params[0]) ))) );
					return ((double) (global::draterex.@input.ast.InFuncDef.call3(fn3, ((double) (global::draterex.@input.ast.InNode.execLeaf(arg11, current, slot, (depth + 1))) ), ((double) (global::draterex.@input.ast.InNode.execLeaf(arg21, current, slot, (depth + 1))) ), ((double) (global::draterex.@input.ast.InNode.execLeaf(arg3, current, slot, (depth + 1))) ))) );
				}
				
				
				case ((int) (14) ):
				{
					// Each leaf in params[1] is evaluated in order into a fresh array of doubles
					// handed to callx; an empty list passes an empty array.
					global::haxe.root.Array<object> fargs = ((global::haxe.root.Array<object>) (global::haxe.root.Array<object>.__hx_cast<object>(((global::haxe.root.Array) (leaf.@params[1]) ))) );
					int fn4 = ((int) (global::haxe.lang.Runtime.toInt(((object) (leaf.@params[0]) ))) );
					global::haxe.root.Array<double> args = new global::haxe.root.Array<double>(new double[]{});
					{
						int _g2 = 0;
						int _g3 = fargs.length;
						while ((_g2 < _g3))
						{
							int a = _g2++;
							args.push(((double) (global::draterex.@input.ast.InNode.execLeaf(((global::draterex.@input.ast.InLeaf) (fargs[a]) ), current, slot, (depth + 1))) ));
						}
						
					}
					
					return ((double) (global::draterex.@input.ast.InFuncDef.callx(fn4, args)) );
				}
				
				default:
				{
					// Any unrecognised leaf index evaluates to 0.
					return 0.0;
				}
				
			}
			
		}
		
		
		/// <summary>
		/// Reports whether a gamepad button or axis leaf appears anywhere in the tree. It recurses
		/// only into the children that execLeaf evaluates; params[0] of the unary, binary and
		/// function leaves holds a code, not a child, so it is skipped. Leaves with no children and
		/// callback leaves report false.
		/// </summary>
		public static bool leafUsesGamepad(global::draterex.@input.ast.InLeaf o)
		{
			switch (((int) (o.index) ))
			{
				case ((int) (6) ):
				{
					return true;
				}
				
				
				case ((int) (7) ):
				{
					return true;
				}
				
				
				case ((int) (2) ):
				{
					global::draterex.@input.ast.InLeaf n2 = ((global::draterex.@input.ast.InLeaf) (o.@params[2]) );
					global::draterex.@input.ast.InLeaf n1 = ((global::draterex.@input.ast.InLeaf) (o.@params[1]) );
					global::draterex.@input.ast.InLeaf n = ((global::draterex.@input.ast.InLeaf) (o.@params[0]) );
					// All three parts of a conditional are checked, not only the branch that would
					// be taken, so the answer does not depend on current device state.
					return ( (( (global::draterex.@input.ast.InNode.leafUsesGamepad(n) ) || global::draterex.@input.ast.InNode.leafUsesGamepad(n1) )) || global::draterex.@input.ast.InNode.leafUsesGamepad(n2) );
				}
				
				
				case ((int) (8) ):
				{
					global::draterex.@input.ast.InLeaf n3 = ((global::draterex.@input.ast.InLeaf) (o.@params[1]) );
					return global::draterex.@input.ast.InNode.leafUsesGamepad(n3);
				}
				
				
				case ((int) (9) ):
				{
					global::draterex.@input.ast.InLeaf n5 = ((global::draterex.@input.ast.InLeaf) (o.@params[2]) );
					global::draterex.@input.ast.InLeaf n4 = ((global::draterex.@input.ast.InLeaf) (o.@params[1]) );
					return ( global::draterex.@input.ast.InNode.leafUsesGamepad(n4) || global::draterex.@input.ast.InNode.leafUsesGamepad(n5) );
				}
				
				
				case ((int) (11) ):
				{
					global::draterex.@input.ast.InLeaf n6 = ((global::draterex.@input.ast.InLeaf) (o.@params[1]) );
					return global::draterex.@input.ast.InNode.leafUsesGamepad(n6);
				}
				
				
				case ((int) (12) ):
				{
					global::draterex.@input.ast.InLeaf n8 = ((global::draterex.@input.ast.InLeaf) (o.@params[2]) );
					global::draterex.@input.ast.InLeaf n7 = ((global::draterex.@input.ast.InLeaf) (o.@params[1]) );
					return ( global::draterex.@input.ast.InNode.leafUsesGamepad(n7) || global::draterex.@input.ast.InNode.leafUsesGamepad(n8) );
				}
				
				
				case ((int) (13) ):
				{
					global::draterex.@input.ast.InLeaf n11 = ((global::draterex.@input.ast.InLeaf) (o.@params[3]) );
					global::draterex.@input.ast.InLeaf n10 = ((global::draterex.@input.ast.InLeaf) (o.@params[2]) );
					global::draterex.@input.ast.InLeaf n9 = ((global::draterex.@input.ast.InLeaf) (o.@params[1]) );
					if ((global::draterex.@input.ast.InNode.leafUsesGamepad(n9) || global::draterex.@input.ast.InNode.leafUsesGamepad(n10)))
					{
						return true;
					}
					
					return global::draterex.@input.ast.InNode.leafUsesGamepad(n11);
				}
				
				
				case ((int) (14) ):
				{
					global::haxe.root.Array<object> fargs = ((global::haxe.root.Array<object>) (global::haxe.root.Array<object>.__hx_cast<object>(((global::haxe.root.Array) (o.@params[1]) ))) );
					{
						int _g1 = 0;
						int _g = fargs.length;
						while ((_g1 < _g))
						{
							int ii = _g1++;
							if (global::draterex.@input.ast.InNode.leafUsesGamepad(((global::draterex.@input.ast.InLeaf) (fargs[ii]) )))
							{
								return true;
							}
							
						}
						
					}
					
					break;
				}
				
			}
			
			return false;
		}
		
		
		/// <summary>
		/// Only pointer-position types 0, 1, 3 and 4 count. Wheel delta (type 2) and the button and
		/// wheel-direction leaves return false, and children are searched as in leafUsesGamepad.
		/// </summary>
		public static bool leafUsesMousePos(global::draterex.@input.ast.InLeaf o)
		{
			switch (((int) (o.index) ))
			{
				case ((int) (5) ):
				{
					int type = ((int) (global::haxe.lang.Runtime.toInt(((object) (o.@params[0]) ))) );

                    switch (type)
					{
						case 0:
						case 1:
						case 3:
						case 4:
						{
							return true;
						}
						
						
						default:
						{
							return false;
						}
						
					}
					
				}
				
				
				case ((int) (2) ):
				{
					global::draterex.@input.ast.InLeaf n2 = ((global::draterex.@input.ast.InLeaf) (o.@params[2]) );
					global::draterex.@input.ast.InLeaf n1 = ((global::draterex.@input.ast.InLeaf) (o.@params[1]) );
					global::draterex.@input.ast.InLeaf n = ((global::draterex.@input.ast.InLeaf) (o.@params[0]) );
					if (( (global::draterex.@input.ast.InNode.leafUsesMousePos(n) || global::draterex.@input.ast.InNode.leafUsesMousePos(n1) || global::draterex.@input.ast.InNode.leafUsesMousePos(n2) )))
					{
						return true;
					}

					break;
				}
				
				
				case ((int) (8) ):
				{
					global::draterex.@input.ast.InLeaf n3 = ((global::draterex.@input.ast.InLeaf) (o.@params[1]) );
					return global::draterex.@input.ast.InNode.leafUsesMousePos(n3);
				}
				
				
				case ((int) (9) ):
				{
					global::draterex.@input.ast.InLeaf n5 = ((global::draterex.@input.ast.InLeaf) (o.@params[2]) );
					global::draterex.@input.ast.InLeaf n4 = ((global::draterex.@input.ast.InLeaf) (o.@params[1]) );
					if ((global::draterex.@input.ast.InNode.leafUsesMousePos(n4) || global::draterex.@input.ast.InNode.leafUsesMousePos(n5)))
					{
						return true;
					}
					
					break;
				}
				
				
				case ((int) (11) ):
				{
					global::draterex.@input.ast.InLeaf n6 = ((global::draterex.@input.ast.InLeaf) (o.@params[1]) );
					return global::draterex.@input.ast.InNode.leafUsesMousePos(n6);
				}
				
				
				case ((int) (12) ):
				{
					global::draterex.@input.ast.InLeaf n8 = ((global::draterex.@input.ast.InLeaf) (o.@params[2]) );
					global::draterex.@input.ast.InLeaf n7 = ((global::draterex.@input.ast.InLeaf) (o.@params[1]) );
					if ((global::draterex.@input.ast.InNode.leafUsesMousePos(n7) || global::draterex.@input.ast.InNode.leafUsesMousePos(n8)))
					{
						return true;
					}
					
					break;
				}
				
				
				case ((int) (13) ):
				{
					global::draterex.@input.ast.InLeaf n11 = ((global::draterex.@input.ast.InLeaf) (o.@params[3]) );
					global::draterex.@input.ast.InLeaf n10 = ((global::draterex.@input.ast.InLeaf) (o.@params[2]) );
					global::draterex.@input.ast.InLeaf n9 = ((global::draterex.@input.ast.InLeaf) (o.@params[1]) );
					if (( (global::draterex.@input.ast.InNode.leafUsesMousePos(n9) || global::draterex.@input.ast.InNode.leafUsesMousePos(n10) )))
					{
						return true;
					}
					else
					{
						return global::draterex.@input.ast.InNode.leafUsesMousePos(n11);
					}

				}
				
				
				case ((int) (14) ):
				{
					global::haxe.root.Array<object> fargs = ((global::haxe.root.Array<object>) (global::haxe.root.Array<object>.__hx_cast<object>(((global::haxe.root.Array) (o.@params[1]) ))) );
					{
						int _g1 = 0;
						int _g = fargs.length;
						while ((_g1 < _g))
						{
							int ii = _g1++;
							if (global::draterex.@input.ast.InNode.leafUsesMousePos(((global::draterex.@input.ast.InLeaf) (fargs[ii]) )))
							{
								return true;
							}
							
						}
						
					}
					
					break;
				}
				
			}
			
			return false;
		}
		
		
		public virtual string getExpr()
		{
			return this.expr;
		}
		
		
		public virtual string setExpr(string e)
		{
			// The Parser works on static fields, so its text, length, offset and error text are
			// reset before values(0) parses from offset 0; each call overwrites whatever an
			// earlier parse left there.
			this.expr = ((string) (e) );
			global::draterex.@input.ast.Parser.@string = e;
			global::draterex.@input.ast.Parser.length = e.Length;
			global::draterex.@input.ast.Parser.offset = 0;
			global::draterex.@input.ast.Parser.error_text = ((string) (global::System.String.Empty) );
			global::draterex.@input.ast.InLeaf tmp = ((global::draterex.@input.ast.InLeaf) (global::draterex.@input.ast.Parser.values(0)) );
			string tmp1 = ((string) (global::draterex.@input.ast.Parser.error_text) );
			// Any error text discards the parsed result and installs zeroLeaf, so a malformed
			// expression evaluates to 0. The returned string is empty on success and holds the
			// error otherwise, and expr keeps the text either way.
			if (! (string.Equals(tmp1, global::System.String.Empty)))
			{
				tmp = ((global::draterex.@input.ast.InLeaf) (global::draterex.@input.ast.InNode.zeroLeaf) );
			}
			
			global::draterex.@input.ast.InLeaf tmp2 = ((global::draterex.@input.ast.InLeaf) (tmp) );
			this.leaf = ((global::draterex.@input.ast.InLeaf) (tmp2) );
			return tmp1;
		}
		
		
		/// <summary>
		/// Evaluates with current 0 and slot -1; the overloads below supply one or both values.
		/// </summary>
		public double exec()
		{
			return ((double) (global::draterex.@input.ast.InNode.execLeaf(this.leaf, 0, -1, 0)) );
		}
		
		
		public double exec(double current)
		{
			return ((double) (global::draterex.@input.ast.InNode.execLeaf(this.leaf, current, -1, 0)) );
		}
		
		
		public double exec(double current, int slot)
		{
			return ((double) (global::draterex.@input.ast.InNode.execLeaf(this.leaf, current, slot, 0)) );
		}
		
		
		public virtual double execExpr(string e)
		{
			return this.execExpr(e, 0, -1);
		}
		
		
		public virtual double execExpr(string e, double current)
		{
			return this.execExpr(e, ((double) (current) ), -1);
		}
		
		
		public virtual double execExpr(string e, double current, int slot)
		{
			// Empty text returns current unchanged without touching expr or leaf.
			if (string.Equals(e, global::System.String.Empty))
			{
				return ((double) (current) );
			}
			
			// Reparses only when the text differs from the cached expr, so repeated calls with the
			// same string reuse the tree. Text that failed to parse is cached too and keeps
			// evaluating to 0 without being reparsed.
			if ((! (string.Equals(this.expr, e))))
			{
				this.setExpr(((string) (e) ));
			}
			
			return ((double) (global::draterex.@input.ast.InNode.execLeaf(this.leaf, current, slot, 0)) );
		}
		
		
		/// <summary>
		/// Parses input into the shared scratch node and asks InLeafTools.contains whether that
		/// tree occurs within this node's leaf. The scratch node's expr and leaf are overwritten on
		/// every call, and unparseable input makes the search look for zeroLeaf.
		/// </summary>
		public virtual bool usesInput(string input)
		{
			global::draterex.@input.ast.InNode testNode = global::draterex.@input.ast.InNode.usesInput_node;
			testNode.setExpr(((string) (input) ));
			bool tmp = ((bool) (global::draterex.@input.ast.InLeafTools.contains(this.leaf, global::draterex.@input.ast.InNode.usesInput_node.leaf)) );
			return ((bool) (tmp) );
		}
		
		
		/// <summary>
		/// Runs the same containment check against another node's existing tree, without parsing
		/// anything.
		/// </summary>
		public virtual bool usesNode(global::draterex.@input.ast.InNode node)
		{
			return ((bool) (global::draterex.@input.ast.InLeafTools.contains(this.leaf, node.leaf)) );
		}
		
		
		public virtual bool usesGamepad()
		{
			return ((bool) (global::draterex.@input.ast.InNode.leafUsesGamepad(this.leaf)) );
		}
		
		
		public virtual bool usesMousePos()
		{
			return ((bool) (global::draterex.@input.ast.InNode.leafUsesMousePos(this.leaf)) );
		}
		
		
		/// <summary>
		/// The text comes from InLeafTools.toString of the parsed tree, not from the stored expr.
		/// </summary>
		public virtual string toString()
		{
			return ((string) (global::draterex.@input.ast.InLeafTools.toString(this.leaf)) );
		}
		
		
		/// <summary>
		/// Reflective write, dispatched on the field-name hash. expr is converted with
		/// Runtime.toString, leaf is cast, and any other hash goes to the base class.
		/// </summary>
		public override object __hx_setField(string field, int hash, object @value, bool handleProperties)
		{
			switch (hash)
			{
				case 1126038837:
				{
					this.expr = global::haxe.lang.Runtime.toString(@value);
					return @value;
				}
				
				
				case 1202717598:
				{
					return this.leaf = ((global::draterex.@input.ast.InLeaf) (@value) );
				}
				
				
				default:
				{
					return base.__hx_setField(field, hash, @value, handleProperties);
				}
				
			}
			
		}
		
		
		/// <summary>
		/// Method hashes return a Closure bound to this node, and field hashes return the current
		/// field values; any other hash goes to the base class.
		/// </summary>
		public override object __hx_getField(string field, int hash, bool throwErrors, bool isCheck, bool handleProperties)
		{
			switch (hash)
			{
				case 946786476:
				{
					return new global::haxe.lang.Closure(this, "toString", 946786476);
				}
				
				
				case 235609819:
				{
					return new global::haxe.lang.Closure(this, "usesMousePos", 235609819);
				}
				
				
				case 148477877:
				{
					return new global::haxe.lang.Closure(this, "usesGamepad", 148477877);
				}
				
				
				case 523624046:
				{
					return new global::haxe.lang.Closure(this, "usesNode", 523624046);
				}
				
				
				case 1313590814:
				{
					return new global::haxe.lang.Closure(this, "usesInput", 1313590814);
				}
				
				
				case 530889062:
				{
					return new global::haxe.lang.Closure(this, "execExpr", 530889062);
				}
				
				
				case 1126036369:
				{
					return new global::haxe.lang.Closure(this, "exec", 1126036369);
				}
				
				
				case 144850423:
				{
					return new global::haxe.lang.Closure(this, "setExpr", 144850423);
				}
				
				
				case 362851563:
				{
					return new global::haxe.lang.Closure(this, "getExpr", 362851563);
				}
				
				
				case 1126038837:
				{
					return this.expr;
				}
				
				
				case 1202717598:
				{
					return this.leaf;
				}
				
				
				default:
				{
					return base.__hx_getField(field, hash, throwErrors, isCheck, handleProperties);
				}
				
			}
			
		}
		
		
		/// <summary>
		/// Reflective calls always use the widest overload: execExpr expects three dynargs and exec
		/// two, so the shorter forms are not reachable this way.
		/// </summary>
		public override object __hx_invokeField(string field, int hash, global::haxe.root.Array dynargs)
		{
			switch (hash)
			{
				case 946786476:
				{
					return this.toString();
				}
				
				
				case 235609819:
				{
					return this.usesMousePos();
				}
				
				
				case 148477877:
				{
					return this.usesGamepad();
				}
				
				
				case 523624046:
				{
					return this.usesNode(((global::draterex.@input.ast.InNode) (dynargs[0]) ));
				}
				
				
				case 1313590814:
				{
					return this.usesInput(global::haxe.lang.Runtime.toString(dynargs[0]));
				}
				
				
				case 530889062:
				{
					return this.execExpr(global::haxe.lang.Runtime.toString(dynargs[0]), ((double) (global::haxe.lang.Runtime.toDouble(dynargs[1])) ), ((int) (global::haxe.lang.Runtime.toInt(dynargs[2])) ));
				}
				
				
				case 1126036369:
				{
					return this.exec(((double) (global::haxe.lang.Runtime.toDouble(dynargs[0])) ), ((int) (global::haxe.lang.Runtime.toInt(dynargs[1])) ));
				}
				
				
				case 144850423:
				{
					return this.setExpr(global::haxe.lang.Runtime.toString(dynargs[0]));
				}
				
				
				case 362851563:
				{
					return this.getExpr();
				}
				
				
				default:
				{
					return base.__hx_invokeField(field, hash, dynargs);
				}
				
			}
			
		}
		
		
		/// <summary>
		/// Lists the two instance fields, then appends those of the base class.
		/// </summary>
		public override void __hx_getFields(global::haxe.root.Array<object> baseArr)
		{
			baseArr.push("expr");
			baseArr.push("leaf");
			{
				base.__hx_getFields(baseArr);
			}
			
		}
		
		
		/// <summary>
		/// Makes .NET string conversion print the parsed tree through toString.
		/// </summary>
		public override string ToString()
		{
			return this.toString();
		}
	}
}
