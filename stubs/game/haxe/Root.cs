// Stand-in for the Haxe C# runtime, not the library.
using System;
using System.Globalization;
using System.Text;
using haxe.lang;

namespace haxe.root
{
	// Haxe's Array: a growable T[]; writing past the end grows it (filling the gap with defaults),
	// reading past the end gives default(T).
	public class Array<T> : HxObject, haxe.root.Array
	{
		public int length;
		public T[] __a;

		public Array() : this(new T[0]) { }
		public Array(T[] native) { __a = native; length = native.Length; }
		public Array(EmptyObject empty) : this() { }

		public static Array<X> ofNative<X>(X[] native) { return new Array<X>(native); }
		public static Array<X> alloc<X>(int size) { return new Array<X>(new X[size]) { length = 0 }; }

		public static Array<T_c_c> __hx_cast<T_c_c>(haxe.root.Array obj)
		{
			if (obj == null || obj is Array<T_c_c>) return (Array<T_c_c>) obj;
			return (Array<T_c_c>) obj.Array_cast<T_c_c>();
		}

		public object Array_cast<T_c>()
		{
			if (this is Array<T_c>) return this;
			var a = new T_c[length];
			for (int i = 0; i < length; i++) a[i] = Runtime.genericCast<T_c>(__a[i]);
			return new Array<T_c>(a);
		}

		void grow(int n)
		{
			if (n <= __a.Length) return;
			int cap = System.Math.Max(n, System.Math.Max(4, __a.Length * 2));
			var na = new T[cap];
			System.Array.Copy(__a, na, length);
			__a = na;
		}

		public T this[int key]
		{
			get { return key < 0 || key >= length ? default(T) : __a[key]; }
			set
			{
				if (key < 0) throw new IndexOutOfRangeException();
				if (key >= length) { grow(key + 1); length = key + 1; }
				__a[key] = value;
			}
		}
		object haxe.root.Array.this[int key]
		{
			get { return this[key]; }
			set { this[key] = Runtime.genericCast<T>(value); }
		}
		public T __get(int idx) { return this[idx]; }
		public T __set(int idx, T v) { return this[idx] = v; }
		public T __unsafe_get(int idx) { return __a[idx]; }
		public T __unsafe_set(int idx, T v) { return __a[idx] = v; }

		public int push(T x) { grow(length + 1); __a[length++] = x; return length; }

		public Null<T> pop()
		{
			if (length == 0) return default(Null<T>);
			var v = __a[--length];
			__a[length] = default(T);
			return new Null<T>(v, true);
		}

		public Null<T> shift()
		{
			if (length == 0) return default(Null<T>);
			var v = __a[0];
			System.Array.Copy(__a, 1, __a, 0, length - 1);
			__a[--length] = default(T);
			return new Null<T>(v, true);
		}

		public void unshift(T x) { insert(0, x); }

		public void insert(int pos, T x)
		{
			if (pos < 0) { pos += length; if (pos < 0) pos = 0; }
			if (pos > length) pos = length;
			grow(length + 1);
			System.Array.Copy(__a, pos, __a, pos + 1, length - pos);
			__a[pos] = x;
			length++;
		}

		void range(ref int pos, ref int len)
		{
			if (pos < 0) { pos += length; if (pos < 0) pos = 0; }
			if (pos > length) pos = length;
			if (len < 0) len = 0;
			if (pos + len > length) len = length - pos;
		}

		public Array<T> splice(int pos, int len)
		{
			range(ref pos, ref len);
			var removed = new T[len];
			System.Array.Copy(__a, pos, removed, 0, len);
			spliceVoid(pos, len);
			return new Array<T>(removed);
		}

		public void spliceVoid(int pos, int len)
		{
			range(ref pos, ref len);
			System.Array.Copy(__a, pos + len, __a, pos, length - pos - len);
			for (int i = length - len; i < length; i++) __a[i] = default(T);
			length -= len;
		}

		public int indexOf(T x) { return indexOf(x, default(Null<int>)); }
		public int indexOf(T x, Null<int> fromIndex)
		{
			int i = fromIndex.hasValue ? fromIndex.value : 0;
			if (i < 0) { i += length; if (i < 0) i = 0; }
			for (; i < length; i++) if (Runtime.eq(__a[i], x)) return i;
			return -1;
		}
		public int lastIndexOf(T x)
		{
			for (int i = length - 1; i >= 0; i--) if (Runtime.eq(__a[i], x)) return i;
			return -1;
		}

		public bool remove(T x)
		{
			int i = indexOf(x);
			if (i < 0) return false;
			spliceVoid(i, 1);
			return true;
		}

		public bool contains(T x) { return indexOf(x) >= 0; }

		public Array<T> copy() { var a = new T[length]; System.Array.Copy(__a, a, length); return new Array<T>(a); }

		public Array<T> concat(Array<T> b)
		{
			var a = new T[length + b.length];
			System.Array.Copy(__a, a, length);
			System.Array.Copy(b.__a, 0, a, length, b.length);
			return new Array<T>(a);
		}

		public Array<T> slice(int pos) { return slice(pos, default(Null<int>)); }
		public Array<T> slice(int pos, Null<int> end)
		{
			int e = end.hasValue ? end.value : length;
			if (pos < 0) { pos += length; if (pos < 0) pos = 0; }
			if (e < 0) e += length;
			if (e > length) e = length;
			int len = e - pos;
			if (len <= 0) return new Array<T>();
			var a = new T[len];
			System.Array.Copy(__a, pos, a, 0, len);
			return new Array<T>(a);
		}

		// A stable merge sort, as Haxe specifies none but its targets keep equal items in order.
		public void sort(Func<T, T, int> f)
		{
			var tmp = new T[length];
			System.Array.Copy(__a, tmp, length);
			var sorted = new System.Collections.Generic.List<T>(tmp);
			for (int w = 1; w < length; w *= 2)
				for (int lo = 0; lo < length - w; lo += 2 * w)
				{
					int mid = lo + w, hi = System.Math.Min(lo + 2 * w, length), i = lo, j = mid, k = lo;
					var src = sorted.ToArray();
					while (i < mid && j < hi) tmp[k++] = f(src[j], src[i]) < 0 ? src[j++] : src[i++];
					while (i < mid) tmp[k++] = src[i++];
					while (j < hi) tmp[k++] = src[j++];
					for (int x = lo; x < hi; x++) sorted[x] = tmp[x];
				}
			sorted.CopyTo(__a, 0);
		}

		public void reverse() { System.Array.Reverse(__a, 0, length); }

		public string join(string sep)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < length; i++) { if (i > 0) sb.Append(sep); sb.Append(Runtime.toString(__a[i])); }
			return sb.ToString();
		}

		public Array<S> map<S>(Func<T, S> f) { var a = new S[length]; for (int i = 0; i < length; i++) a[i] = f(__a[i]); return new Array<S>(a); }
		public Array<T> filter(Func<T, bool> f) { var r = new Array<T>(); for (int i = 0; i < length; i++) if (f(__a[i])) r.push(__a[i]); return r; }

		public object iterator() { return new haxe.root._Array.ArrayIterator<T>(this); }

		public string toString() { return "[" + join(",") + "]"; }
		public override string ToString() { return toString(); }

		public override object __hx_getField(string field, int hash, bool throwErrors, bool isCheck, bool handleProperties)
		{
			if (field == "length") return length;
			return base.__hx_getField(field, hash, throwErrors, isCheck, handleProperties);
		}
	}
}

namespace haxe.root._Array
{
	public class ArrayIterator<T> : HxObject, ArrayIterator
	{
		public Array<T> array;
		public int current;
		public ArrayIterator(Array<T> array) { this.array = array; current = 0; }
		public bool hasNext() { return current < array.length; }
		public T next() { return array[current++]; }
		public object _Array_ArrayIterator_cast<T_c>()
		{
			if (this is ArrayIterator<T_c>) return this;
			return new ArrayIterator<T_c>((Array<T_c>) array.Array_cast<T_c>()) { current = current };
		}
		public override object __hx_invokeField(string field, int hash, haxe.root.Array dynargs)
		{
			if (field == "hasNext") return hasNext();
			if (field == "next") return next();
			return base.__hx_invokeField(field, hash, dynargs);
		}
	}
}

namespace haxe.root
{
	public class Std
	{
		static readonly Random rnd = new Random();
		public static string @string(object s) { return Runtime.toString(s); }
		public static int @int(double x) { return (int) x; }
		public static bool @is(object v, object t)
		{
			var type = t as Type;
			if (v == null || type == null) return false;
			if (type == typeof(int)) return Runtime.isInt(v);
			if (type == typeof(double)) return Runtime.isDouble(v);
			return type.IsInstanceOfType(v);
		}
		public static int random(int x) { return x <= 0 ? 0 : rnd.Next(x); }

		// Haxe's parseInt: leading spaces, a sign, "0x" hex, then as many digits as there are.
		public static Null<int> parseInt(string x)
		{
			if (x == null) return default(Null<int>);
			int i = 0, n = x.Length;
			while (i < n && char.IsWhiteSpace(x[i])) i++;
			bool neg = i < n && x[i] == '-';
			if (i < n && (x[i] == '-' || x[i] == '+')) i++;
			bool hex = i + 1 < n && x[i] == '0' && (x[i + 1] == 'x' || x[i + 1] == 'X');
			if (hex) i += 2;
			long v = 0; int digits = 0;
			for (; i < n; i++, digits++)
			{
				int d = hex ? Uri.IsHexDigit(x[i]) ? Convert.ToInt32(x[i].ToString(), 16) : -1 : x[i] >= '0' && x[i] <= '9' ? x[i] - '0' : -1;
				if (d < 0) break;
				v = v * (hex ? 16 : 10) + d;
			}
			if (digits == 0) return default(Null<int>);
			return new Null<int>(unchecked((int) (neg ? -v : v)), true);
		}

		// Haxe's parseFloat: the longest leading number, NaN if there is none.
		public static double parseFloat(string x)
		{
			if (x == null) return double.NaN;
			x = x.TrimStart();
			for (int len = x.Length; len > 0; len--)
			{
				double d;
				if (char.IsWhiteSpace(x[len - 1])) continue;
				if (double.TryParse(x.Substring(0, len), NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return d;
			}
			return double.NaN;
		}
	}

	public class Sys
	{
		public static double time() { return (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds / 1000.0; }
		public static double cpuTime() { return System.Diagnostics.Stopwatch.GetTimestamp() / (double) System.Diagnostics.Stopwatch.Frequency; }
		public static string getEnv(string s) { return Environment.GetEnvironmentVariable(s); }
		public static void println(object v) { Console.WriteLine(Runtime.toString(v)); }
		public static void print(object v) { Console.Write(Runtime.toString(v)); }
		public static void sleep(double seconds) { System.Threading.Thread.Sleep((int) (seconds * 1000)); }
	}

	public class Math
	{
		static readonly Random rnd = new Random();
		public static readonly double PI = System.Math.PI, NaN = double.NaN;
		public static readonly double POSITIVE_INFINITY = double.PositiveInfinity, NEGATIVE_INFINITY = double.NegativeInfinity;
		public static int round(double v) { return (int) System.Math.Floor(v + 0.5); }
		public static int floor(double v) { return (int) System.Math.Floor(v); }
		public static int ceil(double v) { return (int) System.Math.Ceiling(v); }
		public static double fround(double v) { return System.Math.Floor(v + 0.5); }
		public static double ffloor(double v) { return System.Math.Floor(v); }
		public static double fceil(double v) { return System.Math.Ceiling(v); }
		public static double abs(double v) { return System.Math.Abs(v); }
		public static double min(double a, double b) { return double.IsNaN(a) || double.IsNaN(b) ? double.NaN : System.Math.Min(a, b); }
		public static double max(double a, double b) { return double.IsNaN(a) || double.IsNaN(b) ? double.NaN : System.Math.Max(a, b); }
		public static double random() { return rnd.NextDouble(); }
		public static double sqrt(double v) { return System.Math.Sqrt(v); }
		public static double pow(double v, double e) { return System.Math.Pow(v, e); }
		public static double exp(double v) { return System.Math.Exp(v); }
		public static double log(double v) { return System.Math.Log(v); }
		public static double sin(double v) { return System.Math.Sin(v); }
		public static double cos(double v) { return System.Math.Cos(v); }
		public static double tan(double v) { return System.Math.Tan(v); }
		public static double atan2(double y, double x) { return System.Math.Atan2(y, x); }
		public static bool isNaN(double v) { return double.IsNaN(v); }
		public static bool isFinite(double v) { return !double.IsNaN(v) && !double.IsInfinity(v); }
	}

	public class StringTools
	{
		public static string hex(int n) { return hex(n, default(Null<int>)); }
		public static string hex(int n, Null<int> digits)
		{
			var s = ((uint) n).ToString("X");
			if (digits.hasValue) while (s.Length < digits.value) s = "0" + s;
			return s;
		}
		public static string lpad(string s, string c, int l) { if (c.Length <= 0) return s; while (s.Length < l) s = c + s; return s; }
		public static string rpad(string s, string c, int l) { if (c.Length <= 0) return s; while (s.Length < l) s = s + c; return s; }
		/// <summary>
		/// .NET Trim removes every Unicode white-space character, such as a non-breaking space,
		/// while Haxe's trim removes only the codes 9 to 13 and 32.
		/// </summary>
		public static string trim(string s) { return s.Trim(); }
		public static bool startsWith(string s, string start) { return s.StartsWith(start, StringComparison.Ordinal); }
		public static bool endsWith(string s, string end) { return s.EndsWith(end, StringComparison.Ordinal); }
		/// <summary>
		/// An empty sub returns s unchanged here, whereas Haxe inserts by between each pair of
		/// characters, so replace("abc", "", "-") gives "a-b-c" there.
		/// </summary>
		public static string replace(string s, string sub, string by) { return sub.Length == 0 ? s : s.Replace(sub, by); }
	}

	public class Date
	{
		public DateTime date;
		public Date(DateTime native) { date = native; }
		public Date(int year, int month, int day, int hour, int min, int sec) { date = new DateTime(year, month + 1, day, hour, min, sec, DateTimeKind.Local); }
		public static Date now() { return new Date(DateTime.Now); }
		public int getFullYear() { return date.Year; }
		public int getMonth() { return date.Month - 1; }
		public int getDate() { return date.Day; }
		public int getDay() { return (int) date.DayOfWeek; }
		public int getHours() { return date.Hour; }
		public int getMinutes() { return date.Minute; }
		public int getSeconds() { return date.Second; }
		public double getTime() { return (date.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds; }
		public override string ToString() { return date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }
	}
}
