/*
 * Keeps a registry of named analog positions, each of which has a numeric value in every player
 * State. define takes the next index from count and fills parallel arrays at that index: ids,
 * display names, lower-cased names, min, max, expression nodes, steps and isAsync. map links each
 * id to its index. The readers resolve the index through map and read it from the positions of one
 * of a player's states: current, previous, async1 or async0. Lookups for unknown ids return 0, -1,
 * an empty string or null, while define on a duplicate id and defineAsync on an unknown id throw.
 */
using System;
using System.Diagnostics;

namespace draterex.input{
    /// <summary>
    /// Instances carry no state; the registry lives entirely in static fields.
    /// </summary>
    public class Position : haxe.lang.HxObject {
        public Position(haxe.lang.EmptyObject empty) {
        }
        
        
        public Position() {
            global::draterex.input.Position.__hx_ctor_dp_input_Position(this);
        }
        
        
        public static void __hx_ctor_dp_input_Position(global::draterex.input.Position __hx_this) {
        }
        
        
        /// <summary>
        /// The number of positions defined so far, which is also the index the next define will
        /// use.
        /// </summary>
        public static int count;
        
        /// <summary>
        /// Maps each id, exactly as it was passed to define, to its index in the parallel arrays.
        /// </summary>
        public static global::draterex.type.InputMap<int> map;
        
        /// <summary>
        /// Maps each index back to its id; find returns its ids from here.
        /// </summary>
        public static global::haxe.root.Array<object> ids;
        
        /// <summary>
        /// Display names, which setName can replace after definition.
        /// </summary>
        public static global::haxe.root.Array<object> names;
        
        /// <summary>
        /// A lower-cased copy of names. define and setName both keep it in step so that find with
        /// ignoreCase compares against it.
        /// </summary>
        public static global::haxe.root.Array<object> namesLq;
        
        /// <summary>
        /// One InNode per position, built from the input expression given to define. getInput and
        /// setInput read and change it in place.
        /// </summary>
        public static global::haxe.root.Array<object> nodes;
        
        /// <summary>
        /// The precision given to define, which defaults to 1.
        /// </summary>
        public static global::haxe.root.Array<int> steps;
        
        public static global::haxe.root.Array<double> min;
        
        public static global::haxe.root.Array<double> max;
        
        /// <summary>
        /// Set to false by define and changed only by defineAsync.
        /// </summary>
        public static global::haxe.root.Array<bool> isAsync;
        
        public static global::haxe.root.Array<double> delta;
        
        /// <summary>
        /// Returns state.positions at the id's index. A null state gives 0. An unknown id also
        /// gives 0 and logs a warning when Debug.warnings is on. Example: if "aim" was defined
        /// first, so its index is 0, retrieve(s, "aim") returns s.positions[0].
        /// </summary>
        public static double retrieve(global::draterex.input.State state, string id) {
            if (( state == default(global::draterex.input.State) )) {
                return 0;
            }
            
            if (global::draterex.input.Position.map.ContainsKey(id)) {
                global::draterex.type.InputMap<int> a = global::draterex.input.Position.map;
                int b = ((int) (a[id]) );
                return ( (double) (state.positions[b]) );
            }
            else {
                if (global::draterex.core.Debug.warnings) {
                    global::draterex.core.Debug.log("Warning", global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat("\"", id), "\" is not a known position."));
                    return 0;
                }
                
            }
            
            return 0;
        }
        
        
        /// <summary>
        /// Returns 0 when Player.getInstance finds no player for the index. current and previous
        /// read the per-step copies that Meta.update fills.
        /// </summary>
        public static double current(int player, string id) {
            global::draterex.Player a = global::draterex.Player.getInstance(player);
            if (( a != default(global::draterex.Player) )) {
                return global::draterex.input.Position.retrieve(a.current, id);
            }
            
            return 0;
        }
        
        
        /// <summary>
        /// Reads the player's previous state, which Meta.update refreshes from async0 on each step.
        /// </summary>
        public static double previous(int player, string id) {
            global::draterex.Player a = global::draterex.Player.getInstance(player);
            if (( a != default(global::draterex.Player) )) {
                return global::draterex.input.Position.retrieve(a.previous, id);
            }
            
            return 0;
        }
        
        
        /// <summary>
        /// Reads async1, the player's freshest poll, directly rather than through the per-step
        /// copy.
        /// </summary>
        public static double currentAsync(int player, string id) {
            global::draterex.Player a = global::draterex.Player.getInstance(player);
            if (( a != default(global::draterex.Player) )) {
                return global::draterex.input.Position.retrieve(a.async1, id);
            }
            
            return 0;
        }
        
        
        /// <summary>
        /// Reads async0, the poll that came before async1.
        /// </summary>
        public static double previousAsync(int player, string id) {
            global::draterex.Player a = global::draterex.Player.getInstance(player);
            if (( a != default(global::draterex.Player) )) {
                return global::draterex.input.Position.retrieve(a.async0, id);
            }
            
            return 0;
        }
        
        
        /// <summary>
        /// The overloads default to an empty name (which becomes "Position N"), an empty input
        /// expression and a precision of 1.
        /// </summary>
        public static void define(string id, double minValue, double maxValue) {
            global::draterex.input.Position.define(id, minValue, maxValue, string.Empty, string.Empty, 1);
        }
        
        
        public static void define(string id, double minValue, double maxValue, string name) {
            global::draterex.input.Position.define(id, minValue, maxValue, name, string.Empty, 1);
        }
        
        
        public static void define(string id, double minValue, double maxValue, string name, string input) {
            global::draterex.input.Position.define(id, minValue, maxValue, name, input, 1);
        }
        
        
        /// <summary>
        /// The index comes from count before the increment, so the first define gets 0. An empty
        /// name becomes "Position " plus the index plus 1; for example, the third define gets
        /// "Position 3". A duplicate id throws before anything is written. name must not be null,
        /// because it reaches ToLowerInvariant.
        /// </summary>
        public static void define(string id, double minValue, double maxValue, string name, string input, int precision) {
            if ( ! (global::draterex.input.Position.map.ContainsKey(id))) {
                int a = global::draterex.input.Position.count++;
                global::draterex.type.InputMap<int> b = global::draterex.input.Position.map;
                b[id] = a;
                global::draterex.input.Position.ids[a] = id;
                // Only the empty string is replaced here; a name made only of spaces is kept as
                // given.
                if (string.Equals(name, string.Empty)) {
                    name = global::haxe.lang.Runtime.concat("Position ", global::haxe.lang.Runtime.toString(( a + 1 )));
                }
                
                global::draterex.input.Position.min[a] = minValue;
                global::draterex.input.Position.max[a] = maxValue;
                global::draterex.input.Position.names[a] = name;
                global::draterex.input.Position.namesLq[a] = name.ToLowerInvariant();
                global::draterex.input.Position.nodes[a] = new global::draterex.input.ast.InNode(input);
                global::draterex.input.Position.steps[a] = precision;
                global::draterex.input.Position.isAsync[a] = false;
            }
             else {
                throw global::haxe.lang.HaxeException.wrap(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat("A position with id \"", id), "\" already exists!"));
            }
            
        }
        
        
        /// <summary>
        /// Marks an existing position as async.
        /// </summary>
        public static void defineAsync(string id) {
            global::draterex.input.Position.defineAsync(id, true);
        }
        
        
        /// <summary>
        /// Unknown ids throw here, whereas setName and setInput silently ignore them.
        /// </summary>
        public static void defineAsync(string id, bool @async) {
            if (global::draterex.input.Position.map.ContainsKey(id)) {
                global::draterex.type.InputMap<int> a = global::draterex.input.Position.map;
                int b = ((int) (a[id]) );
                global::draterex.input.Position.isAsync[b] = @async;
            }
             else {
                throw global::haxe.lang.HaxeException.wrap(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat("There is no position with id \"", id), "\"!"));
            }
            
        }
        
        
        /// <summary>
        /// Returns -1 when the id is not registered.
        /// </summary>
        public static int getIndex(string id) {
            if (global::draterex.input.Position.map.ContainsKey(id)) {
                global::draterex.type.InputMap<int> a = global::draterex.input.Position.map;
                return ((int) (a[id]) );
            }
            
            return -1;
        }
        
        
        /// <summary>
        /// Returns an empty string when the id is not registered.
        /// </summary>
        public static string getName(string id) {
            if (global::draterex.input.Position.map.ContainsKey(id)) {
                global::draterex.type.InputMap<int> a = global::draterex.input.Position.map;
                int b = ((int) (a[id]) );
                return global::haxe.lang.Runtime.toString(global::draterex.input.Position.names[b]);
            }
            
            return string.Empty;
        }
        
        
        /// <summary>
        /// Updates names and namesLq together so that case-insensitive find keeps matching the new
        /// name. Unknown ids are ignored.
        /// </summary>
        public static void setName(string id, string name) {
            if (global::draterex.input.Position.map.ContainsKey(id)) {
                global::draterex.type.InputMap<int> a = global::draterex.input.Position.map;
                int b = ((int) (a[id]) );
                global::draterex.input.Position.names[b] = name;
                global::draterex.input.Position.namesLq[b] = name.ToLowerInvariant();
            }
            
        }
        
        
        /// <summary>
        /// Returns the expression text held by the position's InNode, or an empty string for an
        /// unknown id.
        /// </summary>
        public static string getInput(string id) {
            if (global::draterex.input.Position.map.ContainsKey(id)) {
                global::draterex.type.InputMap<int> a = global::draterex.input.Position.map;
                int b = ((int) (a[id]) );
                return ( ( (global::draterex.input.ast.InNode) (global::draterex.input.Position.nodes[b]) )).expr;
            }
            
            return string.Empty;
        }
        
        
        /// <summary>
        /// Re-parses into the existing node through setExpr and discards its return value;
        /// Meta.exec, by contrast, stores that value in Meta.error.
        /// </summary>
        public static void setInput(string id, string input) {
            if (global::draterex.input.Position.map.ContainsKey(id)) {
                global::draterex.type.InputMap<int> a = global::draterex.input.Position.map;
                int b = ((int) (a[id]) );
                ( ( (global::draterex.input.ast.InNode) (global::draterex.input.Position.nodes[b]) )).setExpr(input);
            }
            
        }
        
        
        /// <summary>
        /// By default the search is case-insensitive.
        /// </summary>
        public static object find(string name) {
            return global::draterex.input.Position.find(name, true);
        }
        
        
        /// <summary>
        /// Scans in definition order and returns the id of the first position whose display name
        /// matches, or null if none does. With ignoreCase the query is lower-cased and compared
        /// with namesLq, so find("position 1") finds an auto-named first position. Without it the
        /// comparison is exact against names. When two positions share a display name, the lower
        /// index wins.
        /// </summary>
        public static object find(string name, bool ignoreCase) {
            int a = default(int);
            int b = global::draterex.input.Position.count;
            if (ignoreCase) {
                name = name.ToLowerInvariant();
                a = 0;
                while (( a < b )) {
                    if (string.Equals(global::haxe.lang.Runtime.toString(global::draterex.input.Position.namesLq[a]), name)) {
                        return global::haxe.lang.Runtime.toString(global::draterex.input.Position.ids[a]);
                    }
                    
                    a = ( a + 1 );
                }
                
            }
             else {
                a = 0;
                while (( a < b )) {
                    if (string.Equals(global::haxe.lang.Runtime.toString(global::draterex.input.Position.names[a]), name)) {
                        return global::haxe.lang.Runtime.toString(global::draterex.input.Position.ids[a]);
                    }
                    
                    a = ( a + 1 );
                }
                
            }
            
            return default(object);
        }
        
        
        /// <summary>
        /// Starts from count 0 with an empty map and empty arrays, so the first define writes index
        /// 0.
        /// </summary>
        static Position() {
            global::draterex.input.Position.count = 0;
            object a = ( (object) (null) );
            object b = ( (object) (new global::draterex.type.InputMap<int>()) );
            a = ((global::draterex.type.InputMap<int>) (b) );
            global::draterex.input.Position.map = ((global::draterex.type.InputMap<int>) (a) );
            object c = ( (object) (global::draterex.core.MpTools.makeArray<object>()) );
            global::draterex.input.Position.ids = ((global::haxe.root.Array<object>) (c) );
            object d = ( (object) (global::draterex.core.MpTools.makeArray<object>()) );
            global::draterex.input.Position.names = ((global::haxe.root.Array<object>) (d) );
            object e = ( (object) (global::draterex.core.MpTools.makeArray<object>()) );
            global::draterex.input.Position.namesLq = ((global::haxe.root.Array<object>) (e) );
            object f = ( (object) (global::draterex.core.MpTools.makeArray<object>()) );
            global::draterex.input.Position.nodes = ((global::haxe.root.Array<object>) (f) );
            object g = ( (object) (global::draterex.core.MpTools.makeArray<int>()) );
            global::draterex.input.Position.steps = ((global::haxe.root.Array<int>) (g) );
            object h = ( (object) (global::draterex.core.MpTools.makeArray<double>()) );
            global::draterex.input.Position.min = ((global::haxe.root.Array<double>) (h) );
            object i = ( (object) (global::draterex.core.MpTools.makeArray<double>()) );
            global::draterex.input.Position.max = ((global::haxe.root.Array<double>) (i) );
            object j = ( (object) (global::draterex.core.MpTools.makeArray<bool>()) );
            global::draterex.input.Position.isAsync = ((global::haxe.root.Array<bool>) (j) );
            object k = ( (object) (global::draterex.core.MpTools.makeArray<double>()) );
            global::draterex.input.Position.delta = ((global::haxe.root.Array<double>) (k) );
        }
    }
    
}
