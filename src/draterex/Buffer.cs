/*
 * Reads and writes a flat byte array through one cursor, position: writes call need, which grows
 * the array, while reads call check, which throws instead. All multi-byte values go through
 * writeIntSigned/readIntSigned, so longs, doubles, floats and Fixed32 share one little-endian
 * layout. Objects are a type-name string followed by a JSON string.
 */
using System;
using System.IO;
using System.Text;

namespace draterex
{
	/// <summary>
	/// Byte buffer for packets, states and replays: little-endian values at position, strings
	/// NUL-terminated UTF-8. length is the allocated size; writes past it grow the buffer.
	/// </summary>
	public class Buffer
	{
		public byte[] b;
		public int length;
		public int position;

		public Buffer() : this(64) { }

		public Buffer(int size)
		{
			// A negative size gives an empty array instead of an exception.
			b = new byte[size < 0 ? 0 : size];
			length = b.Length;
			position = 0;
		}

		/// <summary>
		/// The array only ever grows, but length always becomes size, so shrinking just hides the
		/// bytes past it; position is clamped so it never exceeds length.
		/// </summary>
		public void resize(int size)
		{
			if (size > b.Length)
				Array.Resize(ref b, size);
			length = size;
			if (position > length)
				position = length;
		}

		void need(int n)
		{
			int end = position + n;
			// Grows to at least double the length so small writes do not resize each time: at
			// length 64 and position 62, a four-byte write resizes to max(66, 128) = 128.
			if (end > length)
				resize(Math.Max(end, length * 2));
		}

		void check(int n)
		{
			// Reads never grow the buffer; reading past length throws with both the end needed and
			// the length.
			if (position + n > length)
				throw new EndOfStreamException("Buffer read past end (" + (position + n) + " > " + length + ")");
		}

		public void destroy()
		{
			position = 0;
		}

		public void rewind()
		{
			position = 0;
		}

		/// <summary>Copies len bytes of src from srcPos to dstPos here; position is untouched.</summary>
		public void blit(int dstPos, Buffer src, int srcPos, int len)
		{
			// Only the destination is grown to fit; a source range outside src.b makes Array.Copy
			// throw.
			if (dstPos + len > length)
				resize(dstPos + len);
			Array.Copy(src.b, srcPos, b, dstPos, len);
		}

		public void copyFrom(int dstPos, Buffer src, int srcPos, int len)
		{
			blit(dstPos, src, srcPos, len);
		}

		public void savePart(string path, int offset, int len)
		{
			using (var f = File.Create(path))
				f.Write(b, offset, len);
		}

		public static Buffer load(string path)
		{
			byte[] data = File.ReadAllBytes(path);
			// The new buffer's length equals the file size and position starts at 0, ready to
			// read.
			var buf = new Buffer(data.Length);
			Array.Copy(data, buf.b, data.Length);
			return buf;
		}

		public void writeByteUnsigned(int v) { need(1); b[position++] = (byte) v; }
		public void writeByteSigned(int v) { writeByteUnsigned(v); }
		public void writeByte(int v) { writeByteUnsigned(v); }
		public int readByteUnsigned() { check(1); return b[position++]; }
		/// <summary>
		/// The sbyte cast sign-extends: a stored 200 reads back as -56.
		/// </summary>
		public int readByteSigned() { check(1); return (sbyte) b[position++]; }
		public int readByte() { return readByteUnsigned(); }

		/// <summary>
		/// Only the low 16 bits are kept, low byte first: 0x12345 writes 0x45, then 0x23.
		/// </summary>
		public void writeShortUnsigned(int v) { need(2); b[position++] = (byte) v; b[position++] = (byte) (v >> 8); }
		public void writeShortSigned(int v) { writeShortUnsigned(v); }
		public int readShortUnsigned() { check(2); int v = b[position] | b[position + 1] << 8; position += 2; return v; }
		public int readShortSigned() { return (short) readShortUnsigned(); }

		public void writeIntSigned(int v)
		{
			need(4);
			b[position++] = (byte) v; b[position++] = (byte) (v >> 8);
			b[position++] = (byte) (v >> 16); b[position++] = (byte) (v >> 24);
		}
		public void writeIntUnsigned(int v) { writeIntSigned(v); }
		public void writeInt(int v) { writeIntSigned(v); }
		public int readIntSigned()
		{
			check(4);
			int v = b[position] | b[position + 1] << 8 | b[position + 2] << 16 | b[position + 3] << 24;
			position += 4;
			return v;
		}
		public int readIntUnsigned() { return readIntSigned(); }
		public int readInt() { return readIntSigned(); }

		/// <summary>Overwrites an int at pos (a placeholder written earlier) without moving position.</summary>
		public void writeIntAt(int v, int pos)
		{
			int save = position;
			position = pos;
			writeIntSigned(v);
			// Position returns to where it was unless the overwritten int ends past it: with
			// position 10 and pos 8, the write ends at 12, so position becomes 12.
			position = Math.Max(save, position);
		}

		public void writeBool(bool v) { writeByteUnsigned(v ? 1 : 0); }
		public bool readBool() { return readByteUnsigned() != 0; }

		public void writeNumber(double v) { writeLong(BitConverter.DoubleToInt64Bits(v)); }
		public double readNumber() { return BitConverter.Int64BitsToDouble(readLong()); }

		void writeLong(long v) { writeIntSigned((int) v); writeIntSigned((int) (v >> 32)); }
		/// <summary>
		/// The low half goes through uint so that a negative low int such as 0xFFFFFFFF is not
		/// sign-extended over the high half.
		/// </summary>
		long readLong() { long lo = (uint) readIntSigned(); return lo | (long) readIntSigned() << 32; }

		void writeFloat(float v) { writeIntSigned(BitConverter.SingleToInt32Bits(v)); }
		float readFloat() { return BitConverter.Int32BitsToSingle(readIntSigned()); }

		/// <summary>Writes the characters as UTF-8 without a terminator.</summary>
		public void writeChars(string s)
		{
			// A null string writes no bytes, so writeString(null) stores only the terminator.
			byte[] data = Encoding.UTF8.GetBytes(s ?? string.Empty);
			need(data.Length);
			Array.Copy(data, 0, b, position, data.Length);
			position += data.Length;
		}

		public void writeString(string s)
		{
			writeChars(s);
			writeByteUnsigned(0);
		}

		/// <summary>Reads up to a NUL (or the end) and skips the NUL.</summary>
		public string readString()
		{
			int start = position;
			// Without a NUL the string runs to length and position stops at length.
			while (position < length && b[position] != 0)
				position++;
			string s = Encoding.UTF8.GetString(b, start, position - start);
			if (position < length)
				position++;
			return s;
		}

		/// <summary>Appends the first len bytes of src, whatever src's position.</summary>
		public void writeBuffer(Buffer src, int len)
		{
			need(len);
			Array.Copy(src.b, 0, b, position, len);
			position += len;
		}

		/// <summary>Reads len bytes into dst at offset.</summary>
		public void readBuffer(Buffer dst, int offset, int len)
		{
			check(len);
			dst.blit(offset, this, position, len);
			position += len;
		}

		public void writeVector3(UnityEngine.Vector3 v) { writeFloat(v.x); writeFloat(v.y); writeFloat(v.z); }
		public UnityEngine.Vector3 readVector3() { float x = readFloat(), y = readFloat(); return new UnityEngine.Vector3(x, y, readFloat()); }

		/// <summary>Whole units, rounded: the compact form of a position.</summary>
		public void writeIntVector3(UnityEngine.Vector3 v)
		{
			// Math.Round rounds halves to even, so 2.5 is stored as 2 and 3.5 as 4.
			writeIntSigned((int) Math.Round(v.x)); writeIntSigned((int) Math.Round(v.y)); writeIntSigned((int) Math.Round(v.z));
		}
		public UnityEngine.Vector3 readIntVector3() { int x = readIntSigned(), y = readIntSigned(); return new UnityEngine.Vector3(x, y, readIntSigned()); }

		/// <summary>
		/// Fixed32 is stored as its raw 64-bit value, so it comes back exactly.
		/// </summary>
		public void writeFixed32(Fixed32 v) { writeLong(v.RawValue); }
		public Fixed32 readFixed32() { return Fixed32.FromRaw(readLong()); }

		public void writeFixedVector2(FixedVector2 v) { writeFixed32(v.x); writeFixed32(v.y); }
		public FixedVector2 readFixedVector2() { Fixed32 x = readFixed32(); return new FixedVector2(x, readFixed32()); }

		public void writeMsgType(NetMsgType t) { writeByteUnsigned((int) t); }
		public NetMsgType readMsgType() { return (NetMsgType) readByteUnsigned(); }

		public void writePlayerId(int id) { writeByteUnsigned(id); }
		public int readPlayerId() { return readByteUnsigned(); }

		/// <summary>An object as its type name and engine JSON; only types of this game are read back.</summary>
		public void writeObject(object o)
		{
			writeString(o == null ? string.Empty : o.GetType().FullName);
			writeString(o == null ? string.Empty : UnityEngine.JsonUtility.ToJson(o));
		}

		public object readObject()
		{
			string typeName = readString();
			string json = readString();
			// An empty type name (from a null object), or one not found in the assembly that holds
			// Buffer, gives null; both strings are read either way, so position ends after the
			// object.
			Type type = typeName.Length == 0 ? null : typeof(Buffer).Assembly.GetType(typeName);
			return type == null ? null : UnityEngine.JsonUtility.FromJson(json, type);
		}
	}
}
