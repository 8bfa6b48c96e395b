/*
 * Keeps a registry of named analog axes and reads their values from per-player input states.
 * define gives each id the next index and fills parallel arrays at that index with the id, display
 * name, lowercase name, deadzone, input node, precision and async flag, while map resolves an id
 * to its index. retrieve turns an id into a value from a State's axes array and zeroes values
 * inside the axis deadzone; the current, previous and async readers choose which State of a Player
 * to read. The lookup methods resolve ids through map and return neutral values for unknown ids.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace draterex.input
{
	public class Axis : haxe.lang.HxObject
	{
		/// <summary>
		/// Next index to hand out; it equals the number of axes registered through define.
		/// </summary>
		public static int count;

		public static draterex.type.InputMap<int> map;

		public static haxe.root.Array<object> ids;

		public static haxe.root.Array<object> names;

		public static haxe.root.Array<object> namesLq;

		/// <summary>
		/// One InNode per axis, built from its input expression; steps holds the precision passed
		/// to define.
		/// </summary>
		public static haxe.root.Array<object> nodes;

		public static haxe.root.Array<int> steps;

		/// <summary>
		/// Minimum absolute value per axis below which retrieve reports 0.
		/// </summary>
		public static haxe.root.Array<double> deadzones;

		/// <summary>
		/// Per-axis flag changed by defineAsync; define always starts it as false.
		/// </summary>
		public static haxe.root.Array<bool> isAsync;

		static Axis()
		{
			unchecked
			{
				draterex.input.Axis.count = 0;
				object m = default(object);
				draterex.type.InputMap<int> newMap = new draterex.type.InputMap<int>();
				m = newMap;
				draterex.input.Axis.map = ((draterex.type.InputMap<int>) (m) );
				draterex.input.Axis.ids = draterex.core.MpTools.makeArray<object>();
				draterex.input.Axis.names = draterex.core.MpTools.makeArray<object>();
				draterex.input.Axis.namesLq = draterex.core.MpTools.makeArray<object>();
				draterex.input.Axis.nodes = draterex.core.MpTools.makeArray<object>();
				draterex.input.Axis.steps = draterex.core.MpTools.makeArray<int>();
				draterex.input.Axis.deadzones = draterex.core.MpTools.makeArray<double>();
				draterex.input.Axis.isAsync = draterex.core.MpTools.makeArray<bool>();
			}
		}
		
		
		public Axis(haxe.lang.EmptyObject empty)
		{
		}
		
		public Axis()
		{
			unchecked
			{
				draterex.input.Axis.__hx_ctor_dp_input_Axis(this);
			}
		}
		
		public static void __hx_ctor_dp_input_Axis(Axis __hx_this)
		{
			
		}
		
		/// <summary>
		/// Returns 0 for a null state, and also for an id that map does not know, after logging a
		/// warning when Debug.warnings is on. For a known axis, the value at its index is kept only
		/// if its magnitude reaches the deadzone. With a deadzone of 0.5, a raw -0.3 gives 0, 0.5
		/// stays 0.5 because the test uses &gt;=, and -0.8 stays -0.8.
		/// </summary>
		public static double retrieve(draterex.input.State state, string id)
		{
			unchecked
			{
				if (state == default(draterex.input.State) ) {
					return 0.0;
				}
				
				if (draterex.input.Axis.map.ContainsKey(id)) {
					draterex.type.InputMap<int> axisMap = draterex.input.Axis.map;
					int index = axisMap[id];
					double value = ((double) (state.axes[index]) );
					if (System.Math.Abs(value) >= draterex.input.Axis.deadzones[index]) {
						return value;
					}
					 else {
						return 0.0;
					}
					
				}
				
				if (draterex.core.Debug.warnings) {
					draterex.core.Debug.log("Warning", ((string) (haxe.lang.Runtime.concat(haxe.lang.Runtime.concat("\"", id), "\" is not a known axis.")) ));
					return 0.0;
				}
				 else {
					return 0.0;
				}
				
			}
		}
		
		
		/// <summary>
		/// current and previous read a player's current and previous States; an unknown player, for
		/// which getInstance gives null, yields 0.
		/// </summary>
		public static double current(int player, string id)
		{
			unchecked
			{
				global::draterex.Player instance = default(global::draterex.Player);
				instance = draterex.Player.getInstance(player);
				if (instance != default(draterex.Player) ) {
					return draterex.input.Axis.retrieve(instance.current, id);
				}
				
				return 0.0;
			}
		}
		
		
		public static double previous(int player, string id)
		{
			unchecked
			{
				global::draterex.Player instance = default(global::draterex.Player);
				instance = draterex.Player.getInstance(player);
				if (instance != default(draterex.Player) ) {
					return draterex.input.Axis.retrieve(instance.previous, id);
				}
				
				return 0.0;
			}
		}
		
		
		/// <summary>
		/// The async readers use async1 as the latest State and async0 as the one before it.
		/// </summary>
		public static double currentAsync(int player, string id)
		{
			unchecked
			{
				global::draterex.Player instance = default(global::draterex.Player);
				instance = draterex.Player.getInstance(player);
				if (instance != default(draterex.Player) ) {
					return draterex.input.Axis.retrieve(instance.async1, id);
				}
				
				return 0.0;
			}
		}
		
		
		public static double previousAsync(int player, string id)
		{
			unchecked
			{
				global::draterex.Player instance = default(global::draterex.Player);
				instance = draterex.Player.getInstance(player);
				if (instance != default(draterex.Player) ) {
					return draterex.input.Axis.retrieve(instance.async0, id);
				}
				
				return 0.0;
			}
		}
		
		
		/// <summary>
		/// The shorter overloads fill in an empty name, an empty input expression, a deadzone of
		/// 0.5 and a precision of 100.
		/// </summary>
		public static void define(string id)
		{
			unchecked
			{
				draterex.input.Axis.define(id, string.Empty, string.Empty, 0.5, 100);
			}
		}
		
		
		public static void define(string id, string name)
		{
			unchecked
			{
				draterex.input.Axis.define(id, name, string.Empty, 0.5, 100);
			}
		}
		
		
		public static void define(string id, string name, string input)
		{
			unchecked
			{
				draterex.input.Axis.define(id, name, input, 0.5, 100);
			}
		}
		
		
		public static void define(string id, string name, string input, double deadzone)
		{
			unchecked
			{
				draterex.input.Axis.define(id, name, input, ((double) (deadzone) ), 100);
			}
		}
		
		
		/// <summary>
		/// Registers a new axis under a case-sensitive id. For an id already in map it throws a
		/// wrapped Haxe exception and changes nothing.
		/// </summary>
		public static void define(string id, string name, string input, double deadzone, int precision)
		{
			unchecked
			{
				if ( ! (draterex.input.Axis.map.ContainsKey(id)) ) {
					// Post-increment: the first axis gets index 0 and count becomes 1.
					int index = draterex.input.Axis.count++;
					draterex.type.InputMap<int> axisMap = draterex.input.Axis.map;
					axisMap[id] = index;
					draterex.input.Axis.ids[index] = id;
					// An empty name becomes a one-based default, so the axis at index 2 is named
					// "Axis 3".
					if (string.Equals(name, string.Empty)) {
						name = haxe.lang.Runtime.concat("Axis ", haxe.lang.Runtime.toString(((object) (( (index + 1) )) )));
					}
					
					draterex.input.Axis.names[index] = name;
					// The lowercase copy lets find match names regardless of case.
					draterex.input.Axis.namesLq[index] = ((string) (name.ToLowerInvariant()) );
					draterex.input.Axis.deadzones[index] = deadzone;
					draterex.input.Axis.nodes[index] = new global::draterex.input.ast.InNode(input);
					draterex.input.Axis.steps[index] = ((int) (precision) );
					draterex.input.Axis.isAsync[index] = false;
				}
				 else {
					throw haxe.lang.HaxeException.wrap(haxe.lang.Runtime.concat(haxe.lang.Runtime.concat("An axis with id '", id), "' already exists!"));
				}
				
			}
		}
		
		
		public static void defineAsync(string id)
		{
			unchecked
			{
				draterex.input.Axis.defineAsync(id, true);
			}
		}
		
		
		/// <summary>
		/// Sets or clears the async flag of an existing axis. Unlike the getters and setters, it
		/// throws for an unknown id.
		/// </summary>
		public static void defineAsync(string id, bool async)
		{
			unchecked
			{
				if (draterex.input.Axis.map.ContainsKey(id)) {
					draterex.type.InputMap<int> axisMap = draterex.input.Axis.map;
					int index = axisMap[id];
					draterex.input.Axis.isAsync[index] = async;
				}
				 else {
					throw haxe.lang.HaxeException.wrap(haxe.lang.Runtime.concat(haxe.lang.Runtime.concat("There is no axis with id \"", id), "\"!"));
				}
				
			}
		}
		
		
		/// <summary>
		/// Gives -1 for an unknown id, which is never a valid index.
		/// </summary>
		public static int getIndex(string id)
		{
			unchecked
			{
				if (draterex.input.Axis.map.ContainsKey(id)) {
					draterex.type.InputMap<int> axisMap = draterex.input.Axis.map;
					return axisMap[id];
				}
				
				return - 1;
			}
		}
		
		
		public static string getName(string id)
		{
			unchecked
			{
				if (draterex.input.Axis.map.ContainsKey(id)) {
					draterex.type.InputMap<int> axisMap = draterex.input.Axis.map;
					int index = axisMap[id];
					return ((string) (draterex.input.Axis.names[index]) );
				}
				
				return string.Empty;
			}
		}
		
		
		/// <summary>
		/// Updates the name and its lowercase copy together, because find relies on both; an
		/// unknown id is ignored silently.
		/// </summary>
		public static void setName(string id, string name)
		{
			unchecked
			{
				if (draterex.input.Axis.map.ContainsKey(id)) {
					draterex.type.InputMap<int> axisMap = draterex.input.Axis.map;
					int index = axisMap[id];
					draterex.input.Axis.names[index] = name;
					draterex.input.Axis.namesLq[index] = ((string) (name.ToLowerInvariant()) );
				}
				
			}
		}
		
		
		public static string getInput(string id)
		{
			unchecked
			{
				if (draterex.input.Axis.map.ContainsKey(id)) {
					draterex.type.InputMap<int> axisMap = draterex.input.Axis.map;
					int index = axisMap[id];
					global::draterex.input.ast.InNode node = ((global::draterex.input.ast.InNode) (draterex.input.Axis.nodes[index]) );
					return node.expr;
				}
				
				return string.Empty;
			}
		}
		
		
		/// <summary>
		/// Changes the expression of the existing InNode in place rather than creating a new node,
		/// so a node obtained earlier through getNode sees the change; an unknown id is ignored.
		/// </summary>
		public static void setInput(string id, string input)
		{
			unchecked
			{
				if (draterex.input.Axis.map.ContainsKey(id)) {
					draterex.type.InputMap<int> axisMap = draterex.input.Axis.map;
					int index = axisMap[id];
					global::draterex.input.ast.InNode node = ((global::draterex.input.ast.InNode) (draterex.input.Axis.nodes[index]) );
					node.setExpr(input);
				}
				
			}
		}
		
		
		/// <summary>
		/// Returns null for an unknown id.
		/// </summary>
		public static global::draterex.input.ast.InNode getNode(string id)
		{
			unchecked
			{
				if (draterex.input.Axis.map.ContainsKey(id)) {
					draterex.type.InputMap<int> axisMap = draterex.input.Axis.map;
					return ((global::draterex.input.ast.InNode) (draterex.input.Axis.nodes[axisMap[id]]) );
				}
				
				return default(global::draterex.input.ast.InNode);
			}
		}
		
		
		public static string find(string name)
		{
			unchecked
			{
				return draterex.input.Axis.find(name, true);
			}
		}
		
		
		/// <summary>
		/// Linear scan over the defined axes that returns the id of the first whose name matches,
		/// or null if none does. With ignoreCase the argument is lowercased and compared with
		/// namesLq, so "axis 1" matches a stored "AXIS 1"; otherwise it is compared exactly with
		/// names. A null name throws when ignoreCase is true.
		/// </summary>
		public static string find(string name, bool ignoreCase)
		{
			unchecked
			{
				int i = 0;
				int total = draterex.input.Axis.count;
				if (ignoreCase) {
					name = name.ToLowerInvariant();
					while ((i < total)){
						if (string.Equals(draterex.input.Axis.namesLq[i], name)) {
							return ((string) (draterex.input.Axis.ids[i]) );
						}
						
						{
							 ++ i;
						}
					}

				}
				 else {
					while ((i < total)){
						if (string.Equals(draterex.input.Axis.names[i], name)) {
							return ((string) (draterex.input.Axis.ids[i]) );
						}
						
						{
							 ++ i;
						}
					}

				}
				
				return default(string);
			}
		}
	}
}
