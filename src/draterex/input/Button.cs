/*
 * Keeps a registry of named digital buttons with the same layout as the axis registry. define
 * gives each id the next index in parallel arrays of ids, names, lowercase names, input nodes and
 * async flags, and map resolves an id to its index. retrieve reads the flag at that index from a
 * State's buttons array, and the player-level readers choose which State of a Player to read:
 * current and previous for one pair, async1 and async0 for the other. pressed and released compare
 * the two States of a pair to detect edges.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace draterex.input
{
	public class Button : haxe.lang.HxObject
	{
		/// <summary>
		/// Next index to hand out; it equals the number of buttons registered through define.
		/// </summary>
		public static int count;

		public static draterex.type.InputMap<int> map;

		public static haxe.root.Array<object> ids;

		public static haxe.root.Array<object> names;

		public static haxe.root.Array<object> namesLq;

		public static haxe.root.Array<object> nodes;

		/// <summary>
		/// Per-button flag changed by defineAsync; define always starts it as false.
		/// </summary>
		public static haxe.root.Array<bool> isAsync;

		static Button()
		{
			unchecked
			{
				draterex.input.Button.count = 0;
				object m = default(object);
				draterex.type.InputMap<int> newMap = new draterex.type.InputMap<int>();
				m = newMap;
				draterex.input.Button.map = ((draterex.type.InputMap<int>) (m) );
				draterex.input.Button.ids = draterex.core.MpTools.makeArray<object>();
				draterex.input.Button.names = draterex.core.MpTools.makeArray<object>();
				draterex.input.Button.namesLq = draterex.core.MpTools.makeArray<object>();
				draterex.input.Button.nodes = draterex.core.MpTools.makeArray<object>();
				draterex.input.Button.isAsync = draterex.core.MpTools.makeArray<bool>();
			}
		}
		
		
		public Button(haxe.lang.EmptyObject empty)
		{
		}
		
		public Button()
		{
			unchecked
			{
				draterex.input.Button.__hx_ctor_dp_input_Button(this);
			}
		}
		
		public static void __hx_ctor_dp_input_Button(Button __hx_this)
		{
			
		}
		
		/// <summary>
		/// Returns false for a null state, and also for an unknown id, after logging a warning when
		/// Debug.warnings is on. A known id returns the buttons entry at its index.
		/// </summary>
		public static bool retrieve(draterex.input.State state, string id)
		{
			unchecked
			{
				if (state == default(draterex.input.State) ) {
					return false;
				}
				
				if (draterex.input.Button.map.ContainsKey(id)) {
					draterex.type.InputMap<int> buttonMap = draterex.input.Button.map;
					return state.buttons[buttonMap[id]];
				}
				
				if (draterex.core.Debug.warnings) {
					draterex.core.Debug.log("Warning", ((string) (haxe.lang.Runtime.concat(haxe.lang.Runtime.concat("\"", id), "\" is not a known button.")) ));
					return false;
				}
				 else {
					return false;
				}
				
			}
		}
		
		
		/// <summary>
		/// The &amp;&amp; short-circuits, so for an unknown player retrieve is never reached and
		/// the result is false.
		/// </summary>
		public static bool check(int player, string id)
		{
			unchecked
			{
				global::draterex.Player instance = default(global::draterex.Player);
				instance = draterex.Player.getInstance(player);
				return (bool) (( (instance != default(draterex.Player) && draterex.input.Button.retrieve(instance.current, id)) ) );
			}
		}
		
		
		public static bool previous(int player, string id)
		{
			unchecked
			{
				global::draterex.Player instance = default(global::draterex.Player);
				instance = draterex.Player.getInstance(player);
				return (bool) (( (instance != default(draterex.Player) && draterex.input.Button.retrieve(instance.previous, id)) ) );
			}
		}
		
		
		/// <summary>
		/// True only on the change from up to down, meaning current is true and previous is false.
		/// A button held across both States gives false, and so does an unknown player, because
		/// check then returns false.
		/// </summary>
		public static bool pressed(int player, string id)
		{
			unchecked
			{
				return draterex.input.Button.check(player, id) && ! ((draterex.input.Button.previous(player, id)))  ;
			}
		}
		
		
		/// <summary>
		/// True only when the button was down in the previous State and is up now. check and
		/// previous each look up the player on their own.
		/// </summary>
		public static bool released(int player, string id)
		{
			unchecked
			{
				return ! ((draterex.input.Button.check(player, id)))  && draterex.input.Button.previous(player, id) ;
			}
		}
		
		
		/// <summary>
		/// Async counterpart of check; it reads async1 as the latest State, and previousAsync reads
		/// async0 as the earlier one.
		/// </summary>
		public static bool checkAsync(int player, string id)
		{
			unchecked
			{
				global::draterex.Player instance = default(global::draterex.Player);
				instance = draterex.Player.getInstance(player);
				return (bool) (( (instance != default(draterex.Player) && draterex.input.Button.retrieve(instance.async1, id)) ) );
			}
		}
		
		
		public static bool previousAsync(int player, string id)
		{
			unchecked
			{
				global::draterex.Player instance = default(global::draterex.Player);
				instance = draterex.Player.getInstance(player);
				return (bool) (( (instance != default(draterex.Player) && draterex.input.Button.retrieve(instance.async0, id)) ) );
			}
		}
		
		
		/// <summary>
		/// Edge detection over the async pair, following the same rule as pressed.
		/// </summary>
		public static bool pressedAsync(int player, string id)
		{
			unchecked
			{
				return draterex.input.Button.checkAsync(player, id) && ! ((draterex.input.Button.previousAsync(player, id)))  ;
			}
		}
		
		
		public static bool releasedAsync(int player, string id)
		{
			unchecked
			{
				return ! ((draterex.input.Button.checkAsync(player, id)))  && draterex.input.Button.previousAsync(player, id) ;
			}
		}
		
		
		/// <summary>
		/// The shorter overloads pass an empty name and an empty input expression.
		/// </summary>
		public static void define(string id)
		{
			unchecked
			{
				draterex.input.Button.define(id, string.Empty, string.Empty);
			}
		}
		
		
		public static void define(string id, string name)
		{
			unchecked
			{
				draterex.input.Button.define(id, name, string.Empty);
			}
		}
		
		
		/// <summary>
		/// Registers a new button under a case-sensitive id. For an id already in map it throws a
		/// wrapped Haxe exception and changes nothing.
		/// </summary>
		public static void define(string id, string name, string input)
		{
			unchecked
			{
				if ( ! (draterex.input.Button.map.ContainsKey(id)) ) {
					// Post-increment: the first button gets index 0 and count becomes 1.
					int index = draterex.input.Button.count++;
					draterex.type.InputMap<int> buttonMap = draterex.input.Button.map;
					buttonMap[id] = index;
					draterex.input.Button.ids[index] = id;
					// An empty name becomes a one-based default, so index 0 is named "Button 1".
					if (string.Equals(name, string.Empty)) {
						name = haxe.lang.Runtime.concat("Button ", haxe.lang.Runtime.toString(((object) (( (index + 1) )) )));
					}
					
					draterex.input.Button.names[index] = name;
					draterex.input.Button.namesLq[index] = ((string) (name.ToLowerInvariant()) );
					draterex.input.Button.nodes[index] = new global::draterex.input.ast.InNode(input);
					draterex.input.Button.isAsync[index] = false;
				}
				 else {
					throw haxe.lang.HaxeException.wrap(haxe.lang.Runtime.concat(haxe.lang.Runtime.concat("A button with id '", id), "' already exists!"));
				}
				
			}
		}
		
		
		public static void defineAsync(string id)
		{
			unchecked
			{
				draterex.input.Button.defineAsync(id, true);
			}
		}
		
		
		/// <summary>
		/// Throws for an unknown id, unlike the getters and setters, which ignore it.
		/// </summary>
		public static void defineAsync(string id, bool async)
		{
			unchecked
			{
				if (draterex.input.Button.map.ContainsKey(id)) {
					draterex.type.InputMap<int> buttonMap = draterex.input.Button.map;
					int index = buttonMap[id];
					draterex.input.Button.isAsync[index] = async;
				}
				 else {
					throw haxe.lang.HaxeException.wrap(haxe.lang.Runtime.concat(haxe.lang.Runtime.concat("There is no button with id \"", id), "\"!"));
				}
				
			}
		}
		
		
		/// <summary>
		/// -1 marks an unknown id.
		/// </summary>
		public static int getIndex(string id)
		{
			unchecked
			{
				if (draterex.input.Button.map.ContainsKey(id)) {
					draterex.type.InputMap<int> buttonMap = draterex.input.Button.map;
					return buttonMap[id];
				}
				
				return - 1;
			}
		}
		
		
		public static string getName(string id)
		{
			unchecked
			{
				if (draterex.input.Button.map.ContainsKey(id)) {
					draterex.type.InputMap<int> buttonMap = draterex.input.Button.map;
					int index = buttonMap[id];
					return ((string) (draterex.input.Button.names[index]) );
				}
				
				return string.Empty;
			}
		}
		
		
		/// <summary>
		/// Keeps names and namesLq in step for find; an unknown id is ignored.
		/// </summary>
		public static void setName(string id, string name)
		{
			unchecked
			{
				if (draterex.input.Button.map.ContainsKey(id)) {
					draterex.type.InputMap<int> buttonMap = draterex.input.Button.map;
					int index = buttonMap[id];
					draterex.input.Button.names[index] = name;
					draterex.input.Button.namesLq[index] = ((string) (name.ToLowerInvariant()) );
				}
				
			}
		}
		
		
		public static string getInput(string id)
		{
			unchecked
			{
				if (draterex.input.Button.map.ContainsKey(id)) {
					draterex.type.InputMap<int> buttonMap = draterex.input.Button.map;
					int index = buttonMap[id];
					global::draterex.input.ast.InNode node = ((global::draterex.input.ast.InNode) (draterex.input.Button.nodes[index]) );
					return node.expr;
				}
				
				return string.Empty;
			}
		}
		
		
		/// <summary>
		/// Updates the stored InNode in place; an unknown id is ignored.
		/// </summary>
		public static void setInput(string id, string input)
		{
			unchecked
			{
				if (draterex.input.Button.map.ContainsKey(id)) {
					draterex.type.InputMap<int> buttonMap = draterex.input.Button.map;
					int index = buttonMap[id];
					global::draterex.input.ast.InNode node = ((global::draterex.input.ast.InNode) (draterex.input.Button.nodes[index]) );
					node.setExpr(input);
				}
				
			}
		}
		
		
		public static object find(string name)
		{
			unchecked
			{
				return draterex.input.Button.find(name, true);
			}
		}
		
		
		/// <summary>
		/// Returns the first matching id as an object, or null when no name matches. With
		/// ignoreCase the argument is lowercased and compared with namesLq; otherwise it is
		/// compared exactly with names. A null name throws when ignoreCase is true.
		/// </summary>
		public static object find(string name, bool ignoreCase)
		{
			unchecked
			{
				int i = 0;
				int total = draterex.input.Button.count;
				if (ignoreCase) {
					name = name.ToLowerInvariant();
					while ((i < total)){
						if (string.Equals(draterex.input.Button.namesLq[i], name)) {
							return ((object) (draterex.input.Button.ids[i]) );
						}
						
						{
							 ++ i;
						}
					}

				}
				 else {
					while ((i < total)){
						if (string.Equals(draterex.input.Button.names[i], name)) {
							return ((object) (draterex.input.Button.ids[i]) );
						}
						
						{
							 ++ i;
						}
					}

				}
				
				return default(object);
			}
		}
	}
}
