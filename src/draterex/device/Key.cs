/*
 * Builds the static lookup tables between integer key codes and key names, and answers lookups
 * against them. init fills names with one display name per code, fills codes with every lowercase
 * alias that maps to a code, and fills listLq with those aliases in the order they were
 * registered. getCode and getName only read these tables, so init has to run before either is
 * called; until then the three fields hold no tables. Calling init again replaces all three with
 * freshly built ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace draterex.device
{
	public class Key : haxe.lang.HxObject
	{
		/// <summary>
		/// Alias-to-code table. Every key is lowercase, and several aliases can share one code, as
		/// "esc" and "escape" both map to 27.
		/// </summary>
		public static Dictionary<string, int> codes;

		/// <summary>
		/// Code-to-display-name table with one name per code; after init every code from 0 to 255
		/// has an entry.
		/// </summary>
		public static Dictionary<int, string> names;

		/// <summary>
		/// Every alias pushed during init, in registration order; an alias registered twice appears
		/// twice here.
		/// </summary>
		public static haxe.root.Array<System.Object> listLq;

		public Key(haxe.lang.EmptyObject empty)
		{
		}
		
		public Key()
		{
			unchecked
			{
				draterex.device.Key.__hx_ctor_dp_device_Key(this);
			}
		}
		
		public static void __hx_ctor_dp_device_Key(Key __hx_this)
		{
			
		}
		
		/// <summary>
		/// Looks up the alias in codes without changing its case, so callers must pass the
		/// lowercase form: "esc" finds 27 while "Esc" does not. -1 is passed as the fallback value
		/// for a missing alias.
		/// </summary>
		public static int getCode(string name)
		{
			unchecked
			{
				return ((int) (draterex.collections._Dictionary.Dictionary_Impl_.get<string, int>(draterex.device.Key.codes, name, - 1)) );
			}
		}
		
		
		/// <summary>
		/// Returns the display name stored for the code. When the lookup yields null it builds a
		/// lowercase "key" name instead, so getName(300) gives "key300", while getName(200) gives
		/// "Key200" from the table that init fills.
		/// </summary>
		public static string getName(int code)
		{
			unchecked
			{
				string key = draterex.collections._Dictionary.Dictionary_Impl_.get<int, string>(draterex.device.Key.names, code, default(string) );
				return string.Equals(key, default(string)) ? "key" + code : key ;
			}
		}
		
		
		/// <summary>
		/// Order matters here. The named keys are registered first, then the generated ranges, and
		/// last the 0 to 255 sweep, which only fills display names that are still missing, so
		/// earlier friendly names survive. For aliases, a later write replaces an earlier one with
		/// the same text.
		/// </summary>
		public static void init()
		{
			unchecked
			{
				// Fresh tables are created on every call rather than cleared, so references taken
				// after an earlier init keep the old contents.
				Dictionary<int, string> newNames = new Dictionary<int, string>();
				Dictionary<int, string> nameTable = newNames;
				draterex.device.Key.names = nameTable;
				Dictionary<string, int> newCodes = new Dictionary<string, int>();
				Dictionary<string, int> codeTable = newCodes;
				draterex.device.Key.codes = codeTable;
				haxe.root.Array<object> lowerList = ((haxe.root.Array<object>) (draterex.collections.ArrayList._new<object>()) );
				draterex.device.Key.listLq = lowerList;
				// Scratch variables reused by the generated ranges below.
				int code = 0;
				string label = default(string);
				string keyName = default(string);
				string lq = default(string);
				// Each named key follows the same pattern: set the display name once, then map
				// each lowercase alias to the code and record that alias in listLq.
				nameTable[27] = "Escape";
				codeTable["escape"] = 27;
				lowerList.push("escape");
				codeTable["esc"] = 27;
				lowerList.push("esc");
				nameTable[32] = "Space";
				codeTable["space"] = 32;
				lowerList.push("space");
				codeTable["spacebar"] = 32;
				lowerList.push("spacebar");
				nameTable[13] = "Enter";
				codeTable["enter"] = 13;
				lowerList.push("enter");
				codeTable["return"] = 13;
				lowerList.push("return");
				nameTable[37] = "Left";
				codeTable["left"] = 37;
				lowerList.push("left");
				nameTable[39] = "Right";
				codeTable["right"] = 39;
				lowerList.push("right");
				nameTable[38] = "Up";
				codeTable["up"] = 38;
				lowerList.push("up");
				nameTable[40] = "Down";
				codeTable["down"] = 40;
				lowerList.push("down");
				nameTable[8] = "Backspace";
				codeTable["backspace"] = 8;
				lowerList.push("backspace");
				codeTable["bksp"] = 8;
				lowerList.push("bksp");
				nameTable[9] = "Tab";
				codeTable["tab"] = 9;
				lowerList.push("tab");
				nameTable[16] = "Shift";
				codeTable["shift"] = 16;
				lowerList.push("shift");
				nameTable[17] = "Control";
				codeTable["control"] = 17;
				lowerList.push("control");
				codeTable["ctrl"] = 17;
				lowerList.push("ctrl");
				nameTable[18] = "Alt";
				codeTable["alt"] = 18;
				lowerList.push("alt");
				nameTable[19] = "Pause";
				codeTable["pause"] = 19;
				lowerList.push("pause");
				codeTable["break"] = 19;
				lowerList.push("break");
				nameTable[20] = "Capslock";
				codeTable["capslock"] = 20;
				lowerList.push("capslock");
				codeTable["caps"] = 20;
				lowerList.push("caps");
				nameTable[160] = "LeftShift";
				codeTable["leftshift"] = 160;
				lowerList.push("leftshift");
				codeTable["lshift"] = 160;
				lowerList.push("lshift");
				nameTable[161] = "RightShift";
				codeTable["rightshift"] = 161;
				lowerList.push("rightshift");
				codeTable["rshift"] = 161;
				lowerList.push("rshift");
				nameTable[162] = "LeftControl";
				codeTable["leftcontrol"] = 162;
				lowerList.push("leftcontrol");
				codeTable["lcontrol"] = 162;
				lowerList.push("lcontrol");
				codeTable["lctrl"] = 162;
				lowerList.push("lctrl");
				nameTable[163] = "RightControl";
				codeTable["rightcontrol"] = 163;
				lowerList.push("rightcontrol");
				codeTable["rcontrol"] = 163;
				lowerList.push("rcontrol");
				codeTable["rctrl"] = 163;
				lowerList.push("rctrl");
				nameTable[164] = "LeftAlt";
				codeTable["leftalt"] = 164;
				lowerList.push("leftalt");
				codeTable["lalt"] = 164;
				lowerList.push("lalt");
				nameTable[165] = "RightAlt";
				codeTable["rightalt"] = 165;
				lowerList.push("rightalt");
				codeTable["ralt"] = 165;
				lowerList.push("ralt");
				nameTable[91] = "Windows";
				codeTable["windows"] = 91;
				lowerList.push("windows");
				codeTable["system"] = 91;
				lowerList.push("system");
				codeTable["win"] = 91;
				lowerList.push("win");
				codeTable["sys"] = 91;
				lowerList.push("sys");
				nameTable[92] = "RightWindows";
				codeTable["rightwindows"] = 92;
				lowerList.push("rightwindows");
				codeTable["rightsystem"] = 92;
				lowerList.push("rightsystem");
				codeTable["rwin"] = 92;
				lowerList.push("rwin");
				codeTable["rsys"] = 92;
				lowerList.push("rsys");
				nameTable[33] = "PageUp";
				codeTable["pageup"] = 33;
				lowerList.push("pageup");
				codeTable["pgup"] = 33;
				lowerList.push("pgup");
				nameTable[34] = "PageDown";
				codeTable["pagedown"] = 34;
				lowerList.push("pagedown");
				codeTable["pgdown"] = 34;
				lowerList.push("pgdown");
				nameTable[35] = "End";
				codeTable["end"] = 35;
				lowerList.push("end");
				nameTable[36] = "Home";
				codeTable["home"] = 36;
				lowerList.push("home");
				nameTable[44] = "PrintScreen";
				codeTable["printscreen"] = 44;
				lowerList.push("printscreen");
				codeTable["prtscr"] = 44;
				lowerList.push("prtscr");
				codeTable["sysrq"] = 44;
				lowerList.push("sysrq");
				nameTable[45] = "Insert";
				codeTable["insert"] = 45;
				lowerList.push("insert");
				codeTable["ins"] = 45;
				lowerList.push("ins");
				nameTable[46] = "Delete";
				codeTable["delete"] = 46;
				lowerList.push("delete");
				codeTable["del"] = 46;
				lowerList.push("del");
				nameTable[145] = "ScrollLock";
				codeTable["scrolllock"] = 145;
				lowerList.push("scrolllock");
				codeTable["scrlck"] = 145;
				lowerList.push("scrlck");
				nameTable[186] = "Semicolon";
				codeTable["semicolon"] = 186;
				lowerList.push("semicolon");
				codeTable["colon"] = 186;
				lowerList.push("colon");
				// Punctuation characters are accepted as aliases too, so the word and the symbol
				// resolve to the same code; ":" and ";" both give 186.
				codeTable[":"] = 186;
				lowerList.push(":");
				codeTable[";"] = 186;
				lowerList.push(";");
				nameTable[187] = "Equals";
				codeTable["equals"] = 187;
				lowerList.push("equals");
				codeTable["="] = 187;
				lowerList.push("=");
				nameTable[188] = "Comma";
				codeTable["comma"] = 188;
				lowerList.push("comma");
				codeTable["less"] = 188;
				lowerList.push("less");
				codeTable[","] = 188;
				lowerList.push(",");
				codeTable["<"] = 188;
				lowerList.push("<");
				nameTable[189] = "Underscore";
				codeTable["underscore"] = 189;
				lowerList.push("underscore");
				codeTable["_"] = 189;
				lowerList.push("_");
				nameTable[190] = "Period";
				codeTable["period"] = 190;
				lowerList.push("period");
				codeTable["dot"] = 190;
				lowerList.push("dot");
				codeTable["more"] = 190;
				lowerList.push("more");
				codeTable["."] = 190;
				lowerList.push(".");
				codeTable[">"] = 190;
				lowerList.push(">");
				nameTable[191] = "Slash";
				codeTable["slash"] = 191;
				lowerList.push("slash");
				codeTable["?"] = 191;
				lowerList.push("?");
				codeTable["/"] = 191;
				lowerList.push("/");
				nameTable[192] = "Tilde";
				codeTable["tilde"] = 192;
				lowerList.push("tilde");
				codeTable["~"] = 192;
				lowerList.push("~");
				codeTable["`"] = 192;
				lowerList.push("`");
				nameTable[219] = "OpenBracket";
				codeTable["openbracket"] = 219;
				lowerList.push("openbracket");
				codeTable["["] = 219;
				lowerList.push("[");
				codeTable["{"] = 219;
				lowerList.push("{");
				nameTable[220] = "BackSlash";
				codeTable["backslash"] = 220;
				lowerList.push("backslash");
				codeTable["\\"] = 220;
				lowerList.push("\\");
				codeTable["|"] = 220;
				lowerList.push("|");
				nameTable[221] = "CloseBracket";
				codeTable["closebracket"] = 221;
				lowerList.push("closebracket");
				codeTable["]"] = 221;
				lowerList.push("]");
				codeTable["}"] = 221;
				lowerList.push("}");
				nameTable[222] = "Quote";
				codeTable["quote"] = 222;
				lowerList.push("quote");
				codeTable["apostrophe"] = 222;
				lowerList.push("apostrophe");
				codeTable["'"] = 222;
				lowerList.push("'");
				codeTable["\""] = 222;
				lowerList.push("\"");
				// Letters A to Z use their own character codes 65 to 90: for 65 the name is "A"
				// and the alias is "a".
				code = 65;
				while ((code <= 90)){
					label = new string(((char) (code) ), 1);
					nameTable[code] = label;
					lq = ((string) (label.ToLowerInvariant()) );
					codeTable[lq] = code;
					lowerList.push(lq);
					{
						 ++ code;
					}
				}

				// Top-row digits 48 to 57 get the display names D0 to D9 and four aliases each,
				// including the bare digit, so "7" resolves to 55.
				nameTable[48] = "D0";
				codeTable["d0"] = 48;
				lowerList.push("d0");
				codeTable["dig0"] = 48;
				lowerList.push("dig0");
				codeTable["digit0"] = 48;
				lowerList.push("digit0");
				codeTable["0"] = 48;
				lowerList.push("0");
				nameTable[49] = "D1";
				codeTable["d1"] = 49;
				lowerList.push("d1");
				codeTable["dig1"] = 49;
				lowerList.push("dig1");
				codeTable["digit1"] = 49;
				lowerList.push("digit1");
				codeTable["1"] = 49;
				lowerList.push("1");
				nameTable[50] = "D2";
				codeTable["d2"] = 50;
				lowerList.push("d2");
				codeTable["dig2"] = 50;
				lowerList.push("dig2");
				codeTable["digit2"] = 50;
				lowerList.push("digit2");
				codeTable["2"] = 50;
				lowerList.push("2");
				nameTable[51] = "D3";
				codeTable["d3"] = 51;
				lowerList.push("d3");
				codeTable["dig3"] = 51;
				lowerList.push("dig3");
				codeTable["digit3"] = 51;
				lowerList.push("digit3");
				codeTable["3"] = 51;
				lowerList.push("3");
				nameTable[52] = "D4";
				codeTable["d4"] = 52;
				lowerList.push("d4");
				codeTable["dig4"] = 52;
				lowerList.push("dig4");
				codeTable["digit4"] = 52;
				lowerList.push("digit4");
				codeTable["4"] = 52;
				lowerList.push("4");
				nameTable[53] = "D5";
				codeTable["d5"] = 53;
				lowerList.push("d5");
				codeTable["dig5"] = 53;
				lowerList.push("dig5");
				codeTable["digit5"] = 53;
				lowerList.push("digit5");
				codeTable["5"] = 53;
				lowerList.push("5");
				nameTable[54] = "D6";
				codeTable["d6"] = 54;
				lowerList.push("d6");
				codeTable["dig6"] = 54;
				lowerList.push("dig6");
				codeTable["digit6"] = 54;
				lowerList.push("digit6");
				codeTable["6"] = 54;
				lowerList.push("6");
				nameTable[55] = "D7";
				codeTable["d7"] = 55;
				lowerList.push("d7");
				codeTable["dig7"] = 55;
				lowerList.push("dig7");
				codeTable["digit7"] = 55;
				lowerList.push("digit7");
				codeTable["7"] = 55;
				lowerList.push("7");
				nameTable[56] = "D8";
				codeTable["d8"] = 56;
				lowerList.push("d8");
				codeTable["dig8"] = 56;
				lowerList.push("dig8");
				codeTable["digit8"] = 56;
				lowerList.push("digit8");
				codeTable["8"] = 56;
				lowerList.push("8");
				nameTable[57] = "D9";
				codeTable["d9"] = 57;
				lowerList.push("d9");
				codeTable["dig9"] = 57;
				lowerList.push("dig9");
				codeTable["digit9"] = 57;
				lowerList.push("digit9");
				codeTable["9"] = 57;
				lowerList.push("9");
				// Function keys: codes 112 to 135 become F1 to F24, because the number is the code
				// minus 111. For 112 the name is "F1" and the alias is "f1".
				code = 112;
				while ((code < 136)){
					label = "F" + ((code - 111));
					nameTable[code] = label;
					lq = ((string) (label.ToLowerInvariant()) );
					codeTable[lq] = code;
					lowerList.push(lq);
					{
						 ++ code;
					}
				}

				nameTable[144] = "Numlock";
				codeTable["numlock"] = 144;
				lowerList.push("numlock");
				nameTable[111] = "Divide";
				codeTable["divide"] = 111;
				lowerList.push("divide");
				codeTable["div"] = 111;
				lowerList.push("div");
				codeTable["numdiv"] = 111;
				lowerList.push("numdiv");
				// The indexer replaces the earlier "/" entry of 191, so after init getCode("/")
				// returns 111 while "slash" still returns 191, and "/" sits in listLq twice.
				codeTable["/"] = 111;
				lowerList.push("/");
				nameTable[106] = "Multiply";
				codeTable["multiply"] = 106;
				lowerList.push("multiply");
				codeTable["mul"] = 106;
				lowerList.push("mul");
				codeTable["nummul"] = 106;
				lowerList.push("nummul");
				codeTable["*"] = 106;
				lowerList.push("*");
				nameTable[107] = "Add";
				codeTable["add"] = 107;
				lowerList.push("add");
				codeTable["plus"] = 107;
				lowerList.push("plus");
				codeTable["numadd"] = 107;
				lowerList.push("numadd");
				codeTable["+"] = 107;
				lowerList.push("+");
				nameTable[109] = "Subtract";
				codeTable["subtract"] = 109;
				lowerList.push("subtract");
				codeTable["minus"] = 109;
				lowerList.push("minus");
				codeTable["numsub"] = 109;
				lowerList.push("numsub");
				codeTable["-"] = 109;
				lowerList.push("-");
				// NumpadDelete gets no symbol alias, so "." stays mapped to 190.
				nameTable[110] = "NumpadDelete";
				codeTable["numpaddelete"] = 110;
				lowerList.push("numpaddelete");
				codeTable["numdel"] = 110;
				lowerList.push("numdel");
				codeTable["numperiod"] = 110;
				lowerList.push("numperiod");
				// Numpad digits: codes 96 to 105 get the names Numpad0 to Numpad9, and each code
				// gets two aliases, "numpadN" and "numN". Code 99 yields "Numpad3", "numpad3" and
				// "num3".
				code = 96;
				while ((code < 106)){
					label = haxe.root.Std.@string(((object) (code - 96) ));
					keyName = "Numpad" + label;
					nameTable[code] = keyName;
					lq = ((string) (keyName.ToLowerInvariant()) );
					codeTable[lq] = code;
					lowerList.push(lq);
					keyName = "Num" + label;
					lq = ((string) (keyName.ToLowerInvariant()) );
					codeTable[lq] = code;
					lowerList.push(lq);
					{
						 ++ code;
					}
				}

				// Generic sweep over 0 to 255. Every code gets the alias "keyN", so "key27"
				// resolves to 27 alongside "escape". The display name "KeyN" is only set where no
				// name was registered above: 200 becomes "Key200" while 27 stays "Escape".
				code = 0;
				while ((code < 256)){
					keyName = "Key" + code;
					if (! (nameTable.ContainsKey(code)) ) {
						nameTable[code] = keyName;
					}
					
					lq = ((string) (keyName.ToLowerInvariant()) );
					codeTable[lq] = code;
					lowerList.push(lq);
					{
						 ++ code;
					}
				}

			}
		}
	}
}
