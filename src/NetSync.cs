/*
 * Captures a per-frame snapshot of simulation state into a draterex Buffer and keeps recent
 * snapshots so they can be written to disk when peers disagree. Each Handle* routine has two modes
 * chosen by sb. With sb null it writes live scene data into the buffer; with sb set it reads the
 * same bytes back in the same order and formats text, so the write and read paths must stay in
 * step. Hash records the current frame and rotates the history array, which Init sizes and
 * OnDelayChange resizes. Dump saves the snapshots at the current delay and the one before it,
 * along with a screenshot and the RNG log.
 */
using System.Text;
using System.IO;

using draterex;

// Records per-frame game state so desyncs can be detected and dumped.
public class NetSync
{
    /// <summary>
    /// In read mode component handlers receive null for the component, because only the buffer is
    /// consulted then.
    /// </summary>
    private delegate void HandleCompFn<T>(Buffer buf, StringBuilder sb, T q);
    /// <summary>
    /// Tag handlers return whether they recorded the object, and HandleTag counts these returns.
    /// </summary>
    private delegate bool HandleTagFn(Buffer buf, StringBuilder sb, UnityEngine.GameObject obj);

    // Circular Buffer
    // whatever you store can be retrieved up to DELAY frames later
    // entering index 0 effectively clears the data on index DELAY + 1
    static Buffer[] buffers;

    /// <summary>
    /// Subfolder name under desyncs/ used by Dump.
    /// </summary>
    public static string Prefix = "Desync";

    // true to suppress detailed logging
    static bool Minimal;

    /// <summary>
    /// Uses the local slot's seed as reference, or the first active slot's when there is no local
    /// one. It then sets bit i for each of slots 0 to 3 that is active with a different seed, so if
    /// only slot 2 differs the result is 4. It returns 0 outside an active flow.
    /// </summary>
    public static int DesyncFlags
    {
        get {
            int flags = 0;

            if (draterex.Flow.isActive) {
                int id;

                id = Slot.findLocal();
                if (id < 0) {
                    id = Slot.findActive();
                }

                int seed = Slot.getSeed(id);
                for (int i = 0; i < 4; i++) {
                    if (draterex.Slot.isActive(i) && draterex.Slot.getSeed(i) != seed) {
                        flags |= (1 << (i & 0x1F));
                    }
                }
            }

            return flags;
        }
    }

    /// <summary>
    /// Assumes the current length is d0 + 2 and leaves it at d1 + 2. Growing prepends extra copies
    /// of the newest snapshot ahead of the existing ones, so d0 = 2, d1 = 4 turns 4 slots into 6
    /// with two duplicates of slot 0 in front. Shrinking or an unchanged delay keeps the entries
    /// starting at old index -extra, so d0 = 3, d1 = 1 keeps old slots 2, 3 and 4.
    /// </summary>
    public static void OnDelayChange(int d0, int d1)
    {
        // we need to insert or remove *multiple* buffers at a time
        int extra = d1 - d0;
        int extraSize = buffers.Length;
        if (extra > 0) {
            Buffer[] newBuffers = new Buffer[d1 + 2];
            Buffer fillBuf = buffers[0];
            for (int i = 0; i < extra; i++) {
                Buffer buf = new Buffer(fillBuf.length);
                // Each duplicate is a separate Buffer object, because Hash later overwrites slots
                // in place.
                buf.copyFrom(0, fillBuf, 0, fillBuf.position);
                buf.position = fillBuf.position;
                newBuffers[i] = buf;
            }
            for (int i = 0; i < buffers.Length; i++) {
                newBuffers[i + extra] = buffers[i];
            }
            buffers = newBuffers;
        } else {
            Buffer[] newBuffers = new Buffer[(d1 + 2)];
            for (int i = 0; i < (d1 + 2); i++) {
                newBuffers[i] = buffers[i - extra];
            }
            buffers = newBuffers;
        }
    }

    public static void Init(int num)
    {
        buffers = new Buffer[num + 2]; // 0 -> num + 1
        for (int i = 0; i < buffers.Length; i++) {
            // Starts with capacity 16; Hash grows a slot when a snapshot is larger.
            buffers[i] = new Buffer(16);
        }
    }

    static void HandleInput(Buffer buf, StringBuilder sb)
    {
        if (sb != null) {
            var len = buf.readByte();
            for (int i = 0; i < len; i++) {
                var id = buf.readByte();
                // Values were stored as hundredths, so 0.456 is written as 46 and reads back as
                // 0.46.
                var a1 = buf.readInt() / 100.0f;
                var a2 = buf.readInt() / 100.0f;
                var a3 = buf.readInt() / 100.0f;
                var a4 = buf.readInt() / 100.0f;
                var a5 = buf.readInt() / 100.0f;
                var a6 = buf.readInt() / 100.0f;
                // Slot ids are printed 1-based.
                sb.AppendFormat("P{0}: Move({1}, {2}) Aim({3}, {4}) Mouse({5}, {6})\n", id+1, NetTools.ToFixed(a1), NetTools.ToFixed(a2), NetTools.ToFixed(a3), NetTools.ToFixed(a4), NetTools.ToFixed(a5), NetTools.ToFixed(a6));
            }
        } else {
            // Write mode records the active count, then for each active slot its id and six axis
            // or position values scaled by 100 and rounded.
            var len = draterex.Slot.countActive();
            buf.writeByte(len);
            for (int i = 0; i < len; i++) {
                var id = draterex.Slot.findActive(i);
                buf.writeByte(id);
                buf.writeInt(UnityEngine.Mathf.RoundToInt((float)draterex.input.Axis.current(id, "Move Horizontal") * 100));
                buf.writeInt(UnityEngine.Mathf.RoundToInt((float)draterex.input.Axis.current(id, "Move Vertical") * 100));
                buf.writeInt(UnityEngine.Mathf.RoundToInt((float)draterex.input.Axis.current(id, "Aim Horizontal") * 100));
                buf.writeInt(UnityEngine.Mathf.RoundToInt((float)draterex.input.Axis.current(id, "Aim Vertical") * 100));
                buf.writeInt(UnityEngine.Mathf.RoundToInt((float)draterex.input.Position.current(id, "Mouse X") * 100));
                buf.writeInt(UnityEngine.Mathf.RoundToInt((float)draterex.input.Position.current(id, "Mouse Y") * 100));
            }
        }
    }

    /// <summary>
    /// Writes a presence flag before the component's data so the reader knows whether to call func.
    /// Returns true when data followed the flag.
    /// </summary>
    static bool HandleComp<T>(Buffer buf, StringBuilder sb, UnityEngine.GameObject obj, HandleCompFn<T> func)
    where T : UnityEngine.Component
    {
        if (sb != null) {
            if (buf.readBool()) {
                func(buf, sb, null);
                return true;
            }
        } else {
            var component = obj.GetComponent<T>();
            if (component != null) {
                buf.writeBool(true);
                func(buf, null, component);
                return true;
            } else
                buf.writeBool(false);
        }
        return false;
    }

    static void HandleTag(Buffer buf, StringBuilder sb, string tag, HandleTagFn fn)
    {
        if (sb != null) {
            // This is the count that write mode patched in, telling how many objects follow.
            var idx = buf.readInt();
            for (int i = 0; i < idx; i++) {
                if (fn(buf, sb, null)) {
                    // Each recorded object ends its text line here.
                    sb.AppendLine();
                }
            }
        } else {
            // Remembers where the count goes and writes a zero placeholder. It then overwrites
            // that with the number of objects the handler accepted, because skipped objects write
            // nothing.
            var posCount = buf.position;
            var count = 0;
            buf.writeInt(0); // placeholder
            foreach (UnityEngine.GameObject obj in UnityEngine.GameObject.FindGameObjectsWithTag(tag))
            {
                if (fn(buf, null, obj)) {
                    count++;
                }
            }
            buf.writeIntAt(count, posCount);
        }
    }

    static void HandleHealth(Buffer buf, StringBuilder sb, Health hp)
    {
        if (sb != null) {
            sb.AppendFormat(" ({0}/{1} hp)", buf.readInt(), buf.readInt());
        } else {
            buf.writeInt(hp.health);
            buf.writeInt(hp.maxHealth);
        }
    }

    static void HandleRigidBody(Buffer buf, StringBuilder sb, Rigidbody2DExtended rb)
    {
        if (sb != null) {
            sb.AppendFormat(" vel{0}", buf.readFixedVector2());
        } else {
            buf.writeFixedVector2(rb.Velocity);
        }
    }

    static void HandlePhys2dSharedData(Buffer buf, StringBuilder sb, Phys2dSharedData sd)
    {
        if (sb != null) {
            // The read side takes the facing flag first, matching the write order, then prints the
            // signed speeds that follow it.
            var facingLeft = buf.readBool();
            sb.AppendFormat(" vel {0} facing {1}", buf.readFixedVector2(), facingLeft ? "left" : "right");
        } else {
            buf.writeBool(sd.IsFacingLeft);
            // Speed magnitudes are scaled by 100 and given a sign from the flags. Horizontal is +1
            // moving right, -1 moving left, and 0 for both or neither. Vertical is -1 falling, +1
            // in air otherwise, and 0 when neither applies.
            var sign = (sd.isMovingRight ? 1 : 0) - (sd.isMovingLeft ? 1 : 0);
            buf.writeFixed32(FixedMath.Abs(sd.horizontalSpeed * 100) * sign);
            sign = sd.IsFalling ? -1 : (sd.IsInAir ? 1 : 0);
            buf.writeFixed32(FixedMath.Abs(sd.verticalSpeed * 100) * sign);
        }
    }

    static void HandleAnimator(Buffer buf, StringBuilder sb, UnityEngine.Animator q)
    {
        if (sb != null) {
            // The animator time goes on its own tab-indented line under the object.
            sb.AppendLine();
            sb.AppendFormat("\tAnimator: {0}s", buf.readNumber());
        } else {
            buf.writeNumber(NetTools.GetCurrentTime(q));
        }
    }

    static void HandleStateMachine(Buffer buf, StringBuilder sb, StateMachine q)
    { 
        if (sb != null) {
            sb.AppendLine();
            sb.AppendFormat("\tCurrent state: {0}", buf.readString());
        } else {
            buf.writeString(q.CurrentStateName);
        }
    }

    /// <summary>
    /// In order, writes or reads the name, Health, position, z rotation, Rigidbody2DExtended and
    /// Phys2dSharedData; HandleGenPost then adds Animator and StateMachine.
    /// </summary>
    static void HandleGenPre(Buffer buf, StringBuilder sb, UnityEngine.GameObject obj)
    {
        if (sb != null) {
            sb.AppendFormat("\"{0}\"", buf.readString());
        } else {
            buf.writeString(obj.name);
        }
        HandleComp<Health>(buf, sb, obj, HandleHealth);
        if (sb != null) {
            // Minimal must match between writing and reading, because integer vectors and full
            // vectors have different layouts.
            UnityEngine.Vector3 pos = (Minimal) ? buf.readIntVector3() : buf.readVector3();
            sb.AppendFormat(" at {0}", NetTools.ToFixed(pos));
            var rot = buf.readNumber();
            // A zero rotation is still stored but left out of the text.
            if (rot != 0) {
                sb.AppendFormat(" rot({0})", NetTools.ToFixed(rot));
            }
        } else {
            UnityEngine.Vector3 pos = obj.transform.position;
            if (Minimal) {
                buf.writeIntVector3(pos);
            } else {
                buf.writeVector3(pos);
            }
            buf.writeNumber(obj.transform.eulerAngles.z);
        }
        HandleComp<Rigidbody2DExtended>(buf, sb, obj, HandleRigidBody);
        HandleComp<Phys2dSharedData>(buf, sb, obj, HandlePhys2dSharedData);
    }
    
    static void HandleGenPost(Buffer buf, StringBuilder sb, UnityEngine.GameObject obj)
    {
        HandleComp<UnityEngine.Animator>(buf, sb, obj, HandleAnimator);
        HandleComp<StateMachine>(buf, sb, obj, HandleStateMachine);
    }

    static bool HandlePlayer(Buffer buf, StringBuilder sb, UnityEngine.GameObject obj)
    {       
        // the backpack is spawned 3 frames behind on the last player
        if (sb == null)
            if (obj.name == "Backpack(Clone)")
                return false;
        // Read mode has no object to filter, so it relies on the count having already excluded
        // skipped objects.
        HandleGenPre(buf, sb, obj);
        HandleGenPost(buf, sb, obj);
        return true;
    }

    static bool HandleGeneral(Buffer buf, StringBuilder sb, UnityEngine.GameObject obj)
    {
        HandleGenPre(buf, sb, obj);
        HandleGenPost(buf, sb, obj);
        return true;
    }

    private static void HandleState(Buffer buf, StringBuilder sb)
    {
        // RNG first, so minimal writing still has it
        if (sb != null) {
            // Printed as eight hex digits.
            sb.AppendFormat("RNG seed: {0}\n", buf.readInt().ToString("x8"));
        } else {
            buf.writeInt(NetRandom.seed);
        }

        // don't write anything past this for local sessions
        if (!NetPlayer.UseNet) {
            if (sb != null) {
                sb.Append("[logging disabled - local session]\n");
            }
            return;
        }

        // Minimal comes from NetControllerImpl.Instance.ReleaseDumps at call time, for writing and
        // reading alike.
        Minimal = false;
        if (!NetControllerImpl.Instance.ReleaseDumps) {
            Minimal = true;
        }

        if (Minimal && sb != null) {
            sb.Append("[minimal logging - store build]\n");
        }
        // Minimal snapshots stop after input and players; full ones add enemies, projectiles and
        // BeamIn objects.
        HandleInput(buf, sb);
        HandleTag(buf, sb, "Player", HandlePlayer);
        if (Minimal)
            return;
        HandleTag(buf, sb, "Enemy", HandleGeneral);
        HandleTag(buf, sb, "Projectile", HandleGeneral);
        HandleTag(buf, sb, "BeamIn", HandleGeneral);
    }

    static void Write(Buffer buf)
    {
        HandleState(buf, null);
    }

    static string Read(Buffer buf)
    {
        var sb = new StringBuilder();
        // Parses from the start and then restores the position, so a buffer still being appended
        // to keeps its write offset.
        var originalPos = buf.position;
        buf.position = 0;
        HandleState(buf, sb);
        buf.position = originalPos;
        return sb.ToString();
    }

    public static void Hash(Buffer buf)
    {
        // Appends the frame's state at buf's current position, then copies buf from 0 up to that
        // position into the recycled slot.
        Write(buf);

        int count = buffers.Length;
        // so the last one can just become the first one - cool.
        Buffer old = buffers[count - 1];
        // Shifts each slot one step older, so the previously oldest object is reused at index 0
        // and overwritten.
        while (--count > 0) {
            // move to the next
            buffers[count] = buffers[count - 1];
        }
        buffers[0] = old;

        var pos = buf.position;
        // Grows the reused slot only when it is too small; its capacity is never shrunk here.
        if (old.length < pos) {
            old.resize(pos);
        }

        old.copyFrom(0, buf, 0, pos);
        old.position = pos;
    }

    public static string Dump(string suffix = null)
    {
        // Files go under persistentDataPath/desyncs/Prefix, and the folder is created on first
        // use.
        string dir = UnityEngine.Application.persistentDataPath + "/desyncs/" + Prefix;
        UnityEngine.Debug.Log(dir);
        if (!Directory.Exists(dir)) {
            Directory.CreateDirectory(dir);
        }
        // The base name is the frame number padded to five digits plus the 1-based local slot, so
        // frame 123 on slot 0 gives "00123 P1".
        var fn = MP.currentFrame.ToString().PadLeft(5, '0') 
            + " P" + (Slot.findLocal() + 1);

        if(suffix != null)         
            fn += " " + suffix;

        UnityEngine.Application.CaptureScreenshot(dir + "/" + fn + ".png");

        // Slot Status.delay holds the snapshot from delay Hash calls back. The next slot holds the
        // frame before it, dumped as .prev for comparison.
        Buffer cur = buffers[Status.delay];
        Buffer prev = buffers[Status.delay + 1];
        cur.savePart(dir + "/" + fn + ".bin", 0, cur.position);

        File.WriteAllText(dir + "/" + fn + ".dump", Read(cur));
        File.WriteAllText(dir + "/" + fn + ".prev.dump", Read(prev));

        var sb = new StringWriter();
        // Writes every pending RNG log message, then clears the list so the next dump starts
        // empty.
        foreach (string msg in NetRandom.LogList)
        {
            sb.WriteLine(msg);
        }
        NetRandom.LogList.Clear();
        File.WriteAllText(dir + "/" + fn + ".log", sb.ToString());

        // Returns the base name shared by the .png, .bin, .dump, .prev.dump and .log files.
        return fn;
    }
}
