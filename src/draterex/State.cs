/*
 * Holds one frame of a player's input: button flags, axis and position values kept both as doubles
 * and as quantized integers, typed text, a list of byte buffers, control events and a seed. poll
 * fills the doubles from input nodes, taken from a scheme or from the global defaults, and then
 * netSet rebuilds the integers from them. write turns the integer form plus the text, buffers,
 * events and seed into a Buffer, and read parses the same layout back and ends with netRead to
 * rebuild the doubles. Because only the integers cross the wire, values seen after read sit on
 * each entry's step grid. setTo and clone copy one form and rebuild the other, so the two stay in
 * step.
 */
using System;
using draterex.input;
using haxe.lang;
using haxe.root;
using draterex.collections;
using draterex.core;
using draterex.input.ast;
using draterex.type;

namespace draterex {
	namespace input {
		public class State : HxObject {
			/// <summary>
			/// One flag per Button index. The constructor sizes it to Button.count.
			/// </summary>
			public bool[] buttons;
			
			/// <summary>
			/// Axis values. poll clamps them to [-1, 1], but setAxis and netRead do not clamp.
			/// </summary>
			public double[] axes;
			
			/// <summary>
			/// Position values. poll and netRead clamp each one to Position.min and Position.max
			/// for its index.
			/// </summary>
			public double[] positions;
			
			/// <summary>
			/// Each axis times Axis.steps, rounded; this is the form write sends. For example, axis
			/// 0.5 with 100 steps is stored as 50.
			/// </summary>
			public int[] netAxes;
			
			/// <summary>
			/// Each position's offset from its min, times Position.steps, rounded. For example, min
			/// 0, steps 10 and position 3.27 give round(32.7) = 33.
			/// </summary>
			public int[] netPositions;
			
			/// <summary>
			/// An empty string means no text. write sets flag bit 1 only when this differs from
			/// String.Empty.
			/// </summary>
			public string text;
			
			/// <summary>
			/// Buffers held by this state. destroy and clear call destroy on each one, and read
			/// appends newly allocated ones.
			/// </summary>
			public global::haxe.root.Array<object> sequence;
			
			/// <summary>
			/// StateEvent values. write encodes them with wire tags 1 to 4, which differ from the
			/// enum indexes 0 to 3.
			/// </summary>
			public global::haxe.root.Array<object> events;
			
			/// <summary>
			/// Sent and received only while Flow.detectDesyncs is set. The constructor starts it at
			/// 0, but clear sets it to -1.
			/// </summary>
			public int seed;
			
			/// <summary>
			/// Lets destroy run its body once; any later call returns at once.
			/// </summary>
			public bool isDestroyed;
			
			/// <summary>
			/// Leaves every field at its default, so none of the arrays or lists exist until
			/// something assigns them.
			/// </summary>
			public State(EmptyObject empty) {
			}
			
			public State() {
				unchecked {
					State.__hx_ctor_dp_input_State(this);
				}
			}
			
			
			/// <summary>
			/// Allocates each array at the current count of its registry, filled with false or
			/// zero, and creates empty event and sequence lists. Every loop in setTo, netSet,
			/// netRead and poll walks the registry count, so the arrays must be at least that long.
			/// </summary>
			public static void __hx_ctor_dp_input_State(State __hx_this) {
				__hx_this.isDestroyed = false;
				__hx_this.seed = 0;
				__hx_this.events = (global::draterex.collections.ArrayList._new<object>());
				__hx_this.sequence = (global::draterex.collections.ArrayList._new<object>());
				__hx_this.text = global::System.String.Empty;
				__hx_this.netPositions = (global::draterex.collections._Vector.Vector_Impl_._new<int>(global::draterex.input.Position.count, 0));
				__hx_this.netAxes = (global::draterex.collections._Vector.Vector_Impl_._new<int>(global::draterex.input.Axis.count, 0));
				__hx_this.positions = (global::draterex.collections._Vector.Vector_Impl_._new<double>(global::draterex.input.Position.count, 0.0));
				__hx_this.axes = (global::draterex.collections._Vector.Vector_Impl_._new<double>(global::draterex.input.Axis.count, 0.0));
				__hx_this.buttons = (global::draterex.collections._Vector.Vector_Impl_._new<bool>(global::draterex.input.Button.count, false));
			}
			
			
			/// <summary>
			/// Tears the state down for good. Arrays and text become null, each sequence buffer is
			/// destroyed, and both lists are emptied and dropped. After this, any method other than
			/// destroy reaches a null field.
			/// </summary>
			public virtual  void destroy() {
				if (this.isDestroyed) {
					return;
				}
				
				this.isDestroyed = true;
				this.buttons = default(bool[]);
				this.axes = default(double[]);
				this.positions = default(double[]);
				this.netAxes = default(int[]);
				this.netPositions = default(int[]);
				this.text = default(string);
				object iterator = new global::haxe.root._Array.ArrayIterator<object>(this.sequence);
				while (global::haxe.lang.Runtime.toBool(global::haxe.lang.Runtime.callField(iterator, "hasNext", 407283053, default(global::haxe.root.Array)))) {
					Buffer buffer = ((Buffer) (global::haxe.lang.Runtime.callField(iterator, "next", 1224901875, default(global::haxe.root.Array))) );
					buffer.destroy();
				}
				
				{
					// Empties the list in place before the field is nulled, so any other holder of
					// the same list object also sees it empty.
					global::haxe.root.Array<object> a = this.sequence;
					a.splice(0, a.length);
				}
				
				this.sequence = default(global::haxe.root.Array<object>);
				{
					global::haxe.root.Array<object> a = this.events;
					a.splice(0, a.length);
				}
				
				this.events = default(global::haxe.root.Array<object>);
			}
			
			
			/// <summary>
			/// Resets the state to neutral but keeps every array and list allocated, unlike
			/// destroy. Buttons become false, numbers become zero, text becomes empty, buffers are
			/// destroyed and removed, and events are dropped.
			/// </summary>
			public virtual  void clear() {
				int i = 0;
				int l = 0;
				bool[] buttons = this.buttons;
				l = buttons.Length;
				{
					i = 0;
					while ((i < l)) {
						buttons[((int) (i) )] = false;
						++i;
					}
				}
				
				double[] axes = this.axes;
				l = axes.Length;
				{
					i = 0;
					while ((i < l)) {
						axes[((int) (i) )] = 0.0;
						++i;
					}
				}
				
				double[] positions = this.positions;
				l = positions.Length;
				{
					i = 0;
					while ((i < l)) {
						positions[((int) (i) )] = 0.0;
						++i;
					}
				}
				
				int[] netAxes = this.netAxes;
				l = netAxes.Length;
				{
					i = 0;
					while ((i < l)) {
						netAxes[((int) (i) )] = 0;
						++i;
					}
				}
				
				int[] netPositions = this.netPositions;
				l = netPositions.Length;
				{
					i = 0;
					while ((i < l)) {
						netPositions[((int) (i) )] = 0;
						++i;
					}
				}
				
				this.text = global::System.String.Empty;
				global::haxe.root.Array<object> sequence = this.sequence;
				i = sequence.length;
				// Walks backwards so that splicing out index i never shifts an entry that is still
				// to be visited.
				while ((--i >= 0)) {
					((Buffer) (sequence[((int) (i) )]) ).destroy();
					sequence.splice(i, 1);
				}
				
				{
					global::haxe.root.Array<object> events = this.events;
					events.splice(0, events.length);
				}
				
				// -1 rather than the constructor's 0, so a cleared state and a new one differ in
				// seed.
				this.seed = -1;
			}
			
			
			/// <summary>
			/// The net flag picks which form is copied; see setTo. Text, sequence and events are
			/// not carried over, so the clone keeps its own empty lists.
			/// </summary>
			public virtual  State clone(bool net) {
				State clone = new global::draterex.input.State();
				clone.setTo(this, net);
				return clone;
			}
			
			
			/// <summary>
			/// Copies buttons and the seed from state. With net, it copies the integer arrays and
			/// rebuilds the doubles through netRead, so they come out rounded and clamped. Without
			/// net, it copies the doubles and rebuilds the integers through netSet. Text, sequence
			/// and events are left untouched.
			/// </summary>
			public virtual  void setTo(State state, bool net) {
				int i = 0;
				i = global::draterex.input.Button.count;
				bool[] targetButtons = this.buttons;
				bool[] sourceButtons = state.buttons;
				while ((--i >= 0)) {
					targetButtons[((int) (i) )] = sourceButtons[((int) (i) )];
				}
				
				if (net) {
					i = global::draterex.input.Axis.count;
					int[] targetAxes = this.netAxes;
					int[] sourceAxes = state.netAxes;
					while ((--i >= 0)) {
						targetAxes[((int) (i) )] = sourceAxes[((int) (i) )];
					}
					
					i = global::draterex.input.Position.count;
					int[] targetPositions = this.netPositions;
					int[] sourcePositions = state.netPositions;
					while ((--i >= 0)) {
						targetPositions[((int) (i) )] = sourcePositions[((int) (i) )];
					}
					
					this.netRead();
				}
				 else {
					i = global::draterex.input.Axis.count;
					while ((--i >= 0)) {
						this.axes[((int) (i) )] = state.axes[((int) (i) )];
					}
					
					i = global::draterex.input.Position.count;
					while ((--i >= 0)) {
						this.positions[((int) (i) )] = state.positions[((int) (i) )];
					}
					
					this.netSet();
				}
				
				this.seed = state.seed;
			}
			
			
			/// <summary>
			/// Rounds each double onto its step grid. For example, axis 0.333 with 127 steps gives
			/// round(42.291) = 42. A position of 3.3 with min -10 and steps 2 gives round((3.3 +
			/// 10) * 2) = round(26.6) = 27.
			/// </summary>
			public virtual  void netSet() {
				int i = 0;
				i = global::draterex.input.Axis.count;
				while ((--i >= 0)) {
					this.netAxes[((int) (i) )] = global::haxe.root.Math.round(((double) (this.axes[((int) (i) )]) * ((double) (global::draterex.input.Axis.steps[((int) (i) )]) )));
				}
				
				i = global::draterex.input.Position.count;
				while ((--i >= 0)) {
					this.netPositions[((int) (i) )] = global::haxe.root.Math.round(((double) (((double) (this.positions[((int) (i) )]) - ((double) (global::draterex.input.Position.min[((int) (i) )]) )) ) * ((double) (global::draterex.input.Position.steps[((int) (i) )]) )));
				}
				
			}
			
			
			/// <summary>
			/// Inverse of netSet. Axis 42 with 127 steps gives 42 / 127, about 0.3307. Position 27
			/// with steps 2 and min -10 gives 13.5 - 10 = 3.5. Positions are then clamped to min
			/// and max; axes are not clamped.
			/// </summary>
			public virtual  void netRead() {
				int i = global::draterex.input.Axis.count;
				while ((--i >= 0)) {
					this.axes[((int) (i) )] = ((double) (this.netAxes[((int) (i) )]) / ((double) (global::draterex.input.Axis.steps[((int) (i) )]) ));
				}
				
				i = global::draterex.input.Position.count;
				while ((--i >= 0)) {
					double min = global::draterex.input.Position.min[((int) (i) )];
					double max = global::draterex.input.Position.max[((int) (i) )];
					double value = ((((double) (this.netPositions[((int) (i) )]) / ((double) (global::draterex.input.Position.steps[((int) (i) )]) ))) + min);
					if ((value < min)) {
						value = min;
					}
					
					if ((value > max)) {
						value = max;
					}
					
					this.positions[((int) (i) )] = value;
				}
				
			}
			
			
			/// <summary>
			/// Polls using the global default nodes, with slot -1.
			/// </summary>
			public virtual  void poll() {
				this.poll(default(global::draterex.input.Scheme), -1);
			}
			
			
			public virtual  void poll(global::draterex.input.Scheme scheme) {
				this.poll(scheme, -1);
			}
			
			
			/// <summary>
			/// For each index it takes the node from scheme when one is given, otherwise from the
			/// global nodes list. A null node leaves that entry unchanged. Each node's leaf is
			/// evaluated with the current value and the slot. A button is pressed when the result
			/// is above 0.5. An axis takes the result, clamped to [-1, 1]. A position adds the
			/// result to its current value and is clamped to its min and max.
			/// </summary>
			public virtual  void poll(global::draterex.input.Scheme scheme, int slot) {
				int i = 0;
				int l = 0;
				double val = default(double);
				double new_val = default(double);
				InNode node = default(InNode);
				l = global::draterex.input.Button.count;
				if ((l > 0)) {
					bool[] buttons = this.buttons;
					{
						i = 0;
						while ((i < l)) {
							if ((scheme != null)) {
								node = ((InNode) (scheme.buttons[((int) (i) )]) );
							}
							 else {
								node = ((InNode) (global::draterex.input.Button.nodes[((int) (i) )]) );
							}
							
							if ((node != null)) {
								if (buttons[((int) (i) )]) {
									val = 1.0;
								}
								 else {
									val = 0.0;
								}
								
								// The current flag goes in as 1.0 or 0.0, so a node can see
								// whether the button was already held.
								bool button = (InNode.execLeaf(node.leaf, val, slot, 0) > 0.5);
								buttons[((int) (i) )] = button;
							}
							
							++i;
						}
					}
					
				}
				
				l = global::draterex.input.Axis.count;
				if ((l > 0)) {
					double[] axes = this.axes;
					{
						i = 0;
						while ((i < l)) {
							if ((scheme != null)) {
								node = ((InNode) (scheme.axes[((int) (i) )]) );
							}
							 else {
								node = ((InNode) (global::draterex.input.Axis.nodes[((int) (i) )]) );
							}
							
							if ((node != null)) {
								double result = InNode.execLeaf(node.leaf, axes[((int) (i) )], slot, 0);
								// For example, 1.7 becomes 1.0 and -3 becomes -1.0.
								double axis = ((result < -1.0) ? -1.0 : ((result > 1.0) ? 1.0 : result));
								axes[((int) (i) )] = axis;
							}
							
							++i;
						}
					}
					
				}
				
				l = global::draterex.input.Position.count;
				if ((l > 0)) {
					double[] positions = this.positions;
					global::haxe.root.Array<double> minValues = global::draterex.input.Position.min;
					global::haxe.root.Array<double> maxValues = global::draterex.input.Position.max;
					{
						i = 0;
						while ((i < l)) {
							if ((scheme != null)) {
								node = ((InNode) (scheme.positions[((int) (i) )]) );
							}
							 else {
								node = ((InNode) (global::draterex.input.Position.nodes[((int) (i) )]) );
							}
							
							if ((node != null)) {
								val = positions[((int) (i) )];
								// The node's result is treated as a change. For example, position
								// 5 with a result of -2, min 0 and max 10 becomes 3; a result of
								// +9 would be held at 10.
								new_val = (val + InNode.execLeaf(node.leaf, val, slot, 0));
								double v = new_val;
								double min = minValues[((int) (i) )];
								double max = maxValues[((int) (i) )];
								double value = ((v < min) ? min : ((v > max) ? max : v));
								positions[((int) (i) )] = value;
							}
							
							++i;
						}
					}
					
				}
				
				// Brings the integer arrays up to date so that a write right after poll sends what
				// poll produced.
				this.netSet();
			}
			
			
			public virtual  void write(Buffer b) {
				this.write(b, false);
			}
			
			
			/// <summary>
			/// Layout: packed button bytes, then axes, then positions, then one flag byte, then
			/// optional text, sequence and events, then the seed if desync detection is on. Entries
			/// marked async in the Button, Axis and Position registries are skipped in the fixed
			/// part. read must see the same registries and the same Flow.detectDesyncs value, or
			/// every later field is read out of place.
			/// </summary>
			public virtual  void write(Buffer b, bool replay) {
				int i = 0;
				int j = 0;
				int k = 0;
				int meta = 0;
				bool is_async = default(bool);
				bool[] buttons = this.buttons;
				{
					// Packs the non-async buttons eight to a byte, least significant bit first,
					// with k counting only packed buttons. For example, ten non-async buttons take
					// two bytes, and the second byte holds buttons 8 and 9 in bits 0 and 1. With
					// no non-async buttons, no byte is written.
					i = 0;
					j = global::draterex.input.Button.count;
					k = 0;
					meta = 0;
					while ((i < j)) {
						is_async = global::draterex.input.Button.isAsync[((int) (i) )];
						if ((is_async == false)) {
							if (buttons[((int) (i) )]) {
								meta = (meta | (1 << (k & 7 & 31)));
							}
							
							++k;
						}
						
						++i;
						// A byte goes out when a packed bit has just completed a group of eight,
						// or at the end when a partial group is pending. A group that completed
						// exactly on the last button has already been written by the first test.
						if ((((is_async == false) && (((k & 7) == 0))) || ((i >= j) && ((k & 7) != 0)))) {
							b.writeByteUnsigned(meta);
							meta = 0;
						}
						
					}
				}
				
				int[] netAxes = this.netAxes;
				i = 0;
				j = global::draterex.input.Axis.count;
				while ((i < j)) {
					if ((global::draterex.input.Axis.isAsync[((int) (i) )] == false)) {
						k = global::draterex.input.Axis.steps[((int) (i) )];
						// The width comes from the step count, and read uses the same thresholds.
						// For example, steps 100 keeps values between -100 and 100, which go in
						// one signed byte; steps 1000 takes a short.
						if ((k < 127)) {
							b.writeByteSigned(netAxes[((int) (i) )]);
						}
						 else {
							if ((k < 32767)) {
								b.writeShortSigned(netAxes[((int) (i) )]);
							}
							 else {
								b.writeIntSigned(netAxes[((int) (i) )]);
							}
							
						}
						
					}
					
					++i;
				}
				
				int[] netPositions = this.netPositions;
				i = 0;
				j = global::draterex.input.Position.count;
				while ((i < j)) {
					if ((global::draterex.input.Position.isAsync[((int) (i) )] == false)) {
						// k is the number of distinct quantized values, ceil(steps * (max - min) +
						// 1). For example, steps 10 over 0 to 20 gives 201, which fits one
						// unsigned byte. Steps 100 over 0 to 1000 gives 100001, which needs four
						// bytes.
						k = ((int) (global::System.Math.Ceiling((((double) (global::draterex.input.Position.steps[((int) (i) )]) * ((double) (((double) (global::draterex.input.Position.max[((int) (i) )]) - ((double) (global::draterex.input.Position.min[((int) (i) )]) )) ))) + 1.0))) );
						if ((k <= 255)) {
							b.writeByteUnsigned(netPositions[((int) (i) )]);
						}
						 else {
							if ((k <= 65535)) {
								b.writeShortUnsigned(netPositions[((int) (i) )]);
							}
							 else {
								b.writeIntUnsigned(netPositions[((int) (i) )]);
							}
							
						}
						
					}
					
					++i;
				}
				
				global::haxe.root.Array<object> sequence = this.sequence;
				global::haxe.root.Array<object> events = this.events;
				// k is reused here as the flag byte: bit 1 means text, 2 means sequence, 4 means
				// events.
				k = 0;
				if ((global::System.String.Equals(this.text, global::System.String.Empty) == false)) {
					k = (k | 1);
				}
				
				if ((sequence.length > 0)) {
					k = (k | 2);
				}
				
				if ((events.length > 0)) {
					k = (k | 4);
				}
				
				b.writeByteUnsigned(k);
				if ((k & 1) != 0) {
					b.writeString(this.text);
				}
				
				if ((k & 2) != 0) {
					j = sequence.length;
					// A count, then each buffer as its own length followed by its bytes.
					b.writeIntUnsigned(j);
					{
						i = 0;
						while ((i < j)) {
							Buffer seq = ((Buffer) (sequence[((int) (i) )]) );
							b.writeIntUnsigned(seq.length);
							b.writeBuffer(seq, seq.length);
							++i;
						}
					}
					
				}
				
				if ((k & 4) != 0) {
					j = events.length;
					b.writeIntUnsigned(j);
					{
						i = 0;
						while ((i < j)) {
							StateEvent evt = ((StateEvent) (events[((int) (i) )]) );
							// Event wire tags: Leaving is 1; OwnerChange is 2 plus a signed int
							// slot; OwnerChangeRe is 3; DelayChange is 4 plus a signed byte.
							switch (evt.index) {
								case 0:
								{
									b.writeByteUnsigned(1);
									break;
								}
								
								
								case 1:
								{
									k = global::haxe.lang.Runtime.toInt(evt.@params[0]);
									// In replay mode, OwnerChange goes out as tag 3 without its
									// slot, so read brings it back as OwnerChangeRe and the target
									// slot is dropped.
									if ((replay == false)) {
										b.writeByteUnsigned(2);
										b.writeIntSigned(k);
									}
									 else {
										b.writeByteUnsigned(3);
									}
									
									break;
								}
								
								
								case 2:
								{
									b.writeByteUnsigned(3);
									break;
								}
								
								
								case 3:
								{
									k = global::haxe.lang.Runtime.toInt(evt.@params[0]);
									b.writeByteUnsigned(4);
									// The delta takes a single signed byte on the wire.
									b.writeByteSigned(k);
									break;
								}
								
								
							}
							
							++i;
						}
					}
					
				}
				
				if (global::draterex.Flow.detectDesyncs) {
					b.writeIntUnsigned(this.seed);
				}
				
			}
			
			
			/// <summary>
			/// Mirrors write field for field and ends with netRead. Text is replaced only when its
			/// flag bit is set. Buffers and events are appended with push rather than replacing the
			/// lists, so reading into a state that was not cleared keeps its old entries. Async
			/// entries keep whatever integer value they already had.
			/// </summary>
			public virtual  void read(Buffer b) {
				int i = 0;
				int j = 0;
				int k = 0;
				int meta = 0;
				bool is_async = default(bool);
				bool[] buttons = this.buttons;
				{
					i = 0;
					j = global::draterex.input.Button.count;
					k = 0;
					meta = 0;
					while ((i < j)) {
						if ((global::draterex.input.Button.isAsync[((int) (i) )] == false)) {
							// A new byte is fetched at the start of each group of eight packed
							// buttons, matching how write emits them.
							if (((k & 7) == 0)) {
								meta = b.readByteUnsigned();
							}
							
							// The decoded bit is held in is_async here and stored as the button
							// flag.
							is_async = (! (((meta & (1 << (k & 7)))) == 0));
							buttons[((int) (i) )] = is_async;
							++k;
						}
						
						++i;
					}
				}
				
				int[] netAxes = this.netAxes;
				i = 0;
				j = global::draterex.input.Axis.count;
				while ((i < j)) {
					if ((global::draterex.input.Axis.isAsync[((int) (i) )] == false)) {
						k = global::draterex.input.Axis.steps[((int) (i) )];
						if ((k < 127)) {
							netAxes[((int) (i) )] = b.readByteSigned();
						}
						 else {
							if ((k < 32767)) {
								netAxes[((int) (i) )] = b.readShortSigned();
							}
							 else {
								netAxes[((int) (i) )] = b.readIntSigned();
							}
							
						}
						
					}
					
					++i;
				}
				
				int[] netPositions = this.netPositions;
				i = 0;
				j = global::draterex.input.Position.count;
				while ((i < j)) {
					if ((global::draterex.input.Position.isAsync[((int) (i) )] == false)) {
						k = ((int) (global::System.Math.Ceiling((((double) (global::draterex.input.Position.steps[((int) (i) )]) * ((double) (((double) (global::draterex.input.Position.max[((int) (i) )]) - ((double) (global::draterex.input.Position.min[((int) (i) )]) )) ))) + 1.0))) );
						if ((k <= 255)) {
							netPositions[((int) (i) )] = b.readByteUnsigned();
						}
						 else {
							if ((k <= 65535)) {
								netPositions[((int) (i) )] = b.readShortUnsigned();
							}
							 else {
								netPositions[((int) (i) )] = b.readIntUnsigned();
							}
							
						}
						
					}
					
					++i;
				}
				
				meta = b.readByteUnsigned();
				if ((meta & 1) != 0) {
					this.text = b.readString();
				}
				
				if ((meta & 2) != 0) {
					j = b.readIntUnsigned();
					{
						i = 0;
						while ((i < j)) {
							k = b.readIntUnsigned();
							// Each entry gets a fresh buffer of exactly the sent length, filled
							// from b, and the sequence list keeps it.
							Buffer s = new Buffer(k);
							b.readBuffer(s, 0, k);
							this.sequence.push(s);
							++i;
						}
						
					}
					
				}
				
				if ((meta & 4) != 0) {
					j = b.readIntUnsigned();
					global::haxe.root.Array<object> events = this.events;
					{
						i = 0;
						while ((i < j)) {
							// An unknown tag adds no event and reads no extra bytes, but it still
							// counts toward j.
							int evt_type = b.readByteUnsigned();
							switch (evt_type) {
								case 1:
								{
									events.push(global::draterex.input.StateEvent.Leaving);
									break;
								}
								
								
								case 2:
								{
									int next_owner_slot = b.readIntSigned();
									events.push(global::draterex.input.StateEvent.OwnerChange(next_owner_slot));
									break;
								}
								
								
								case 3:
								{
									events.push(global::draterex.input.StateEvent.OwnerChangeRe);
									break;
								}
								
								
								case 4:
								{
									int delta = b.readByteSigned();
									events.push(global::draterex.input.StateEvent.DelayChange(delta));
									break;
								}
								
								
							}
							
							++i;
						}
					}
					
				}
				
				if (global::draterex.Flow.detectDesyncs) {
					this.seed = b.readIntSigned();
				}
				
				// Rebuilds the doubles from the integers just read, so the axes and positions
				// match what the sender's netSet produced.
				this.netRead();
			}
			
			
			/// <summary>
			/// Looks the name up in Button.map; an unknown name reads as false.
			/// </summary>
			public virtual  bool getButton(string id) {
				if (global::draterex.input.Button.map.ContainsKey(id)) {
					InputMap<int> map = global::draterex.input.Button.map;
					int index = ((int) (map[id]) );
					return this.buttons[((int) (index) )];
				}
				
				return false;
			}
			
			
			public virtual  void setButton(string id, bool value) {
				if (global::draterex.input.Button.map.ContainsKey(id)) {
					InputMap<int> map = global::draterex.input.Button.map;
					int index = ((int) (map[id]) );
					this.buttons[((int) (index) )] = value;
				}
				
			}
			
			
			public virtual  double getAxis(string id) {
				if (global::draterex.input.Axis.map.ContainsKey(id)) {
					InputMap<int> map = global::draterex.input.Axis.map;
					int index = ((int) (map[id]) );
					return ((double) (this.axes[((int) (index) )]) );
				}
				
				return 0.0;
			}
			
			
			/// <summary>
			/// Writes only the double; netAxes keeps its old value until netSet runs, so a write in
			/// between still sends the previous axis. An unknown name is ignored.
			/// </summary>
			public virtual  void setAxis(string id, double value) {
				if (global::draterex.input.Axis.map.ContainsKey(id)) {
					InputMap<int> map = global::draterex.input.Axis.map;
					int index = ((int) (map[id]) );
					this.axes[((int) (index) )] = value;
				}
				
			}
			
			
			public virtual  double getPosition(string id) {
				if (global::draterex.input.Position.map.ContainsKey(id)) {
					InputMap<int> map = global::draterex.input.Position.map;
					int index = ((int) (map[id]) );
					return ((double) (this.positions[((int) (index) )]) );
				}
				
				return 0.0;
			}
			
			
			/// <summary>
			/// No clamping here; poll or netRead applies min and max later.
			/// </summary>
			public virtual  void setPosition(string id, double value) {
				if (global::draterex.input.Position.map.ContainsKey(id)) {
					InputMap<int> map = global::draterex.input.Position.map;
					int index = ((int) (map[id]) );
					this.positions[((int) (index) )] = value;
				}
				
			}
			
			
			/// <summary>
			/// Builds a debug string. The seed comes first as eight hex digits, so 42 prints as
			/// 0000002A. Then each button, axis and position is shown by name, and text, seq and
			/// events are shown only when non-empty.
			/// </summary>
			public virtual  string print() {
				int i = 0;
				int l = 0;
				string text = default(string);
				string s = global::haxe.lang.Runtime.concat("{ seed: ", global::haxe.root.StringTools.hex(this.seed, new global::haxe.lang.Null<int>(8, true)));
				{
					l = global::draterex.input.Button.count;
					i = 0;
					while ((i < l)) {
						s = global::haxe.lang.Runtime.concat(s, global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(", ", global::haxe.lang.Runtime.toString(global::draterex.input.Button.names[((int) (i) )])), ": "), global::haxe.root.Std.@string((object) (this.buttons[((int) (i) )]))));
						++i;
					}
					
				}
				
				{
					l = global::draterex.input.Axis.count;
					i = 0;
					while ((i < l)) {
						s = global::haxe.lang.Runtime.concat(s, global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(", ", global::haxe.lang.Runtime.toString(global::draterex.input.Axis.names[((int) (i) )])), ": "), global::haxe.lang.Runtime.toString(((double) (this.axes[((int) (i) )]) ))));
						++i;
					}
					
				}
				
				{
					l = global::draterex.input.Position.count;
					i = 0;
					while ((i < l)) {
						s = global::haxe.lang.Runtime.concat(s, global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(", ", global::haxe.lang.Runtime.toString(global::draterex.input.Position.names[((int) (i) )])), ": "), global::haxe.lang.Runtime.toString(((double) (this.positions[((int) (i) )]) ))));
						++i;
					}
					
				}
				
				text = this.text;
				if ((global::System.String.Equals(text, global::System.String.Empty) == false)) {
					s = global::haxe.lang.Runtime.concat(s, global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(", text: \"", text), "\""));
				}
				
				global::haxe.root.Array<object> sequence = this.sequence;
				l = sequence.length;
				if ((l > 0)) {
					s = global::haxe.lang.Runtime.concat(s, ", seq: [");
					{
						i = 0;
						while ((i < l)) {
							if ((i > 0)) {
								s = global::haxe.lang.Runtime.concat(s, ", ");
							}
							
							Buffer b = ((Buffer) (sequence[((int) (i) )]) );
							s = global::haxe.lang.Runtime.concat(s, global::draterex.core.MpTools.printBuffer(b, b.length));
							++i;
						}
					}
					
					s = global::haxe.lang.Runtime.concat(s, "]");
				}
				
				global::haxe.root.Array<object> events = this.events;
				l = events.length;
				if ((l > 0)) {
					s = global::haxe.lang.Runtime.concat(s, ", events: [");
					{
						i = 0;
						while ((i < l)) {
							StateEvent evt = ((StateEvent) (events[((int) (i) )]) );
							if ((i > 0)) {
								s = global::haxe.lang.Runtime.concat(s, ", ");
							}
							
							switch (evt.index) {
								case 0:
								{
									s = global::haxe.lang.Runtime.concat(s, "Leaving");
									break;
								}
								
								
								case 1:
								{
									int n = global::haxe.lang.Runtime.toInt(evt.@params[0]);
									s = global::haxe.lang.Runtime.concat(s, global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat("OwnerChange(", global::haxe.lang.Runtime.toString(n)), ")"));
									break;
								}
								
								
								case 2:
								{
									s = global::haxe.lang.Runtime.concat(s, "OwnerChangeRe");
									break;
								}
								
								
								case 3:
								{
									int d = global::haxe.lang.Runtime.toInt(evt.@params[0]);
									s = global::haxe.lang.Runtime.concat(s, global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat("DelayChange(", global::haxe.lang.Runtime.toString(d)), ")"));
									break;
								}
								
								
							}
							
							++i;
						}
					}
					
					s = global::haxe.lang.Runtime.concat(s, "]");
				}
				
				s = global::haxe.lang.Runtime.concat(s, " }");
				return s;
			}
			
			
			/// <summary>
			/// Dynamic numeric assignment by field hash. Only seed is handled here, truncated to
			/// int; any other hash goes to the base class.
			/// </summary>
			public override  double __hx_setField_f(string field, int hash, double value, bool handleProperties) {
				switch (hash) {
					case 1280345457:
					{
						this.seed = ((int) (value) );
						return value;
					}
					
					
					default:
					{
						return base.__hx_setField_f(field, hash, value, handleProperties);
					}
					
				}
				
			}
			
			
			/// <summary>
			/// Dynamic assignment by field hash. Arrays are stored as given, with no check of their
			/// length against the registry counts.
			/// </summary>
			public override  object __hx_setField(string field, int hash, object value, bool handleProperties) {
				switch (hash) {
					case 1386737295:
					{
						this.isDestroyed = global::haxe.lang.Runtime.toBool(value);
						return value;
					}
					
					
					case 1280345457:
					{
						this.seed = global::haxe.lang.Runtime.toInt(value);
						return value;
					}
					
					
					case 376065817:
					{
						this.events = ((global::haxe.root.Array<object>) (global::haxe.root.Array<object>.__hx_cast<object>(((global::haxe.root.Array) (value) ))) );
						return value;
					}
					
					
					case 1760370241:
					{
						this.sequence = ((global::haxe.root.Array<object>) (global::haxe.root.Array<object>.__hx_cast<object>(((global::haxe.root.Array) (value) ))) );
						return value;
					}
					
					
					case 1291439277:
					{
						this.text = global::haxe.lang.Runtime.toString(value);
						return value;
					}
					
					
					case 736399245:
					{
						this.netPositions = ((int[]) (value) );
						return value;
					}
					
					
					case 907151394:
					{
						this.netAxes = ((int[]) (value) );
						return value;
					}
					
					
					case 1347548074:
					{
						this.positions = ((double[]) (value) );
						return value;
					}
					
					
					case 1081678117:
					{
						this.axes = ((double[]) (value) );
						return value;
					}
					
					
					case 1249202753:
					{
						this.buttons = ((bool[]) (value) );
						return value;
					}
					
					
					default:
					{
						return base.__hx_setField(field, hash, value, handleProperties);
					}
					
				}
				
			}
			
			
			/// <summary>
			/// Dynamic read by field hash: method names give a Closure bound to this state, field
			/// names give the current value, and anything else goes to the base class.
			/// </summary>
			public override  object __hx_getField(string field, int hash, bool throwErrors, bool isCheck, bool handleProperties) {
				switch (hash) {
					case 1217091629:
					{
						return new global::haxe.lang.Closure(this, "print", 1217091629);
					}
					
					
					case 2069588587:
					{
						return new global::haxe.lang.Closure(this, "setPosition", 2069588587);
					}
					
					
					case 1894671199:
					{
						return new global::haxe.lang.Closure(this, "getPosition", 1894671199);
					}
					
					
					case 100490595:
					{
						return new global::haxe.lang.Closure(this, "setAxis", 100490595);
					}
					
					
					case 318491735:
					{
						return new global::haxe.lang.Closure(this, "getAxis", 318491735);
					}
					
					
					case 965203764:
					{
						return new global::haxe.lang.Closure(this, "setButton", 965203764);
					}
					
					
					case 1446439720:
					{
						return new global::haxe.lang.Closure(this, "getButton", 1446439720);
					}
					
					
					case 1269254998:
					{
						return new global::haxe.lang.Closure(this, "read", 1269254998);
					}
					
					
					case 1348037855:
					{
						return new global::haxe.lang.Closure(this, "write", 1348037855);
					}
					
					
					case 1247575615:
					{
						return new global::haxe.lang.Closure(this, "poll", 1247575615);
					}
					
					
					case 1094728275:
					{
						return new global::haxe.lang.Closure(this, "netRead", 1094728275);
					}
					
					
					case 1873173317:
					{
						return new global::haxe.lang.Closure(this, "netSet", 1873173317);
					}
					
					
					case 2049937853:
					{
						return new global::haxe.lang.Closure(this, "setTo", 2049937853);
					}
					
					
					case 1214452573:
					{
						return new global::haxe.lang.Closure(this, "clone", 1214452573);
					}
					
					
					case 1213952397:
					{
						return new global::haxe.lang.Closure(this, "clear", 1213952397);
					}
					
					
					case 612773114:
					{
						return new global::haxe.lang.Closure(this, "destroy", 612773114);
					}
					
					
					case 1386737295:
					{
						return this.isDestroyed;
					}
					
					
					case 1280345457:
					{
						return this.seed;
					}
					
					
					case 376065817:
					{
						return this.events;
					}
					
					
					case 1760370241:
					{
						return this.sequence;
					}
					
					
					case 1291439277:
					{
						return this.text;
					}
					
					
					case 736399245:
					{
						return this.netPositions;
					}
					
					
					case 907151394:
					{
						return this.netAxes;
					}
					
					
					case 1347548074:
					{
						return this.positions;
					}
					
					
					case 1081678117:
					{
						return this.axes;
					}
					
					
					case 1249202753:
					{
						return this.buttons;
					}
					
					
					default:
					{
						return base.__hx_getField(field, hash, throwErrors, isCheck, handleProperties);
					}
					
				}
				
			}
			
			
			public override  double __hx_getField_f(string field, int hash, bool throwErrors, bool handleProperties) {
				switch (hash) {
					case 1280345457:
					{
						return ((double) (this.seed) );
					}
					
					
					default:
					{
						return base.__hx_getField_f(field, hash, throwErrors, handleProperties);
					}
					
				}
				
			}
			
			
			/// <summary>
			/// Dynamic call by hash, with arguments taken from dynargs by position. write and poll
			/// take their full argument lists here, so callers must pass both. Methods with no
			/// result return null.
			/// </summary>
			public override  object __hx_invokeField(string field, int hash, global::haxe.root.Array dynargs) {
				switch (hash) {
					case 1217091629:
					{
						return this.print();
					}
					
					
					case 2069588587:
					{
						this.setPosition(global::haxe.lang.Runtime.toString(dynargs[0]), global::haxe.lang.Runtime.toDouble(dynargs[1]));
						break;
					}
					
					
					case 1894671199:
					{
						return this.getPosition(global::haxe.lang.Runtime.toString(dynargs[0]));
					}
					
					
					case 100490595:
					{
						this.setAxis(global::haxe.lang.Runtime.toString(dynargs[0]), global::haxe.lang.Runtime.toDouble(dynargs[1]));
						break;
					}
					
					
					case 318491735:
					{
						return this.getAxis(global::haxe.lang.Runtime.toString(dynargs[0]));
					}
					
					
					case 965203764:
					{
						this.setButton(global::haxe.lang.Runtime.toString(dynargs[0]), global::haxe.lang.Runtime.toBool(dynargs[1]));
						break;
					}
					
					
					case 1446439720:
					{
						return this.getButton(global::haxe.lang.Runtime.toString(dynargs[0]));
					}
					
					
					case 1269254998:
					{
						this.read(((Buffer) (dynargs[0]) ));
						break;
					}
					
					
					case 1348037855:
					{
						this.write(((Buffer) (dynargs[0]) ), global::haxe.lang.Runtime.toBool(dynargs[1]));
						break;
					}
					
					
					case 1247575615:
					{
						this.poll(((global::draterex.input.Scheme) (dynargs[0]) ), global::haxe.lang.Runtime.toInt(dynargs[1]));
						break;
					}
					
					
					case 1094728275:
					{
						this.netRead();
						break;
					}
					
					
					case 1873173317:
					{
						this.netSet();
						break;
					}
					
					
					case 2049937853:
					{
						this.setTo(((global::draterex.input.State) (dynargs[0]) ), global::haxe.lang.Runtime.toBool(dynargs[1]));
						break;
					}
					
					
					case 1214452573:
					{
						return this.clone(global::haxe.lang.Runtime.toBool(dynargs[0]));
					}
					
					
					case 1213952397:
					{
						this.clear();
						break;
					}
					
					
					case 612773114:
					{
						this.destroy();
						break;
					}
					
					
					default:
					{
						return base.__hx_invokeField(field, hash, dynargs);
					}
					
				}
				
				return default(object);
			}
			
			
			/// <summary>
			/// Adds the data field names, not the method names, and then the base class's fields.
			/// </summary>
			public override  void __hx_getFields(global::haxe.root.Array<object> baseArr) {
				baseArr.push("isDestroyed");
				baseArr.push("seed");
				baseArr.push("events");
				baseArr.push("sequence");
				baseArr.push("text");
				baseArr.push("netPositions");
				baseArr.push("netAxes");
				baseArr.push("positions");
				baseArr.push("axes");
				baseArr.push("buttons");
				base.__hx_getFields(baseArr);
			}
			
		}
	}
}
