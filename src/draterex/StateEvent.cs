/*
 * Defines the four control events a State can carry, each an enum value with an index and optional
 * integer parameters.
 */
using haxe.lang;

namespace draterex {
	namespace input {
		public class StateEvent : ParamEnum {
			/// <summary>
			/// Order matches the index, and getTag reads from it; indexes 0 to 3 differ from the
			/// wire tags in State.write.
			/// </summary>
			public static readonly string[] __hx_constructs = new string[] {"Leaving", "OwnerChange", "OwnerChangeRe", "DelayChange"};
			
			public readonly static StateEvent Leaving = new StateEvent(0, null);
			
			public static StateEvent OwnerChange(int next) {
				return new global::draterex.input.StateEvent(1, new object[]{next});
			}
			
			
			public readonly static StateEvent OwnerChangeRe = new StateEvent(2, null);
			
			public static StateEvent DelayChange(int delta) {
				return new global::draterex.input.StateEvent(3, new object[]{delta});
			}
			
			
			public StateEvent(int index, object[] @params) : 
					base(index, @params)
			{
			}
			
			
			public override string getTag() {
				return __hx_constructs[index];
			}
			
		}
	}
}
