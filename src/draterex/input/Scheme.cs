/*
 * Holds one input-binding expression for each button, axis and position, each kept in its own
 * InNode at the index that the Button, Axis or Position name map gives. The constructor sizes the
 * three arrays from each kind's count and puts a fresh InNode in every slot, so a lookup by a
 * mapped index always finds a node. The get/set Expr methods turn a name into an index through the
 * matching map and then read or write that node's expr, logging a warning through Debug when the
 * name is unknown; the Node getters return the node itself, or null with no warning. copy builds a
 * new Scheme and moves each expression across through setExpr, then copies the data array. The
 * field overrides let the Haxe runtime read, write and call members by a hash of their name.
 */
namespace draterex.input {
	using draterex;
	using draterex.core;
	using draterex.input;
	using draterex.input.ast;
	using haxe.root;
	
	/// <summary>
	/// The four array fields are public, so callers and the by-hash accessors below reach the same
	/// arrays directly.
	/// </summary>
	public class Scheme : global::haxe.lang.HxObject {
		
		/// <summary>
		/// Does no setup at all, so buttons, axes, positions and data stay null until
		/// __hx_ctor_dp_input_Scheme is run on the instance.
		/// </summary>
		public Scheme(global::haxe.lang.EmptyObject empty) {
		}
		
		
		/// <summary>
		/// All field setup happens in the static helper, which works on the instance passed to it.
		/// </summary>
		public Scheme() {
			unchecked {
				#line 49 "src/draterex/input/Scheme.hx"
				global::draterex.input.Scheme.__hx_ctor_dp_input_Scheme(this);
			}
		}
		
		
		public static void __hx_ctor_dp_input_Scheme(global::draterex.input.Scheme __hx_this) {
			unchecked {
				#line 50 "src/draterex/input/Scheme.hx"
				// data starts empty; in this class it is only read by copy and by the field
				// accessors.
				__hx_this.data = new global::haxe.root.Array<object>(new object[]{});
				#line 52 "src/draterex/input/Scheme.hx"
				int n = 0;
				#line 52 "src/draterex/input/Scheme.hx"
				int i = 0;
				#line 53 "src/draterex/input/Scheme.hx"
				// The indexes taken from Button.map are used directly on this array, so each
				// mapped value must be below Button.count or the lookup falls outside it.
				n = global::draterex.input.Button.count;
				#line 54 "src/draterex/input/Scheme.hx"
				// makeArray gets a null fill value, and the loop below replaces each null with a
				// new InNode, so every slot has its own node and no two buttons share one.
				__hx_this.buttons = global::draterex.core.MpTools.makeArray<object>(n, new global::haxe.lang.Null<object>(null, false));
				#line 57 "src/draterex/input/Scheme.hx"
				i = 0;
				#line 58 "src/draterex/input/Scheme.hx"
				while (( i < n )) {
					#line 59 "src/draterex/input/Scheme.hx"
					// The post-increment makes index run from 0 to n-1; with a count of 3 the loop
					// fills slots 0, 1 and 2 and then stops when i reaches 3.
					int index = i++;
					#line 60 "src/draterex/input/Scheme.hx"
					__hx_this.buttons[index] = new global::draterex.input.ast.InNode();
				}
				#line 63 "src/draterex/input/Scheme.hx"
				// Same pattern for axes: the length comes from Axis.count, and Axis.map values
				// must stay below it.
				n = global::draterex.input.Axis.count;
				#line 64 "src/draterex/input/Scheme.hx"
				__hx_this.axes = global::draterex.core.MpTools.makeArray<object>(n, new global::haxe.lang.Null<object>(null, false));
				#line 67 "src/draterex/input/Scheme.hx"
				i = 0;
				#line 68 "src/draterex/input/Scheme.hx"
				while (( i < n )) {
					#line 69 "src/draterex/input/Scheme.hx"
					int index1 = i++;
					#line 70 "src/draterex/input/Scheme.hx"
					__hx_this.axes[index1] = new global::draterex.input.ast.InNode();
				}
				#line 73 "src/draterex/input/Scheme.hx"
				// Same pattern for positions, sized by Position.count and indexed through
				// Position.map.
				n = global::draterex.input.Position.count;
				#line 74 "src/draterex/input/Scheme.hx"
				__hx_this.positions = global::draterex.core.MpTools.makeArray<object>(n, new global::haxe.lang.Null<object>(null, false));
				#line 77 "src/draterex/input/Scheme.hx"
				i = 0;
				#line 78 "src/draterex/input/Scheme.hx"
				while (( i < n )) {
					#line 79 "src/draterex/input/Scheme.hx"
					int index2 = i++;
					#line 80 "src/draterex/input/Scheme.hx"
					__hx_this.positions[index2] = new global::draterex.input.ast.InNode();
				}
			}
		}
		
		
		/// <summary>
		/// Returns an independent Scheme. The new instance gets its own InNodes from its
		/// constructor, and only the expression text is carried over, so editing a node in one
		/// Scheme later does not touch the other. The loop bounds come from this instance's array
		/// lengths, so both sides need the same count for each kind.
		/// </summary>
		public virtual global::draterex.input.Scheme copy() {
			unchecked {
				#line 83 "src/draterex/input/Scheme.hx"
				global::draterex.input.Scheme copy = new global::draterex.input.Scheme();
				#line 90 "src/draterex/input/Scheme.hx"
				int i = 0;
				#line 91 "src/draterex/input/Scheme.hx"
				int l = this.buttons.length;
				#line 92 "src/draterex/input/Scheme.hx"
				// setExpr is called on the copy's node instead of assigning the source node, which
				// keeps the two node sets separate.
				while (( i < l )) {
					#line 93 "src/draterex/input/Scheme.hx"
					int n = i++;
					#line 94 "src/draterex/input/Scheme.hx"
					((global::draterex.input.ast.InNode) (copy.buttons[n]) ).setExpr(((global::draterex.input.ast.InNode) (this.buttons[n]) ).expr);
				}
				#line 97 "src/draterex/input/Scheme.hx"
				i = 0;
				#line 98 "src/draterex/input/Scheme.hx"
				l = this.axes.length;
				#line 99 "src/draterex/input/Scheme.hx"
				while (( i < l )) {
					#line 100 "src/draterex/input/Scheme.hx"
					int n1 = i++;
					#line 101 "src/draterex/input/Scheme.hx"
					((global::draterex.input.ast.InNode) (copy.axes[n1]) ).setExpr(((global::draterex.input.ast.InNode) (this.axes[n1]) ).expr);
				}
				#line 104 "src/draterex/input/Scheme.hx"
				i = 0;
				#line 105 "src/draterex/input/Scheme.hx"
				l = this.positions.length;
				#line 106 "src/draterex/input/Scheme.hx"
				while (( i < l )) {
					#line 107 "src/draterex/input/Scheme.hx"
					int n2 = i++;
					#line 108 "src/draterex/input/Scheme.hx"
					((global::draterex.input.ast.InNode) (copy.positions[n2]) ).setExpr(((global::draterex.input.ast.InNode) (this.positions[n2]) ).expr);
				}
				#line 111 "src/draterex/input/Scheme.hx"
				// data is copied through a dynamic call to the array's copy method, found by name
				// and hash; the result is a new array, but its elements are shared with the
				// source.
				copy.data = ((global::haxe.root.Array) (haxe.lang.Runtime.callField(this.data, "copy", 1103412149, default(global::haxe.root.Array))) );
				#line 112 "src/draterex/input/Scheme.hx"
				return copy;
			}
		}
		
		
		/// <summary>
		/// Returns the expression bound to the named button. When the name is not in Button.map, it
		/// returns null and logs a warning only if Debug.warnings is set.
		/// </summary>
		public virtual string getButtonExpr(string id) {
			unchecked {
				#line 133 "src/draterex/input/Scheme.hx"
				// The key is checked first so that an unknown name never reaches the indexer
				// below.
				if (global::draterex.input.Button.map.ContainsKey(id)) {
					#line 134 "src/draterex/input/Scheme.hx"
					global::draterex.type.InputMap<int> b = global::draterex.input.Button.map;
					#line 135 "src/draterex/input/Scheme.hx"
					// The map value is the slot index into buttons, the same range the constructor
					// filled.
					int a = b[((string) (id) )];
					#line 137 "src/draterex/input/Scheme.hx"
					return ((global::draterex.input.ast.InNode) (this.buttons[a]) ).expr;
				}
				else {
					#line 139 "src/draterex/input/Scheme.hx"
					if (global::draterex.core.Debug.warnings) {
						#line 140 "src/draterex/input/Scheme.hx"
						// The id is wrapped in double quotes; for id jump the message reads "jump"
						// is not a known button.
						global::draterex.core.Debug.log("Warning", haxe.lang.Runtime.concat(haxe.lang.Runtime.concat("\"", id), "\" is not a known button."));
					}
				}
				#line 142 "src/draterex/input/Scheme.hx"
				// Only reached on the unknown-name path, because the known path returns inside the
				// if.
				return null;
			}
		}
		
		
		/// <summary>
		/// Hands input to the named button's InNode through setExpr. An unknown name changes
		/// nothing and only logs a warning when Debug.warnings is on.
		/// </summary>
		public virtual void setButtonExpr(string id, string input) {
			unchecked {
				#line 153 "src/draterex/input/Scheme.hx"
				if (global::draterex.input.Button.map.ContainsKey(id)) {
					#line 154 "src/draterex/input/Scheme.hx"
					global::draterex.type.InputMap<int> b = global::draterex.input.Button.map;
					#line 155 "src/draterex/input/Scheme.hx"
					int a = b[((string) (id) )];
					#line 157 "src/draterex/input/Scheme.hx"
					((global::draterex.input.ast.InNode) (this.buttons[a]) ).setExpr(input);
				}
				else {
					#line 159 "src/draterex/input/Scheme.hx"
					if (global::draterex.core.Debug.warnings) {
						#line 160 "src/draterex/input/Scheme.hx"
						global::draterex.core.Debug.log("Warning", haxe.lang.Runtime.concat(haxe.lang.Runtime.concat("\"", id), "\" is not a known button."));
					}
				}
			}
		}
		
		
		/// <summary>
		/// Same lookup as getButtonExpr, but through Axis.map and the axes array, with an axis
		/// warning and null for an unknown name.
		/// </summary>
		public virtual string getAxisExpr(string id) {
			unchecked {
				#line 164 "src/draterex/input/Scheme.hx"
				if (global::draterex.input.Axis.map.ContainsKey(id)) {
					#line 165 "src/draterex/input/Scheme.hx"
					global::draterex.type.InputMap<int> b = global::draterex.input.Axis.map;
					#line 166 "src/draterex/input/Scheme.hx"
					int a = b[((string) (id) )];
					#line 168 "src/draterex/input/Scheme.hx"
					return ((global::draterex.input.ast.InNode) (this.axes[a]) ).expr;
				}
				else {
					#line 170 "src/draterex/input/Scheme.hx"
					if (global::draterex.core.Debug.warnings) {
						#line 171 "src/draterex/input/Scheme.hx"
						global::draterex.core.Debug.log("Warning", haxe.lang.Runtime.concat(haxe.lang.Runtime.concat("\"", id), "\" is not a known axis."));
					}
				}
				#line 173 "src/draterex/input/Scheme.hx"
				return null;
			}
		}
		
		
		/// <summary>
		/// Same as setButtonExpr, but for axes: a known name updates its node through setExpr, and
		/// an unknown one only warns.
		/// </summary>
		public virtual void setAxisExpr(string id, string input) {
			unchecked {
				#line 184 "src/draterex/input/Scheme.hx"
				if (global::draterex.input.Axis.map.ContainsKey(id)) {
					#line 185 "src/draterex/input/Scheme.hx"
					global::draterex.type.InputMap<int> b = global::draterex.input.Axis.map;
					#line 186 "src/draterex/input/Scheme.hx"
					int a = b[((string) (id) )];
					#line 188 "src/draterex/input/Scheme.hx"
					((global::draterex.input.ast.InNode) (this.axes[a]) ).setExpr(input);
				}
				else {
					#line 190 "src/draterex/input/Scheme.hx"
					if (global::draterex.core.Debug.warnings) {
						#line 191 "src/draterex/input/Scheme.hx"
						global::draterex.core.Debug.log("Warning", haxe.lang.Runtime.concat(haxe.lang.Runtime.concat("\"", id), "\" is not a known axis."));
					}
				}
			}
		}
		
		
		/// <summary>
		/// Position counterpart of getButtonExpr, using Position.map and the positions array.
		/// </summary>
		public virtual string getPosExpr(string id) {
			unchecked {
				#line 195 "src/draterex/input/Scheme.hx"
				if (global::draterex.input.Position.map.ContainsKey(id)) {
					#line 196 "src/draterex/input/Scheme.hx"
					global::draterex.type.InputMap<int> b = global::draterex.input.Position.map;
					#line 197 "src/draterex/input/Scheme.hx"
					int a = b[((string) (id) )];
					#line 199 "src/draterex/input/Scheme.hx"
					return ((global::draterex.input.ast.InNode) (this.positions[a]) ).expr;
				}
				else {
					#line 201 "src/draterex/input/Scheme.hx"
					if (global::draterex.core.Debug.warnings) {
						#line 202 "src/draterex/input/Scheme.hx"
						global::draterex.core.Debug.log("Warning", haxe.lang.Runtime.concat(haxe.lang.Runtime.concat("\"", id), "\" is not a known position."));
					}
				}
				#line 204 "src/draterex/input/Scheme.hx"
				return null;
			}
		}
		
		
		/// <summary>
		/// Position counterpart of setButtonExpr; an unknown name leaves every node unchanged.
		/// </summary>
		public virtual void setPosExpr(string id, string input) {
			unchecked {
				#line 215 "src/draterex/input/Scheme.hx"
				if (global::draterex.input.Position.map.ContainsKey(id)) {
					#line 216 "src/draterex/input/Scheme.hx"
					global::draterex.type.InputMap<int> b = global::draterex.input.Position.map;
					#line 217 "src/draterex/input/Scheme.hx"
					int a = b[((string) (id) )];
					#line 219 "src/draterex/input/Scheme.hx"
					((global::draterex.input.ast.InNode) (this.positions[a]) ).setExpr(input);
				}
				else {
					#line 221 "src/draterex/input/Scheme.hx"
					if (global::draterex.core.Debug.warnings) {
						#line 222 "src/draterex/input/Scheme.hx"
						global::draterex.core.Debug.log("Warning", haxe.lang.Runtime.concat(haxe.lang.Runtime.concat("\"", id), "\" is not a known position."));
					}
				}
			}
		}
		
		
		/// <summary>
		/// Returns the button's InNode itself instead of its text, so changes made through it show
		/// up in this Scheme. Unlike getButtonExpr, an unknown name gives null without any warning.
		/// </summary>
		public virtual global::draterex.input.ast.InNode getButtonNode(string id) {
			unchecked {
				#line 246 "src/draterex/input/Scheme.hx"
				if (global::draterex.input.Button.map.ContainsKey(id)) {
					#line 247 "src/draterex/input/Scheme.hx"
					global::draterex.type.InputMap<int> b = global::draterex.input.Button.map;
					#line 248 "src/draterex/input/Scheme.hx"
					int a = b[((string) (id) )];
					#line 249 "src/draterex/input/Scheme.hx"
					return ((global::draterex.input.ast.InNode) (this.buttons[a]) );
				}
				#line 251 "src/draterex/input/Scheme.hx"
				return null;
			}
		}
		
		
		/// <summary>
		/// Axis counterpart of getButtonNode: the node for a known name, and null with no warning
		/// otherwise.
		/// </summary>
		public virtual global::draterex.input.ast.InNode getAxisNode(string id) {
			unchecked {
				#line 256 "src/draterex/input/Scheme.hx"
				if (global::draterex.input.Axis.map.ContainsKey(id)) {
					#line 257 "src/draterex/input/Scheme.hx"
					global::draterex.type.InputMap<int> b = global::draterex.input.Axis.map;
					#line 258 "src/draterex/input/Scheme.hx"
					int a = b[((string) (id) )];
					#line 259 "src/draterex/input/Scheme.hx"
					return ((global::draterex.input.ast.InNode) (this.axes[a]) );
				}
				#line 261 "src/draterex/input/Scheme.hx"
				return null;
			}
		}
		
		
		/// <summary>
		/// Position counterpart of getButtonNode, with the same silent null for an unknown name.
		/// </summary>
		public virtual global::draterex.input.ast.InNode getPosNode(string id) {
			unchecked {
				#line 266 "src/draterex/input/Scheme.hx"
				if (global::draterex.input.Position.map.ContainsKey(id)) {
					#line 267 "src/draterex/input/Scheme.hx"
					global::draterex.type.InputMap<int> b = global::draterex.input.Position.map;
					#line 268 "src/draterex/input/Scheme.hx"
					int a = b[((string) (id) )];
					#line 269 "src/draterex/input/Scheme.hx"
					return ((global::draterex.input.ast.InNode) (this.positions[a]) );
				}
				#line 271 "src/draterex/input/Scheme.hx"
				return null;
			}
		}
		
		
		/// <summary>
		/// Writes the field chosen by the runtime's hash of its name. The three typed arrays go
		/// through Array.__hx_cast to the object element type before they are stored. Unlisted
		/// hashes go to the base class, and the value passed in is returned as is.
		/// </summary>
		public override object __hx_setField(string @field, int hash, object @value, bool handleProperties) {
			unchecked {
				int __temp_hash557 = ((int) (hash) );
				#line 49 "src/draterex/input/Scheme.hx"
				switch (__temp_hash557) {
					case 1113806378:
					{
						#line 49 "src/draterex/input/Scheme.hx"
						// data takes the value with a plain cast and skips the element-type
						// conversion that the other three arrays get.
						this.data = ((global::haxe.root.Array) (@value) );
						#line 49 "src/draterex/input/Scheme.hx"
						return @value;
					}
					
					
					case 1347548074:
					{
						#line 45 "src/draterex/input/Scheme.hx"
						this.positions = ((global::haxe.root.Array<object>) (global::haxe.root.Array<object>.__hx_cast<object>(((global::haxe.root.Array) (@value) ))) );
						#line 45 "src/draterex/input/Scheme.hx"
						return @value;
					}
					
					
					case 1081678117:
					{
						#line 44 "src/draterex/input/Scheme.hx"
						this.axes = ((global::haxe.root.Array<object>) (global::haxe.root.Array<object>.__hx_cast<object>(((global::haxe.root.Array) (@value) ))) );
						#line 44 "src/draterex/input/Scheme.hx"
						return @value;
					}
					
					
					case 1249202753:
					{
						#line 43 "src/draterex/input/Scheme.hx"
						this.buttons = ((global::haxe.root.Array<object>) (global::haxe.root.Array<object>.__hx_cast<object>(((global::haxe.root.Array) (@value) ))) );
						#line 43 "src/draterex/input/Scheme.hx"
						return @value;
					}
					
					
					default:
					{
						#line 49 "src/draterex/input/Scheme.hx"
						return base.__hx_setField(@field, hash, @value, handleProperties);
					}
					
				}
			}
		}
		
		
		/// <summary>
		/// Field hashes return the stored arrays. Method hashes return a Closure bound to this
		/// instance, so a method read by name can be called later. The hash for copy matches the
		/// one copy() uses for its call on data.
		/// </summary>
		public override object __hx_getField(string @field, int hash, bool throwErrors, bool isCheck, bool handleProperties) {
			unchecked {
				int __temp_hash558 = ((int) (hash) );
				#line 49 "src/draterex/input/Scheme.hx"
				switch (__temp_hash558) {
					case 1113806378:
					{
						#line 49 "src/draterex/input/Scheme.hx"
						return this.data;
					}
					
					
					case 1297773504:
					{
						#line 49 "src/draterex/input/Scheme.hx"
						return ((haxe.lang.Closure) (new haxe.lang.Closure(this, global::haxe.lang.Runtime.undoKeywordEncode("getPosNode"), 1297773504)) );
					}
					
					
					case 915503609:
					{
						#line 49 "src/draterex/input/Scheme.hx"
						return ((haxe.lang.Closure) (new haxe.lang.Closure(this, global::haxe.lang.Runtime.undoKeywordEncode("getAxisNode"), 915503609)) );
					}
					
					
					case 259183946:
					{
						#line 49 "src/draterex/input/Scheme.hx"
						return ((haxe.lang.Closure) (new haxe.lang.Closure(this, global::haxe.lang.Runtime.undoKeywordEncode("getButtonNode"), 259183946)) );
					}
					
					
					case 1256981863:
					{
						#line 49 "src/draterex/input/Scheme.hx"
						return ((haxe.lang.Closure) (new haxe.lang.Closure(this, global::haxe.lang.Runtime.undoKeywordEncode("setPosExpr"), 1256981863)) );
					}
					
					
					case 1198417651:
					{
						#line 49 "src/draterex/input/Scheme.hx"
						return ((haxe.lang.Closure) (new haxe.lang.Closure(this, global::haxe.lang.Runtime.undoKeywordEncode("getPosExpr"), 1198417651)) );
					}
					
					
					case 991065144:
					{
						#line 49 "src/draterex/input/Scheme.hx"
						return ((haxe.lang.Closure) (new haxe.lang.Closure(this, global::haxe.lang.Runtime.undoKeywordEncode("setAxisExpr"), 991065144)) );
					}
					
					
					case 816147756:
					{
						#line 49 "src/draterex/input/Scheme.hx"
						return ((haxe.lang.Closure) (new haxe.lang.Closure(this, global::haxe.lang.Runtime.undoKeywordEncode("getAxisExpr"), 816147756)) );
					}
					
					
					case 1317841545:
					{
						#line 49 "src/draterex/input/Scheme.hx"
						return ((haxe.lang.Closure) (new haxe.lang.Closure(this, global::haxe.lang.Runtime.undoKeywordEncode("setButtonExpr"), 1317841545)) );
					}
					
					
					case 159828093:
					{
						#line 49 "src/draterex/input/Scheme.hx"
						return ((haxe.lang.Closure) (new haxe.lang.Closure(this, global::haxe.lang.Runtime.undoKeywordEncode("getButtonExpr"), 159828093)) );
					}
					
					
					case 1103412149:
					{
						#line 49 "src/draterex/input/Scheme.hx"
						return ((haxe.lang.Closure) (new haxe.lang.Closure(this, global::haxe.lang.Runtime.undoKeywordEncode("copy"), 1103412149)) );
					}
					
					
					case 1347548074:
					{
						#line 45 "src/draterex/input/Scheme.hx"
						return this.positions;
					}
					
					
					case 1081678117:
					{
						#line 44 "src/draterex/input/Scheme.hx"
						return this.axes;
					}
					
					
					case 1249202753:
					{
						#line 43 "src/draterex/input/Scheme.hx"
						return this.buttons;
					}
					
					
					default:
					{
						#line 49 "src/draterex/input/Scheme.hx"
						return base.__hx_getField(@field, hash, throwErrors, isCheck, handleProperties);
					}
					
				}
			}
		}
		
		
		/// <summary>
		/// Calls a method chosen by name hash, with arguments from dynargs. Every argument goes
		/// through Runtime.toString, so ids and inputs always reach the methods as strings. Only
		/// dynargs[0] and, for the setters, dynargs[1] are read.
		/// </summary>
		public override object __hx_invokeField(string @field, int hash, global::haxe.root.Array dynargs) {
			unchecked {
				int __temp_hash559 = ((int) (hash) );
				#line 49 "src/draterex/input/Scheme.hx"
				switch (__temp_hash559) {
					case 1297773504:
					{
						#line 49 "src/draterex/input/Scheme.hx"
						return this.getPosNode(haxe.lang.Runtime.toString(dynargs[0]));
					}
					
					
					case 915503609:
					{
						#line 49 "src/draterex/input/Scheme.hx"
						return this.getAxisNode(haxe.lang.Runtime.toString(dynargs[0]));
					}
					
					
					case 259183946:
					{
						#line 49 "src/draterex/input/Scheme.hx"
						return this.getButtonNode(haxe.lang.Runtime.toString(dynargs[0]));
					}
					
					
					case 1256981863:
					{
						#line 49 "src/draterex/input/Scheme.hx"
						this.setPosExpr(haxe.lang.Runtime.toString(dynargs[0]), haxe.lang.Runtime.toString(dynargs[1]));
						#line 49 "src/draterex/input/Scheme.hx"
						// The set methods return nothing, so their cases break out and the method
						// ends with default(object), which is null.
						break;
					}
					
					
					case 1198417651:
					{
						#line 49 "src/draterex/input/Scheme.hx"
						return this.getPosExpr(haxe.lang.Runtime.toString(dynargs[0]));
					}
					
					
					case 991065144:
					{
						#line 49 "src/draterex/input/Scheme.hx"
						this.setAxisExpr(haxe.lang.Runtime.toString(dynargs[0]), haxe.lang.Runtime.toString(dynargs[1]));
						#line 49 "src/draterex/input/Scheme.hx"
						break;
					}
					
					
					case 816147756:
					{
						#line 49 "src/draterex/input/Scheme.hx"
						return this.getAxisExpr(haxe.lang.Runtime.toString(dynargs[0]));
					}
					
					
					case 1317841545:
					{
						#line 49 "src/draterex/input/Scheme.hx"
						this.setButtonExpr(haxe.lang.Runtime.toString(dynargs[0]), haxe.lang.Runtime.toString(dynargs[1]));
						#line 49 "src/draterex/input/Scheme.hx"
						break;
					}
					
					
					case 159828093:
					{
						#line 49 "src/draterex/input/Scheme.hx"
						return this.getButtonExpr(haxe.lang.Runtime.toString(dynargs[0]));
					}
					
					
					case 1103412149:
					{
						#line 49 "src/draterex/input/Scheme.hx"
						return this.copy();
					}
					
					
					default:
					{
						#line 49 "src/draterex/input/Scheme.hx"
						return base.__hx_invokeField(@field, hash, dynargs);
					}
					
				}
				#line 49 "src/draterex/input/Scheme.hx"
				// Only the three void setter cases get here; every other case returns inside the
				// switch.
				return default(object);
			}
		}
		
		
		/// <summary>
		/// Adds the four data field names to baseArr before the base class adds its own; methods
		/// are not listed.
		/// </summary>
		public override void __hx_getFields(global::haxe.root.Array<object> baseArr) {
			unchecked {
				#line 49 "src/draterex/input/Scheme.hx"
				baseArr.push("data");
				#line 45 "src/draterex/input/Scheme.hx"
				baseArr.push("positions");
				#line 44 "src/draterex/input/Scheme.hx"
				baseArr.push("axes");
				#line 43 "src/draterex/input/Scheme.hx"
				baseArr.push("buttons");
				#line 49 "src/draterex/input/Scheme.hx"
				{
					#line 49 "src/draterex/input/Scheme.hx"
					base.__hx_getFields(baseArr);
				}
			}
		}
		
		
		/// <summary>
		/// One InNode per button, Button.count long, indexed by the values in Button.map.
		/// </summary>
		public global::haxe.root.Array<object> buttons;
		
		/// <summary>
		/// One InNode per axis, Axis.count long, indexed by Axis.map values.
		/// </summary>
		public global::haxe.root.Array<object> axes;
		
		/// <summary>
		/// One InNode per position, Position.count long, indexed by Position.map values.
		/// </summary>
		public global::haxe.root.Array<object> positions;
		
		/// <summary>
		/// Untyped array with no set layout here; copy duplicates it, and the accessors expose it
		/// under the name data.
		/// </summary>
		public global::haxe.root.Array data;
	}
}
