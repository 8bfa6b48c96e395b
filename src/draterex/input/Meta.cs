/*
 * Static entry point of the input layer. init prepares key names and the expression parser. update
 * copies each async player's freshly polled state into that player's previous and current states
 * once per step. exec and define evaluate and extend the input expression language, and exec
 * records its parse result in error. findButtons scans the keyboard, the mouse and every gamepad
 * for anything held and produces binding names in a short or long form chosen by longNames.
 */
using System;

namespace draterex.input{
    /// <summary>
    /// Instances carry no state; every member that does work is static.
    /// </summary>
    public class Meta : haxe.lang.HxObject {
        public Meta(haxe.lang.EmptyObject empty) {
        }
        
        
        public Meta() {
            global::draterex.input.Meta.__hx_ctor_dp_input_Meta(this);
        }
        
        
        public static void __hx_ctor_dp_input_Meta(global::draterex.input.Meta __hx_this) {
        }
        
        
        /// <summary>
        /// Holds whatever InNode.setExpr returned, cast to string, for the most recent exec call
        /// with non-empty input. A null or empty exec leaves the previous value in place.
        /// </summary>
        public static string error;
        
        /// <summary>
        /// The static constructor sets this to an InAdpUnity instance. Nothing else in this class
        /// reads it.
        /// </summary>
        public static global::draterex.input.InputAdapter adapter;
        
        /// <summary>
        /// Selects the naming style in findButtons. With true, gamepad 1 button 0 gives
        /// "Joy1Button1"; with false it gives "Joy1b1". Mouse names ignore this flag.
        /// </summary>
        public static bool longNames;
        
        /// <summary>
        /// Only forwards to Mouse.next. Unlike update, it does no per-player work.
        /// </summary>
        public static void next() {
            global::draterex.device.Mouse.next();
        }
        
        
        /// <summary>
        /// Per-step refresh of the players in Player.async. For each non-null entry, async1 (the
        /// last poll) is copied into async0 before async1 polls again, so async0 ends up holding
        /// the previous poll and async1 the fresh one. Those two are then mirrored into previous
        /// and current. Polling before the first copy would make async0 and async1 both hold the
        /// same poll. Mouse.update runs only after all players are done.
        /// </summary>
        public static void update() {
            global::haxe.root.Array<object> a = global::draterex.Player.async;
            int b = 0;
            // The length is read once, so entries added to Player.async during the loop are not
            // visited in this pass.
            int c = ( (int) (( a).length) );
            while (( b < c )) {
                int e = b++;
                global::draterex.Player f = ( (global::draterex.Player) (( a[e] )) );
                if (( f != default(global::draterex.Player) )) {
                    global::draterex.input.State g = f.async0;
                    global::draterex.input.State i = f.async1;
                    g.setTo(i, false);
                    i.poll();
                    f.previous.setTo(g, false);
                    f.current.setTo(i, false);
                }
                
            }
            
            global::draterex.device.Mouse.update();
        }
        
        
        /// <summary>
        /// Evaluates the expression with a starting value of 0.
        /// </summary>
        public static global::haxe.lang.Null<double> exec(string input) {
            return global::draterex.input.Meta.exec(input, 0d);
        }
        
        
        /// <summary>
        /// For a null or empty input it returns current unchanged and does not touch error; for
        /// example, exec("", 3) returns 3 without parsing. Otherwise it builds a new InNode on
        /// every call, so nothing is cached between calls, and evaluates the root leaf through
        /// execLeaf with current, -1 and 0.
        /// </summary>
        public static global::haxe.lang.Null<double> exec(string input, double current) {
            if (( ( string.Equals(input, default(string)) ) || ( string.Equals(input, string.Empty) ) )) {
                return new global::haxe.lang.Null<double>(current, true);
            }
            
            global::draterex.input.ast.InNode a = new global::draterex.input.ast.InNode();
            global::draterex.input.Meta.error = ( ( string )a.setExpr(input) );
            return new global::haxe.lang.Null<double>(global::draterex.input.ast.InNode.execLeaf(a.leaf, current, -1, 0), true);
        }
        
        
        /// <summary>
        /// Registers func with a null extra argument.
        /// </summary>
        public static void define(string input, global::System.Func<double, int, object, double> func) {
            global::draterex.input.Meta.define(input, func, default(object));
        }
        
        
        /// <summary>
        /// The key is lower-cased, so "Jump" and "jump" share one entry, and a later define under
        /// either spelling replaces the earlier function. A null input throws at ToLowerInvariant
        /// before anything is stored.
        /// </summary>
        public static void define(string input, global::System.Func<double, int, object, double> func, object arg) {
            global::draterex.input.ast.Parser.inputMap[input.ToLowerInvariant()] = global::draterex.input.ast.InLeaf.InFunc(func, arg);
        }
        
        
        /// <summary>
        /// Appends to out the name of every input that is currently active; out is not cleared
        /// first. Keyboard codes are named through Key.getName. Each mouse button pushes a fixed
        /// long name. Each gamepad index below Gamepad.count gets the prefix "Joy" plus a 1-based
        /// number, so index 0 becomes "Joy1".
        /// </summary>
        public static void findButtons(global::haxe.root.Array<object> @out) {
            int a = default(int);
            int b = default(int);
            int c = default(int);
            // longNames is read once, so changing it partway through a call has no effect on that
            // call.
            bool e = global::draterex.input.Meta.longNames;
            // The keyboard scan covers codes 2 through 255; codes 0 and 1 are never checked.
            a = 2;
            while (( a < 256 )) {
                if (( ( ( double ) (global::draterex.device.Keyboard.check(a)) ) > 0d )) {
                    object g = ( (object) (global::draterex.device.Key.getName(a)) );
                    @out.push(g);
                }
                
                a = ( a + 1 );
            }
            
            if (( ( ( double ) (global::draterex.device.Mouse.btLeft) ) > 0d )) {
                @out.push(((string) ("MouseButtonLeft") ));
            }
            
            if (( ( ( double ) (global::draterex.device.Mouse.btRight) ) > 0d )) {
                @out.push(((string) ("MouseButtonRight") ));
            }
            
            if (( ( ( double ) (global::draterex.device.Mouse.btMiddle) ) > 0d )) {
                @out.push(((string) ("MouseButtonMiddle") ));
            }
            
            c = ( (int) (global::draterex.device.Gamepad.count) );
            a = 0;
            while (( a < c )) {
                string g = global::haxe.lang.Runtime.concat("Joy", global::haxe.lang.Runtime.toString(( a + 1 )));
                // A button counts as held above 0.5. Indices 0 through 9 each map to a fixed
                // suffix, in a long or short spelling.
                if (( ( global::draterex.device.Gamepad.button(a, 0) ) > 0.5 )) {
                    if (e) {
                        @out.push(global::haxe.lang.Runtime.concat(g, "Button1"));
                    }
                     else {
                        @out.push(global::haxe.lang.Runtime.concat(g, "b1"));
                    }
                    
                }
                
                if (( ( global::draterex.device.Gamepad.button(a, 1) ) > 0.5 )) {
                    if (e) {
                        @out.push(global::haxe.lang.Runtime.concat(g, "Button2"));
                    }
                     else {
                        @out.push(global::haxe.lang.Runtime.concat(g, "b2"));
                    }
                    
                }
                
                if (( ( global::draterex.device.Gamepad.button(a, 2) ) > 0.5 )) {
                    if (e) {
                        @out.push(global::haxe.lang.Runtime.concat(g, "Button3"));
                    }
                     else {
                        @out.push(global::haxe.lang.Runtime.concat(g, "b3"));
                    }
                    
                }
                
                if (( ( global::draterex.device.Gamepad.button(a, 3) ) > 0.5 )) {
                    if (e) {
                        @out.push(global::haxe.lang.Runtime.concat(g, "Button4"));
                    }
                     else {
                        @out.push(global::haxe.lang.Runtime.concat(g, "b4"));
                    }
                    
                }
                
                if (( ( global::draterex.device.Gamepad.button(a, 4) ) > 0.5 )) {
                    if (e) {
                        @out.push(global::haxe.lang.Runtime.concat(g, "ShoulderRight"));
                    }
                     else {
                        @out.push(global::haxe.lang.Runtime.concat(g, "sr"));
                    }
                    
                }
                
                if (( ( global::draterex.device.Gamepad.button(a, 5) ) > 0.5 )) {
                    if (e) {
                        @out.push(global::haxe.lang.Runtime.concat(g, "TriggerRight"));
                    }
                     else {
                        @out.push(global::haxe.lang.Runtime.concat(g, "tr"));
                    }
                    
                }
                
                if (( ( global::draterex.device.Gamepad.button(a, 6) ) > 0.5 )) {
                    if (e) {
                        @out.push(global::haxe.lang.Runtime.concat(g, "ShoulderLeft"));
                    }
                     else {
                        @out.push(global::haxe.lang.Runtime.concat(g, "sl"));
                    }
                    
                }
                
                if (( ( global::draterex.device.Gamepad.button(a, 7) ) > 0.5 )) {
                    if (e) {
                        @out.push(global::haxe.lang.Runtime.concat(g, "TriggerLeft"));
                    }
                     else {
                        @out.push(global::haxe.lang.Runtime.concat(g, "tl"));
                    }
                    
                }
                
                if (( ( global::draterex.device.Gamepad.button(a, 8) ) > 0.5 )) {
                    if (e) {
                        @out.push(global::haxe.lang.Runtime.concat(g, "Select"));
                    }
                     else {
                        @out.push(global::haxe.lang.Runtime.concat(g, "sel"));
                    }
                    
                }
                
                if (( ( global::draterex.device.Gamepad.button(a, 9) ) > 0.5 )) {
                    if (e) {
                        @out.push(global::haxe.lang.Runtime.concat(g, "Start"));
                    }
                     else {
                        @out.push(global::haxe.lang.Runtime.concat(g, "start"));
                    }
                    
                }
                
                // Axes 0 through 5 are handled alike. A value below -0.5 pushes the name with a
                // leading "-", a value above 0.5 pushes it plain, and anything in between pushes
                // nothing. Example: gamepad 0 with axis 0 at -0.8 and longNames false yields
                // "-Joy1AxLX".
                double i = default(double);
                string k = default(string);
                i = global::draterex.device.Gamepad.axis(a, 0);
                if (e) {
                    k = "AxisLeftX";
                }
                 else {
                    k = "AxLX";
                }
                
                if (( i < -0.5 )) {
                    @out.push(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat("-", g), k));
                }
                 else if (( i > 0.5 )) {
                    @out.push(global::haxe.lang.Runtime.concat(g, k));
                }
                
                i = global::draterex.device.Gamepad.axis(a, 1);
                if (e) {
                    k = "AxisLeftY";
                }
                 else {
                    k = "AxLY";
                }
                
                if (( i < -0.5 )) {
                    @out.push(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat("-", g), k));
                }
                 else if (( i > 0.5 )) {
                    @out.push(global::haxe.lang.Runtime.concat(g, k));
                }
                
                i = global::draterex.device.Gamepad.axis(a, 2);
                if (e) {
                    k = "AxisRightX";
                }
                 else {
                    k = "AxRX";
                }
                
                if (( i < -0.5 )) {
                    @out.push(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat("-", g), k));
                }
                 else if (( i > 0.5 )) {
                    @out.push(global::haxe.lang.Runtime.concat(g, k));
                }
                
                i = global::draterex.device.Gamepad.axis(a, 3);
                if (e) {
                    k = "AxisRightY";
                }
                 else {
                    k = "AxRY";
                }
                
                if (( i < -0.5 )) {
                    @out.push(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat("-", g), k));
                }
                 else if (( i > 0.5 )) {
                    @out.push(global::haxe.lang.Runtime.concat(g, k));
                }
                
                i = global::draterex.device.Gamepad.axis(a, 4);
                if (e) {
                    k = "DPadX";
                }
                 else {
                    k = "DpX";
                }
                
                if (( i < -0.5 )) {
                    @out.push(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat("-", g), k));
                }
                 else if (( i > 0.5 )) {
                    @out.push(global::haxe.lang.Runtime.concat(g, k));
                }
                
                i = global::draterex.device.Gamepad.axis(a, 5);
                if (e) {
                    k = "DPadY";
                }
                 else {
                    k = "DpY";
                }
                
                if (( i < -0.5 )) {
                    @out.push(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat("-", g), k));
                }
                 else if (( i > 0.5 )) {
                    @out.push(global::haxe.lang.Runtime.concat(g, k));
                }
                
                a = ( a + 1 );
            }
            
        }
        
        
        /// <summary>
        /// Runs Key.init first, then Parser.init.
        /// </summary>
        public static void init() {
            global::draterex.device.Key.init();
            global::draterex.input.ast.Parser.init();
        }
        
        
        /// <summary>
        /// Starting values: no error string, an InAdpUnity adapter, and short names.
        /// </summary>
        static Meta() {
            global::draterex.input.Meta.error = default(string);
            global::draterex.input.Meta.adapter = new global::draterex.input.adapters.InAdpUnity();
            global::draterex.input.Meta.longNames = false;
        }
    }
    
}
