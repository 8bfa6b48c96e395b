/*
 * Records and plays back per-frame input for a session. record writes a header into a new Buffer:
 * a marker string, game name and version, a frame-count placeholder, the initial seed, the viewer
 * uid, the delay and a slot table. After that, writeNext appends one frame per call, and reset
 * patches the real frame count in at framesPos and saves to path. play checks the same header and
 * rebuilds Player.list from the slot table. It then sets flags so that readNext pushes one State
 * per player for each frame until the recorded frames run out. takeover and handleTakeover stop
 * reading early and hand players to live owners, with isRecording, isPlaying, isReading and
 * takeoverState as the shared flags that gate every step.
 */
using System;
using System.Diagnostics;

namespace draterex.input{
    public class Replay : haxe.lang.HxObject {
        public Replay(haxe.lang.EmptyObject empty) {
        }
        
        
        public Replay() {
            global::draterex.input.Replay.__hx_ctor_dp_input_Replay(this);
        }
        
        
        public static void __hx_ctor_dp_input_Replay(global::draterex.input.Replay __hx_this) {
        }
        
        
        /// <summary>
        /// Set by a successful record and cleared by reset.
        /// </summary>
        public static bool isRecording;
        
        /// <summary>
        /// Set by play and cleared only by reset, so it stays true after the recorded frames end.
        /// </summary>
        public static bool isPlaying;
        
        /// <summary>
        /// True while playback is still taking frames from the buffer. It is cleared at the end of
        /// the data, by handleTakeover, or by reset.
        /// </summary>
        public static bool isReading;
        
        /// <summary>
        /// The buffer being written during recording, or the buffer being read during playback.
        /// </summary>
        public static global::draterex.Buffer buffer;
        
        /// <summary>
        /// The file reset saves a recording to. When it is empty, the recording is discarded.
        /// </summary>
        public static string path;
        
        public static int viewUID;
        
        /// <summary>
        /// While recording, the count of frames written so far. While playing, the total read from
        /// the header, which readNext compares against MP.currentFrame.
        /// </summary>
        public static int frames;
        
        /// <summary>
        /// The buffer offset of the frame-count field, so that reset can overwrite the 0
        /// placeholder that record writes.
        /// </summary>
        public static int framesPos;
        
        public static int fileDelay;
        
        public static int postDelay;
        
        /// <summary>
        /// The offset where the most recent frame began, or the end of the header before any frame
        /// has been read or written.
        /// </summary>
        public static int prevPos;
        
        public static global::System.Action onComplete;
        
        public static global::System.Action onTakeover;
        
        /// <summary>
        /// 0 means idle, 1 means a takeover was requested, and -1 means the takeover has been
        /// carried out. readNext calls handleTakeover whenever this is positive, and reset returns
        /// it to 0.
        /// </summary>
        public static int takeoverState;
        
        /// <summary>
        /// With no path, reset will not save the recording.
        /// </summary>
        public static bool @record() {
            return global::draterex.input.Replay.@record(string.Empty);
        }
        
        
        /// <summary>
        /// During playback it only stores path and returns false, leaving the playing buffer
        /// untouched. Once MP.currentFrame is past 0 it throws. Otherwise any earlier buffer is
        /// destroyed and replaced by a new one created with 1024.
        /// </summary>
        public static bool @record(string path) {
            if (global::draterex.input.Replay.isPlaying) {
                global::draterex.input.Replay.path = path;
                return false;
            }
            
            if (( global::draterex.MP.currentFrame > 0 )) {
                throw global::haxe.lang.HaxeException.wrap("Can only start recording on flow start!");
            }
            
            if (( global::draterex.input.Replay.buffer != default(global::draterex.Buffer) )) {
                ( global::draterex.input.Replay.buffer).destroy();
            }
            
            global::draterex.input.Replay.buffer = new global::draterex.Buffer(1024);
            global::draterex.Buffer a = global::draterex.input.Replay.buffer;
            a.writeString(".replay");
            a.writeString(global::draterex.MP.gameName);
            a.writeIntUnsigned(global::draterex.MP.gameVersion);
            // The offset is remembered before the 0 placeholder is written, so reset can come back
            // and store the real frame count at that spot.
            global::draterex.input.Replay.framesPos = a.position;
            a.writeIntUnsigned(0);
            a.writeIntSigned(global::draterex.Flow.initialSeed);
            global::draterex.input.Replay.viewUID = global::draterex.MP.uid;
            a.writeIntSigned(global::draterex.input.Replay.viewUID);
            global::draterex.input.Replay.fileDelay = global::draterex.Flow.delay;
            a.writeByteUnsigned(global::draterex.input.Replay.fileDelay);
            // The slot count is written as a single unsigned byte.
            int b = ((int) (global::draterex.Player.list.length) );
            a.writeByteUnsigned(b);
            {
                int c = default(int);
                int e = default(int);
                c = 0;
                while (( c < b )) {
                    int f = c++;
                    e = global::draterex.Slot.getUID(f);
                    a.writeIntSigned(e);
                    // An alias follows only a nonzero uid, and play reads the alias under the same
                    // condition, so the two must stay matched.
                    if (( e != 0 )) {
                        a.writeString(global::draterex.Slot.getAlias(f));
                    }
                    
                }
                
            }
            
            global::draterex.input.Replay.path = path;
            global::draterex.input.Replay.frames = 0;
            // Marks the end of the header, where the first frame will begin.
            global::draterex.input.Replay.prevPos = a.position;
            global::draterex.input.Replay.isRecording = true;
            global::draterex.input.Replay.isPlaying = false;
            return true;
        }
        
        
        /// <summary>
        /// A port of -1 starts local playback immediately.
        /// </summary>
        public static string play(global::draterex.Buffer buf) {
            return global::draterex.input.Replay.play(buf, -1);
        }
        
        
        /// <summary>
        /// It returns a message for a wrong marker, game name or version, checked in that order and
        /// before any state changes. An empty string means success. After MP.host(port) it reads
        /// the remaining header fields in exactly the order record wrote them.
        /// </summary>
        public static string play(global::draterex.Buffer buf, int port) {
            int a = default(int);
            int b = default(int);
            if ( ! (string.Equals(buf.readString(), ".replay"))) {
                return "Not a valid replay file.";
            }
            
            if ( ! (string.Equals(buf.readString(), global::draterex.MP.gameName))) {
                return "Game mismatch.";
            }
            
            if (( buf.readIntUnsigned() != global::draterex.MP.gameVersion )) {
                return "Version mismatch.";
            }
            
            global::draterex.MP.host(port);
            global::draterex.input.Replay.framesPos = buf.position;
            global::draterex.input.Replay.frames = buf.readIntUnsigned();
            global::draterex.Flow.initialSeed = buf.readIntSigned();
            global::draterex.input.Replay.viewUID = buf.readIntSigned();
            global::draterex.input.Replay.fileDelay = buf.readByteUnsigned();
            b = buf.readByteUnsigned();
            // Tracks the largest uid found in the slot table.
            int c = 0;
            global::draterex.Lobby.set_slotCount(b);
            // Every slot is released before the table is applied.
            a = 0;
            while (( a < b )) {
                global::draterex.Slot.release(a);
                a = ( a + 1 );
            }
            
            a = 0;
            {
                int e = default(int);
                global::draterex.Player f = default(global::draterex.Player);
                global::System.Action<int> g = default(global::System.Action<int>);
                global::System.Action<int> i = default(global::System.Action<int>);
                // A nonzero uid creates a Player carrying that uid and the alias that follows it,
                // while a zero uid leaves the slot null. onChange fires for every slot in both
                // cases.
                while (( a < b )) {
                    e = buf.readIntSigned();
                    if (( e != 0 )) {
                        if (( c < e )) {
                            c = e;
                        }
                        
                        f = new global::draterex.Player();
                        f.uid = e;
                        f.@alias = buf.readString();
                        global::draterex.Player.list[a] = f;
                        g = global::draterex.Player.onChange;
                        if (( g != default(global::System.Action<int>) )) {
                            g(a);
                        }
                        
                    }
                     else {
                        global::draterex.Player.list[a] = default(global::draterex.Player);
                        i = global::draterex.Player.onChange;
                        if (( i != default(global::System.Action<int>) )) {
                            i(a);
                        }
                        
                    }
                    
                    a = ( a + 1 );
                }
                
            }
            
            // next is set one past the largest recorded uid before UID.create supplies MP.uid; for
            // example, recorded uids 3 and 7 give next = 8.
            global::haxe.root.dp.UID.next = ( c + 1 );
            int k = global::haxe.root.dp.UID.create();
            global::draterex.MP.uid = k;
            // The session counts as online only when more than one source is found.
            global::draterex.net.NetCore.isOnline = ( global::draterex.Slot.countSources() > 1 );
            global::draterex.input.Replay.prevPos = buf.position;
            global::draterex.input.Replay.buffer = buf;
            global::draterex.input.Replay.isRecording = false;
            global::draterex.input.Replay.isPlaying = true;
            global::draterex.input.Replay.isReading = true;
            // With a negative port, delay is forced to 0 and MP.start runs at once. With a port,
            // viewers are allowed and MP.start is not called here.
            if (( port < 0 )) {
                global::draterex.Flow.delay = 0;
                global::draterex.MP.start();
            }
             else {
                global::draterex.Lobby.allowViewers = true;
            }
            
            return string.Empty;
        }
        
        
        /// <summary>
        /// Only records a request. It succeeds once while playing and reading with no takeover
        /// already under way. The handover itself happens in handleTakeover, right after the next
        /// frame that readNext reads.
        /// </summary>
        public static bool takeover() {
            if (((( ! (global::draterex.input.Replay.isPlaying) ) || ( ! (global::draterex.input.Replay.isReading) )) || ! (( global::draterex.input.Replay.takeoverState == 0 )))) {
                return false;
            }
            
            global::draterex.input.Replay.takeoverState = 1;
            return true;
        }
        
        
        /// <summary>
        /// For each player, the new owner is MP.uid if this machine views that player, or else the
        /// uid of the first link whose viewedPlayers bit for that slot is set. An OwnerChange event
        /// carrying that uid, or Leaving when no owner is found, is appended to the player's newest
        /// State. Reading then stops and takeoverState becomes -1, so takeover refuses further
        /// requests until reset. Finally onTakeover fires.
        /// </summary>
        public static void handleTakeover() {
            int a = default(int);
            global::haxe.root.Array<object> b = global::draterex.Link.list;
            a = ( (global::haxe.root.Array<object>) (b) ).length;
            global::haxe.root.Array<object> c = global::draterex.Player.list;
            int e = ( (global::haxe.root.Array<object>) (c) ).length;
            int f = 0;
            while (( f < e )) {
                int i = f++;
                global::draterex.Player k = ( (global::draterex.Player) (( c[i] )) );
                if (( k == default(global::draterex.Player) )) {
                    continue;
                }
                
                int l = 0;
                if (k.isViewed) {
                    l = global::draterex.MP.uid;
                }
                 else {
                    int m = 0;
                    while (( m < a )) {
                        int o = m++;
                        global::draterex.net.NetLink n = ( (global::draterex.net.NetLink) (( b[o] )) );
                        // Bit i stands for slot i; for example, viewedPlayers 0b101 covers slots 0
                        // and 2.
                        if (( ( ( n.viewedPlayers >> i ) & 1 ) == 0 )) {
                            continue;
                        }
                        
                        l = n.uid;
                        break;
                    }
                    
                }
                
                global::haxe.root.Array<object> p = k.states;
                // readNext has just pushed a State for every non-null player, so the event lands
                // on the frame that was just read.
                global::draterex.input.State q = ( (global::draterex.input.State) (( p[( ( (global::haxe.root.Array<object>) (p) ).length - 1 )] )) );
                if (( l != 0 )) {
                    q.events.push(global::draterex.input.StateEvent.OwnerChange(l));
                }
                 else {
                    q.events.push(global::draterex.input.StateEvent.Leaving);
                }
                
            }
            
            global::draterex.input.Replay.takeoverState = -1;
            global::draterex.input.Replay.isReading = false;
            global::System.Action r = global::draterex.input.Replay.onTakeover;
            if (( r != default(global::System.Action) )) {
                r();
            }
            
        }
        
        
        /// <summary>
        /// Outside playback it returns false whenever Slot.countLocal() is non-negative, and it
        /// also returns false for an inactive slot. Otherwise it marks every player that shares the
        /// slot's uid as viewed and all others as not viewed, and it builds a mask of the viewed
        /// slots.
        /// </summary>
        public static bool setView(int slot) {
            if (( ( ! (global::draterex.input.Replay.isPlaying) ) && ( global::draterex.Slot.countLocal() >= 0 ) )) {
                return false;
            }
            
            bool a = global::draterex.Slot.isActive(slot);
            if (( a == false )) {
                return false;
            }
            
            global::haxe.root.Array<object> b = global::draterex.Player.list;
            int c = default(int);
            c = ( (global::draterex.Player) (b[slot]) ).uid;
            int e = 0;
            {
                int f = ( (global::haxe.root.Array<object>) (b) ).length;
                int g = 0;
                int i = default(int);
                global::draterex.Player k = default(global::draterex.Player);
                while (( g < f )) {
                    i = g++;
                    k = ( (global::draterex.Player) (( (global::haxe.root.Array<object>) (b) )[i] ));
                    if (( k != default(global::draterex.Player) )) {
                        if (( ( k.uid == c ) != false )) {
                            k.isViewed = true;
                            // Example: if slots 0 and 2 both belong to uid 5, setView(2) gives the
                            // mask 0b101 = 5. The shift uses only the low five bits of i, so slot
                            // 32 would set bit 0.
                            e |= ( 1 << ( i & 31 ) );
                        }
                         else {
                            k.isViewed = false;
                        }
                        
                    }
                    
                }
                
            }
            
            if (( ( ( (global::haxe.root.Array<object>) (global::draterex.Link.list) )).length > 0 )) {
                global::draterex.Buffer i = global::draterex.core.MpTools.@out;
                // The shared out buffer is rewound so the message starts at offset 0: the byte 248
                // followed by the mask.
                i.position = 0;
                i.writeByteUnsigned(248);
                i.writeIntUnsigned(e);
                global::draterex.Link.send(i);
            }
            
            return true;
        }
        
        
        /// <summary>
        /// Appends one frame: a 32-bit mask of the non-null slots, followed by each present
        /// player's current State in slot order. For example, players in slots 0 and 1 give mask 3
        /// followed by two States. readNext expects exactly this layout. frames goes up by one, and
        /// reset later writes it into the header.
        /// </summary>
        public static void writeNext() {
            int a = default(int);
            global::haxe.root.Array<object> b = global::draterex.Player.list;
            int c = ( (global::haxe.root.Array<object>) (b) ).length;
            int e = default(int);
            int f = default(int);
            global::draterex.Player g = default(global::draterex.Player);
            e = 0;
            a = 0;
            while (( a < c )) {
                f = a++;
                g = ( (global::draterex.Player) (( (global::haxe.root.Array<object>) (b) )[f] ));
                if (( g != default(global::draterex.Player) )) {
                    e |= ( 1 << ( f & 31 ) );
                }
                
            }
            
            global::draterex.input.Replay.buffer.writeIntUnsigned(e);
            a = 0;
            while (( a < c )) {
                f = a++;
                g = ( (global::draterex.Player) (( (global::haxe.root.Array<object>) (b) )[f] ));
                if (( g != default(global::draterex.Player) )) {
                    g.current.write(global::draterex.input.Replay.buffer, true);
                }
                
            }
            
            global::draterex.input.Replay.frames++;
        }
        
        
        /// <summary>
        /// Does nothing unless playing and still reading. While MP.currentFrame is below the
        /// recorded frame count and bytes remain, it reads one frame and pushes a State onto each
        /// player's states. Otherwise playback has ended: debug lines are logged, onComplete fires,
        /// reading stops, and every player not owned by MP.uid is destroyed and removed from its
        /// slot, with onChange fired for each.
        /// </summary>
        public static void readNext() {
            if (( ( ! (global::draterex.input.Replay.isPlaying) ) || ( ! (global::draterex.input.Replay.isReading) ) )) {
                return;
            }
            
            global::haxe.root.Array<object> a = global::draterex.Player.list;
            int b = ( (global::haxe.root.Array<object>) (a) ).length;
            int c = 0;
            int e = global::draterex.MP.currentFrame;
            int f = global::draterex.input.Replay.frames;
            if ((( e < f ) && ( global::draterex.input.Replay.buffer != default(global::draterex.Buffer) ) && ( (global::draterex.input.Replay.buffer).position < (global::draterex.input.Replay.buffer).length ))) {
                global::draterex.input.Replay.prevPos = ( (global::draterex.input.Replay.buffer).position );
                int g = ( (global::draterex.input.Replay.buffer).readIntUnsigned() );
                c = 0;
                while (( c < b )) {
                    int i = c++;
                    global::draterex.input.State k = default(global::draterex.input.State);
                    global::draterex.Player p = ( (global::draterex.Player) (( (global::haxe.root.Array<object>) (a) )[i] ));
                    // A set bit means the frame holds a State for slot i. A present player whose
                    // bit is clear gets an empty State carrying Leaving instead.
                    if (( ( ( g & ( 1 << i ) ) != 0) != false )) {
                        if (( p != default(global::draterex.Player) )) {
                            k = new global::draterex.input.State();
                            k.read(global::draterex.input.Replay.buffer);
                            p.states.push(k);
                        }
                         else if (global::draterex.core.Debug.warnings) {
                            global::draterex.core.Debug.log("Warning", global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat("Can't read state for empty P", global::haxe.lang.Runtime.toString(( c ))), "."));
                        }
                        
                    }
                     else if (( p != default(global::draterex.Player) )) {
                        k = new global::draterex.input.State();
                        k.events.push(global::draterex.input.StateEvent.Leaving);
                        p.states.push(k);
                    }
                    
                }
                
                // A pending takeover is handled right after this frame's States are pushed, so its
                // events attach to them.
                if (( global::draterex.input.Replay.takeoverState > 0 )) {
                    global::draterex.input.Replay.handleTakeover();
                }
                
            }
             else {
                if (global::draterex.core.Debug.state) {
                    global::draterex.core.Debug.log("State", global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat("frames: ", global::haxe.lang.Runtime.toString(e)), "/"), global::haxe.lang.Runtime.toString(f)));
                }
                
                if (( global::draterex.input.Replay.buffer != default(global::draterex.Buffer) )) {
                    if (global::draterex.core.Debug.state) {
                        global::draterex.core.Debug.log("State", global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat("buffer: ", global::haxe.lang.Runtime.toString((global::draterex.input.Replay.buffer).position)), "/"), global::haxe.lang.Runtime.toString((global::draterex.input.Replay.buffer).length)));
                    }
                    
                }
                 else if (global::draterex.core.Debug.state) {
                    global::draterex.core.Debug.log("State", "no buffer.");
                }
                
                if (global::draterex.core.Debug.state) {
                    global::draterex.core.Debug.log("State", "Replay end.");
                }
                
                global::System.Action g = global::draterex.input.Replay.onComplete;
                if (( g != default(global::System.Action) )) {
                    g();
                }
                
                // isPlaying stays true here; reset is what clears it.
                global::draterex.input.Replay.isReading = false;
                {
                    int i = default(int);
                    global::draterex.Player k = default(global::draterex.Player);
                    global::System.Action<int> l = default(global::System.Action<int>);
                    c = 0;
                    while (( c < b )) {
                        i = c++;
                        k = ( (global::draterex.Player) (( a[i] )) );
                        if (( k != default(global::draterex.Player) )) {
                            // The player owned by this machine is kept, so local play can go on
                            // after the replay ends.
                            if (( k.uid == global::draterex.MP.uid )) {
                                continue;
                            }
                            
                            k.destroy();
                            a[i] = default(global::draterex.Player);
                            l = global::draterex.Player.onChange;
                            if (( l != default(global::System.Action<int>) )) {
                                l(i);
                            }
                            
                        }
                        
                    }
                    
                }
                
            }
            
        }
        
        
        /// <summary>
        /// When a recording has a path, it remembers the end offset, seeks to framesPos to replace
        /// the placeholder with frames, and saves bytes 0 up to that end through savePart. For
        /// example, 120 recorded frames turn the 0 written by record into 120. After that every
        /// flag is cleared, takeoverState returns to 0, the buffer is destroyed and path is
        /// emptied, whether recording or playing.
        /// </summary>
        public static void reset() {
            if (global::draterex.input.Replay.isRecording) {
                if (( global::draterex.input.Replay.path != string.Empty )) {
                    int a = ( (global::draterex.input.Replay.buffer).position );
                    (global::draterex.input.Replay.buffer).position = global::draterex.input.Replay.framesPos;
                    (global::draterex.input.Replay.buffer).writeIntUnsigned(global::draterex.input.Replay.frames);
                    (global::draterex.input.Replay.buffer).savePart(global::draterex.input.Replay.path, 0, a);
                }
                
                global::draterex.input.Replay.isRecording = false;
            }
            
            global::draterex.input.Replay.takeoverState = 0;
            global::draterex.input.Replay.isReading = false;
            global::draterex.input.Replay.isPlaying = false;
            if (( global::draterex.input.Replay.buffer != default(global::draterex.Buffer) )) {
                (global::draterex.input.Replay.buffer).destroy();
                global::draterex.input.Replay.buffer = default(global::draterex.Buffer);
            }
            
            global::draterex.input.Replay.path = string.Empty;
        }
        
        
        /// <summary>
        /// Starts idle: not recording, not playing, with no buffer, an empty path and zeroed
        /// counters.
        /// </summary>
        static Replay() {
            global::draterex.input.Replay.isRecording = false;
            global::draterex.input.Replay.isPlaying = false;
            global::draterex.input.Replay.isReading = false;
            global::draterex.input.Replay.buffer = default(global::draterex.Buffer);
            global::draterex.input.Replay.path = string.Empty;
            global::draterex.input.Replay.viewUID = 0;
            global::draterex.input.Replay.frames = 0;
            global::draterex.input.Replay.framesPos = 0;
            global::draterex.input.Replay.fileDelay = 0;
            global::draterex.input.Replay.postDelay = 0;
            global::draterex.input.Replay.prevPos = 0;
            global::draterex.input.Replay.onComplete = default(global::System.Action);
            global::draterex.input.Replay.onTakeover = default(global::System.Action);
            global::draterex.input.Replay.takeoverState = 0;
        }
    }
    
}
