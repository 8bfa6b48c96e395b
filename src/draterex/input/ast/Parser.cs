/*
 * Parses an expression string into an InLeaf tree using only static shared state: @string holds
 * the text, offset is the read cursor, length bounds the loops, and error_text receives a message
 * when a parse function returns null. values parses a chain of operands and binary operators and
 * folds them by precedence. value parses one operand with its prefix operators and recurses into
 * values for parenthesized groups and function arguments. input resolves a name to an input leaf
 * through inputMap. init must run first, since it builds inputMap and initialises the function
 * tables that value looks up.
 */
using System.Collections.Generic;

namespace draterex.input.ast
{
	public class Parser : haxe.lang.HxObject
	{
		/// <summary>
		/// Holds the message from the latest failure; parse functions set it before returning null,
		/// except where they only pass on a null from a nested call.
		/// </summary>
		public static string error_text;
		/// <summary>
		/// Text being parsed, the cursor into it and the end bound the loops test against; next and
		/// curr also check the string's own length and yield 0 outside it.
		/// </summary>
		public static string @string;
		public static int offset;
		public static int length;
		public static double current;

		/* Dictionary of known inputs */
		public static Dictionary<string, InLeaf> inputMap;

		/// <summary>
		/// True while the cursor is still before length.
		/// </summary>
		public static bool cond
		{
			get { return cond_get(); }
		}

		private static bool cond_get()
		{
			return offset < length;
		}

		/// <summary>
		/// Returns the character at the cursor and always advances it, even past the end, giving 0
		/// when the old position lies outside the string; callers undo a one-character lookahead
		/// with offset--.
		/// </summary>
		public static int next()
		{
			int pos = offset++;
			return pos >= 0 && pos < @string.Length ? @string[pos] : 0;
		}

		/// <summary>
		/// Same as next but leaves the cursor where it is.
		/// </summary>
		public static int curr()
		{
			return offset >= 0 && offset < @string.Length ? @string[offset] : 0;
		}

		/// <summary>
		/// Clamps both bounds into the string and swaps them if reversed, so bad arguments give a
		/// shorter or empty result instead of throwing; on "abc", substring(5, 1) becomes 1..3 and
		/// returns "bc".
		/// </summary>
		private static string substring(int start, int end)
		{
			int len = @string.Length;
			if (start < 0) start = 0; else if (start > len) start = len;
			if (end < 0) end = 0; else if (end > len) end = len;
			if (start > end)
			{
				int swap = start;
				start = end;
				end = swap;
			}
			return @string.Substring(start, end - start);
		}

		public static string mark(int pos)
		{
			return "`" + substring(0, pos) + "@" + substring(pos, @string.Length) + "`";
		}

		public static string get_error()
		{
			return error_text;
		}

		/// <summary>
		/// Returns null, so it can stand in the return statement of a parse function.
		/// </summary>
		public static InLeaf set_error(string text)
		{
			error_text = text;
			return null;
		}

		/// <summary>
		/// Parses one operand at the cursor: whitespace and prefix operators, then a quoted input
		/// name, a parenthesized group, an identifier (input or function call) or a number. The
		/// cursor is left just after the operand; on failure it returns null with error_text set.
		/// </summary>
		public static InLeaf value()
		{
			// Prefix operators are stored in the order written, 0 for '-' and 1 for '!' or '~';
			// unary '+' is skipped. They are applied only after the operand is parsed.
			haxe.root.Array<int> unops = draterex.core.MpTools.makeArray<int>();
			int unopCount = 0;
			int start = offset;
			bool searching = true;
			InLeaf result = null;
			while (searching && offset < length)
			{
				int ch = next();
				switch (ch)
				{
					// Whitespace:
					case 9:
					case 10:
					case 13:
					case 32:
						// continue here restarts the outer while loop, so the character is simply
						// consumed.
						continue;

					// Unops:
					case 33: // '!'
					case 126: // '~'
						unops[unopCount++] = 1;
						continue;

					// A quoted name runs to the next quote of the same kind, with no escapes; its
					// text is looked up as an input and the cursor steps past the closing quote.
					// searching is then false, so the loop ends after this continue.
					case 34: // '"'
					case 39: // '\''
						start = offset;
						while (searching && offset < length)
						{
							if (curr() != ch)
							{
								offset++;
							}
							else
							{
								searching = false;
							}
						}
						if (!searching)
						{
							result = input(substring(start, offset));
							offset++;
						}
						else
						{
							error_text = "Unclosed string starting at #" + start;
							return null;
						}
						continue;

					// Parenthesized group:
					case 40: // '('
						// A nested values call in group mode consumes everything up to and
						// including the matching ')'.
						result = values(1);
						searching = false;
						continue;

					case 43: // '+'
						continue;

					case 45: // '-'
						unops[unopCount++] = 0;
						continue;
				}

				// Variables (must begin with '_' or 'A' - 'Z', 'a' - 'z' and can then contain '0' - '9', 'A' - 'Z', 'a' - 'z', '_'):
				if (ch == 95 // '_'
					|| (ch >= 97 && ch <= 122 // 'a' - 'z'
					|| ch >= 65 && ch <= 90)) // 'A' - 'Z'
				{
					// The first character was already consumed by next, so the name starts one
					// position back; letters, digits and '_' are then taken until another
					// character or length is reached.
					start = offset - 1;
					while (true)
					{
						ch = curr();
						if (ch == 95 // '_'
							|| (ch >= 97 && ch <= 122 // 'a' - 'z'
							|| (ch >= 65 && ch <= 90 // 'A' - 'Z'
							|| ch >= 48 && ch <= 57))) // '0' - '9'
						{
							offset++;
						}
						else
						{
							searching = false;
						}
						if (!searching || offset >= length)
						{
							break;
						}
					}
					string name = substring(start, offset);
					// Skips whitespace before a possible '('; ch still holds the first non-name
					// character, or the last name character if the input ended.
					searching = true;
					while (searching && offset < length)
					{
						switch (ch)
						{
							// Whitespace:
							case 9:
							case 10:
							case 13:
							case 32:
								offset++;
								ch = curr();
								break;
							default:
								searching = false;
								break;
						}
					}

					// Function call?
					if (ch == 40) // '('
					{
						// Steps over '(' and parses each argument with values(2), which stops
						// after consuming ',' or ')'; stepping back one character shows which one
						// ended it, and only ')' ends the list. For "max(a, b)" two arguments are
						// collected and the cursor ends just after ')'.
						offset++;
						var args = new haxe.root.Array<object>(new object[0]);
						int argCount = 0;
						int funcIndex;
						searching = true;
						while (searching && offset < length)
						{
							result = values(2);
							if (result == null)
							{
								return null;
							}
							args[argCount] = result;
							argCount++;
							offset--;
							if (curr() == 41) // ')'
							{
								searching = false;
							}
							offset++;
						}

						// Function names match case-insensitively; "if" becomes a ternary, with a
						// missing third argument defaulting to the constant 0.
						name = name.ToLowerInvariant();
						if (name == "if")
						{
							if (argCount < 2 || argCount > 3)
							{
								error_text = "`if` takes 2 or 3 arguments.";
								return null;
							}
							if (argCount < 3)
							{
								args[2] = InLeaf.InConst(0.0);
							}
							result = InLeaf.InTernary((InLeaf)args[0], (InLeaf)args[1], (InLeaf)args[2]);
						}
						else
						{
							// Check if the function can be found in any of the maps
							funcIndex = draterex.collections._Dictionary.Dictionary_Impl_.get<string, int>(InFuncDef.map1, name, -1);
							// Tables are tried by arity 1, 2, 3 and then variadic, so a name found
							// in an earlier table is checked against that table's argument count
							// even if a later table also holds it.
							if (funcIndex >= 0)
							{
								if (argCount != 1)
								{
									error_text = "`" + name + "` expects 1 argument.";
									return null;
								}
								result = InLeaf.InFunc1(funcIndex, (InLeaf)args[0]);
							}
							else
							{
								funcIndex = draterex.collections._Dictionary.Dictionary_Impl_.get<string, int>(InFuncDef.map2, name, -1);
								if (funcIndex >= 0)
								{
									if (argCount != 2)
									{
										error_text = "`" + name + "` expects 2 arguments.";
										return null;
									}
									result = InLeaf.InFunc2(funcIndex, (InLeaf)args[0], (InLeaf)args[1]);
								}
								else
								{
									funcIndex = draterex.collections._Dictionary.Dictionary_Impl_.get<string, int>(InFuncDef.map3, name, -1);
									if (funcIndex >= 0)
									{
										if (argCount != 3)
										{
											error_text = "`" + name + "` expects 3 arguments.";
											return null;
										}
										result = InLeaf.InFunc3(funcIndex, (InLeaf)args[0], (InLeaf)args[1], (InLeaf)args[2]);
									}
									else
									{
										funcIndex = draterex.collections._Dictionary.Dictionary_Impl_.get<string, int>(InFuncDef.mapx, name, -1);
										if (funcIndex >= 0)
										{
											// Variadic functions get the whole argument array
											// without a count check.
											result = InLeaf.InFuncX(funcIndex, args);
										}
										else
										{
											error_text = "`" + name + "` is not a known function.";
											return null;
										}
									}
								}
							}
						}
					}
					else
					{
						// A name without '(' is resolved as an input; input sets error_text when
						// it is unknown.
						result = input(name);
					}
					searching = false;
				}
				else if (ch >= 48 && ch <= 57 || ch == 46) // '0' - '9' or '.'
				{
					// Numbers take digits and at most one '.', so "1.5.2" reads as 1.5 and leaves
					// the second '.' for values to reject.
					start = offset - 1;
					bool hasDot = ch == 46;
					while (true)
					{
						ch = curr();
						if (ch >= 48 && ch <= 57) // '0' - '9'
						{
							offset++;
						}
						else if (ch == 46) // '.'
						{
							if (!hasDot)
							{
								hasDot = true;
								offset++;
							}
							else
							{
								break;
							}
						}
						else
						{
							break;
						}
						if (offset >= length)
						{
							break;
						}
					}
					result = InLeaf.InConst(haxe.root.Std.parseFloat(substring(start, offset)));
					searching = false;
				}
				else
				{
					// The reported position is offset, already one past the offending character.
					error_text = "Unexpected \"" + substring(offset - 1, offset) + "\" at #" + offset;
					return null;
				}
			}
			// Input ran out before an operand was found, as with "-" or only whitespace.
			if (searching && offset >= length)
			{
				error_text = "Unexpected end of input starting at " + mark(start);
				return null;
			}
			if (result == null)
			{
				return null;
			}
			// Prefix operators wrap from the last one written outward, so "-!x" becomes InUnop(0,
			// InUnop(1, x)) and the operator nearest the operand applies first.
			while ((unopCount = unopCount - 1) >= 0)
			{
				result = InLeaf.InUnop(unops[unopCount], result);
			}
			return result;
		}

		/// <summary>
		/// Parses operand, operator, operand and so on into one tree. type 0 is a top-level
		/// expression ending at end of input, type 1 a group that must end with ')', type 2 a
		/// function argument ending at ',' or ')'; the closing character is consumed. On error it
		/// returns null with error_text set.
		/// </summary>
		public static InLeaf values(int type)
		{
			bool more = true;
			int count = 0;
			// leaves holds count+1 operands and ops the count operators between them, as opcodes
			// whose high nibble is the precedence level.
			haxe.root.Array<object> leaves = draterex.core.MpTools.makeArray<object>();
			haxe.root.Array<int> ops = draterex.core.MpTools.makeArray<int>();
			bool needClose = type > 0;
			int start = offset;
			// An empty remainder is an error at once, as for the input "(".
			if (offset >= length)
			{
				error_text = "Unexpected end of input starting at " + mark(start);
				return null;
			}
			while (more && offset < length)
			{
				InLeaf leaf = value();
				if (leaf == null)
				{
					return null;
				}
				leaves[count] = leaf;
				// Reads the operator after the operand; skip is reset before the switch, so
				// continue restarts this inner loop only after whitespace.
				bool skip = true;
				int op = -1;
				while (skip && offset < length)
				{
					int ch = next();
					skip = false;
					switch (ch)
					{
						// Whitespace:
						case 9:
						case 10:
						case 13:
						case 32:
							skip = true;
							continue;

						case 37: // '%'
							op = 2;
							continue;

						case 38: // '&' / "&&"
							// A second '&' is optional, so '&' and '&&' both give 64; '|' and '||'
							// likewise give 80, and '=' and '==' both give 48.
							if (curr() == 38)
							{
								offset++;
							}
							op = 64;
							continue;

						case 41: // ')'
							// ')' is accepted only in group or argument mode, where it ends the
							// sequence.
							if (needClose)
							{
								needClose = false;
								more = false;
							}
							else
							{
								error_text = "Unexpected `)` at " + mark(offset - 1);
								return null;
							}
							continue;

						case 42: // '*'
							op = 0;
							continue;

						case 47: // '/'
							op = 1;
							continue;

						case 43: // '+'
							op = 16;
							continue;

						case 44: // ','
							// Only valid between function arguments:
							if (type == 2)
							{
								needClose = false;
								more = false;
							}
							else
							{
								error_text = "Unexpected `,` at " + mark(offset - 1);
								return null;
							}
							continue;

						case 45: // '-'
							op = 17;
							continue;

						case 60: // '<'
							// '<' looks one character ahead for "<=" or "<>" and otherwise undoes
							// the lookahead with offset--; '=' and '>' do the same.
							switch (next())
							{
								case 61: // "<="
									op = 33;
									break;
								case 62: // "<>"
									op = 49;
									break;
								default:
									op = 32;
									offset--;
									break;
							}
							continue;

						case 61: // '=' / "=="
							if (next() == 61)
							{
								op = 48;
							}
							else
							{
								op = 48;
								offset--;
							}
							continue;

						case 62: // '>' / ">="
							if (next() == 61)
							{
								op = 35;
							}
							else
							{
								op = 34;
								offset--;
							}
							continue;

						case 124: // '|' / "||"
							if (curr() == 124)
							{
								offset++;
							}
							op = 80;
							continue;

						default:
							error_text = "Unexpected `" + new string((char)ch, 1) + "` at " + mark(offset - 1);
							return null;
					}
				}
				// End of input stops the sequence, and an operator is stored only while more is
				// still true, so a closing ')' or ',' adds none.
				if (offset >= length)
				{
					more = false;
				}
				if (more)
				{
					ops[count++] = op;
				}
			}
			// needClose is cleared only by ')' or, in argument mode, ','; a group or argument
			// still open at end of input fails here.
			if (needClose)
			{
				error_text = "Expected a `)` to close " + mark(start);
				return null;
			}

			// Combine operands by operator precedence:
			for (int level = 0; level < 6 && count > 0; level++)
			{
				int index = 0;
				while (index < count)
				{
					int op = ops[index];
					// Binary operators are folded in six passes by precedence level, the opcode's
					// high nibble: level 0 holds *, / and %, 1 holds + and -, 2 holds the ordered
					// comparisons, 3 holds == and <>, 4 holds &&, 5 holds ||. Each pass scans left
					// to right, so equal-precedence operators group from the left; for example
					// "1-2-3" folds to (1-2)-3 = -4.
					if (op >> 4 == level)
					{
						// Replaces leaves[index] and leaves[index+1] with their node and shifts
						// later operators and operands down one; index is not advanced, so the
						// operator that slid into place is tested next. For "1+2*3", level 0 folds
						// 2*3 to leave [1, 2*3], then level 1 folds the '+'.
						InLeaf node = InLeaf.InBinop(op, (InLeaf)leaves[index], (InLeaf)leaves[index + 1]);
						count--;
						int j = index;
						for (; j < count; j++)
						{
							ops[j] = ops[j + 1];
							leaves[j] = leaves[j + 1];
						}
						// leaves has one more entry than ops, so the final operand is shifted
						// outside the loop.
						leaves[j] = leaves[j + 1];
						leaves[index] = node;
					}
					else
					{
						index++;
					}
				}
			}
			// After the folding count is 0 and the whole tree sits in leaves[0]; a lone operand is
			// returned as it is.
			return (InLeaf)leaves[0];
		}

		/// <summary>
		/// Resolves a name to an input leaf, ignoring case. The lowercased name is tried first;
		/// otherwise underscores are dropped and names starting with 'g' or 'j', or with 'm', have
		/// long words rewritten to the short forms init uses before a second try. "Joy_Button_3"
		/// becomes "gb3", button 2 of gamepad index -1, and "Mouse_X_Pos" becomes "mx".
		/// </summary>
		public static InLeaf input(string input)
		{
			string name = input.ToLowerInvariant();
			InLeaf foundDefinition = draterex.collections._Dictionary.Dictionary_Impl_.nget<string, InLeaf>(inputMap, name);
			if (foundDefinition != null)
			{
				return foundDefinition;
			}
			// The underscore-free name is only used by the retry, which runs only for names that
			// enter one of the branches below.
			if (name.Contains("_"))
			{
				name = name.Replace("_", "");
			}
			bool translated = false;
			if (name.Length > 0)
			{
				switch (name[0])
				{
					case 'g':
					case 'j':
						// The device word is replaced first so the "pad" inside "gamepad" is not
						// later turned into "p"; in each group the longer spelling is tested
						// before shorter ones.
						if (name.Contains("gamepad"))
						{
							name = name.Replace("gamepad", "g");
						}
						else if (name.Contains("joy"))
						{
							name = name.Replace("joy", "g");
						}
						else if (name.Contains("gp"))
						{
							name = name.Replace("gp", "g");
						}

						// Button translations:
						if (name.Contains("button"))
						{
							name = name.Replace("button", "b");
						}
						else if (name.Contains("btn"))
						{
							name = name.Replace("btn", "b");
						}
						else if (name.Contains("bt"))
						{
							name = name.Replace("bt", "b");
						}

						// Axis translations:
						if (name.Contains("axis"))
						{
							name = name.Replace("axis", "a");
						}
						else if (name.Contains("ax"))
						{
							name = name.Replace("ax", "a");
						}

						// Trigger translations:
						if (name.Contains("trigger"))
						{
							name = name.Replace("trigger", "t");
						}

						// Shoulder translations:
						if (name.Contains("shoulder"))
						{
							name = name.Replace("shoulder", "s");
						}

						// Dpad translations:
						if (name.Contains("dpad"))
						{
							name = name.Replace("dpad", "p");
						}
						else if (name.Contains("pad"))
						{
							name = name.Replace("pad", "p");
						}
						else if (name.Contains("draterex"))
						{
							name = name.Replace("draterex", "p");
						}
						translated = true;
						break;

					// Mouse names drop button and axis words entirely, since init keys mouse
					// entries as "m" plus a button or axis name such as "m1" or "mx"; a lone "b"
					// is removed only when no longer button word matched.
					case 'm':
						// Mouse translations:
						if (name.Contains("mouse"))
						{
							name = name.Replace("mouse", "m");
						}

						// Button translations:
						if (name.Contains("button"))
						{
							name = name.Replace("button", "");
						}
						else if (name.Contains("btn"))
						{
							name = name.Replace("btn", "");
						}
						else if (name.Contains("bt"))
						{
							name = name.Replace("bt", "");
						}
						else if (name.Contains("b"))
						{
							name = name.Replace("b", "");
						}

						// Axis translations:
						if (name.Contains("axis"))
						{
							name = name.Replace("axis", "");
						}
						else if (name.Contains("ax"))
						{
							name = name.Replace("ax", "");
						}
						else if (name.Contains("pos"))
						{
							name = name.Replace("pos", "");
						}
						translated = true;
						break;
				}
			}
			// Any 'g', 'j' or 'm' name sets translated even if nothing was replaced; the error
			// below quotes the name as given, not the rewritten one.
			if (translated)
			{
				foundDefinition = draterex.collections._Dictionary.Dictionary_Impl_.nget<string, InLeaf>(inputMap, name);
				if (foundDefinition != null)
				{
					return foundDefinition;
				}
			}

			// Nothing if no matches:
			error_text = "\"" + input + "\" is not a known input.";
			return null;
		}

		/// <summary>
		/// Builds the name table with every key in lowercase to match input, runs InFuncDef.init,
		/// and only then replaces inputMap as a whole. Many names share one leaf object.
		/// </summary>
		public static void init()
		{
			// Create the Dictionary:
			var map = new Dictionary<string, InLeaf>();

			// Current input value:
			map["current"] = InLeaf.InCurrent;
			map["value"] = InLeaf.InCurrent;
			map["val"] = InLeaf.InCurrent;
			InLeaf result = null;
			string prefix = null;

			// Keyboard keys and special keys:
			var keys = draterex.device.Key.listLq;
			// Each name from Key.listLq maps to a key leaf for the code Key.getCode gives it;
			// input lowercases before lookup, so only lowercase names here can be found.
			for (int k = 0; k < keys.length; k++)
			{
				string key = haxe.lang.Runtime.toString(keys[k]);
				map[key] = InLeaf.InKey(draterex.device.Key.getCode(key));
			}

			// Mouse Buttons:
			prefix = "m";
			// Mouse buttons 0 to 4 each get a number 1 to 5 plus name aliases under "m", so "m1",
			// "ml" and "mleft" all share InMouseButton(0).
			result = InLeaf.InMouseButton(0);
			map[prefix + "1"] = result;
			map[prefix + "l"] = result;
			map[prefix + "left"] = result;
			result = InLeaf.InMouseButton(1);
			map[prefix + "2"] = result;
			map[prefix + "r"] = result;
			map[prefix + "right"] = result;
			result = InLeaf.InMouseButton(2);
			map[prefix + "3"] = result;
			map[prefix + "m"] = result;
			map[prefix + "middle"] = result;
			result = InLeaf.InMouseButton(3);
			map[prefix + "4"] = result;
			map[prefix + "wu"] = result;
			map[prefix + "wheelup"] = result;
			result = InLeaf.InMouseButton(4);
			map[prefix + "5"] = result;
			map[prefix + "wd"] = result;
			map[prefix + "wheeldown"] = result;

			// Mouse Axes:
			result = InLeaf.InMouseAxis(0);
			// Mouse axes 0 to 4 are x, y, the wheel (also z and w), then two axes under the
			// ax/vx/vecx/aimx and ay/vy/vecy/aimy names.
			map[prefix + "x"] = result;
			result = InLeaf.InMouseAxis(1);
			map[prefix + "y"] = result;
			result = InLeaf.InMouseAxis(2);
			map[prefix + "z"] = result;
			map[prefix + "w"] = result;
			map[prefix + "wheel"] = result;
			result = InLeaf.InMouseAxis(3);
			map[prefix + "ax"] = result;
			map[prefix + "vx"] = result;
			map[prefix + "vecx"] = result;
			map[prefix + "aimx"] = result;
			result = InLeaf.InMouseAxis(4);
			map[prefix + "ay"] = result;
			map[prefix + "vy"] = result;
			map[prefix + "vecy"] = result;
			map[prefix + "aimy"] = result;

			// Joystick / Gamepad / XBOX360:
			// -1 stands for any gamepad:
			for (int gamepadIndex = -1; gamepadIndex < 12; gamepadIndex++)
			{
				// Ordinals:
				string gamepad = "g";
				// Index -1 uses the bare prefix "g" and indices 0 to 11 use "g1" to "g12", so
				// "g1b3" is button 2 of index 0 and "gb3" is button 2 of index -1.
				if (gamepadIndex >= 0)
				{
					gamepad += (gamepadIndex + 1);
				}

				// Create buttons:
				var btnKeys = new InLeaf[10];
				// Buttons 0 to 9 are named b1 to b10 and kept in btnKeys so the aliases below
				// reuse the same leaves: a/cross, b/circle, x/square, y/triangle for 0 to 3,
				// select/back for 8 and start for 9, some also without the "b".
				prefix = gamepad + "b";
				for (int i = 0; i < 10; i++)
				{
					result = InLeaf.InJoyButton(gamepadIndex, i);
					map[prefix + (i + 1)] = result;
					btnKeys[i] = result;
				}
				map[prefix + "a"] = btnKeys[0];
				map[prefix + "cross"] = btnKeys[0];
				map[gamepad + "cross"] = btnKeys[0];
				map[prefix + "b"] = btnKeys[1];
				map[prefix + "circle"] = btnKeys[1];
				map[gamepad + "circle"] = btnKeys[1];
				map[prefix + "x"] = btnKeys[2];
				map[prefix + "square"] = btnKeys[2];
				map[gamepad + "square"] = btnKeys[2];
				map[prefix + "y"] = btnKeys[3];
				map[prefix + "triangle"] = btnKeys[3];
				map[gamepad + "triangle"] = btnKeys[3];
				map[gamepad + "select"] = btnKeys[8];
				map[gamepad + "back"] = btnKeys[8];
				map[gamepad + "start"] = btnKeys[9];
				map[prefix + "sel"] = btnKeys[8];
				map[prefix + "select"] = btnKeys[8];
				map[prefix + "back"] = btnKeys[8];
				map[prefix + "start"] = btnKeys[9];

				// Face buttons:
				foreach (string pre in new[] { "f", "face" })
				{
					prefix = gamepad + pre;
					for (int i = 0; i < 4; i++)
					{
						map[prefix + (i + 1)] = btnKeys[i];
					}
				}

				// Shoulders and triggers:
				foreach (string side in new[] { "r", "right" })
				{
					// Shoulder and trigger names map to buttons: sr 4, tr 5, sl 6, tl 7, matching
					// the "s" and "t" forms input produces.
					map[gamepad + "s" + side] = btnKeys[4];
					map[gamepad + "t" + side] = btnKeys[5];
				}
				foreach (string side in new[] { "l", "left" })
				{
					map[gamepad + "s" + side] = btnKeys[6];
					map[gamepad + "t" + side] = btnKeys[7];
				}

				// Create axes:
				var axKeys = new InLeaf[6];
				// Axes 0 and 1 are the left stick, 2 and 3 the right stick and 4 and 5 the
				// directional pad, named under "ga" as in "galx", "garv" or "gapy".
				for (int i = 0; i < 6; i++)
				{
					result = InLeaf.InJoyAxis(gamepadIndex, i);
					axKeys[i] = result;
				}
				prefix = gamepad + "a";

				// Left stick:
				foreach (string side in new[] { "l", "left" })
				{
					map[prefix + side + "x"] = axKeys[0];
					map[prefix + side + "h"] = axKeys[0];
					map[prefix + side + "hor"] = axKeys[0];
					map[prefix + side + "y"] = axKeys[1];
					map[prefix + side + "v"] = axKeys[1];
					map[prefix + side + "vert"] = axKeys[1];
				}

				// Right stick:
				foreach (string side in new[] { "r", "right" })
				{
					map[prefix + side + "x"] = axKeys[2];
					map[prefix + side + "h"] = axKeys[2];
					map[prefix + side + "hor"] = axKeys[2];
					map[prefix + side + "y"] = axKeys[3];
					map[prefix + side + "v"] = axKeys[3];
					map[prefix + side + "vert"] = axKeys[3];
				}

				// Directional Analog buttons:
				map[prefix + "p" + "x"] = axKeys[4];
				map[prefix + "p" + "h"] = axKeys[4];
				map[prefix + "p" + "hor"] = axKeys[4];
				map[prefix + "p" + "y"] = axKeys[5];
				map[prefix + "p" + "v"] = axKeys[5];
				map[prefix + "p" + "vert"] = axKeys[5];
				// Under "gp" the pad axes also serve as directions: left and up are the X and Y
				// axes negated with unop 0, the code value gives '-', while right/x and down/y use
				// the axes as they are.
				prefix = gamepad + "p";
				result = InLeaf.InUnop(0, InLeaf.InJoyAxis(gamepadIndex, 4)); // negated
				map[prefix + "l"] = result;
				map[prefix + "left"] = result;
				result = InLeaf.InJoyAxis(gamepadIndex, 4);
				map[prefix + "r"] = result;
				map[prefix + "right"] = result;
				map[prefix + "x"] = result;
				result = InLeaf.InUnop(0, InLeaf.InJoyAxis(gamepadIndex, 5)); // negated
				map[prefix + "u"] = result;
				map[prefix + "up"] = result;
				result = InLeaf.InJoyAxis(gamepadIndex, 5);
				map[prefix + "d"] = result;
				map[prefix + "down"] = result;
				map[prefix + "y"] = result;

				// Directional pad combined with the left stick ('|'):
				result = InLeaf.InBinop(80, axKeys[4], axKeys[0]);
				map[gamepad + "x"] = result;
				result = InLeaf.InBinop(80, axKeys[5], axKeys[1]);
				map[gamepad + "y"] = result;
			}
			InFuncDef.init();
			inputMap = map;
		}
	}
}
