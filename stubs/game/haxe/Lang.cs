// Stand-in for the Haxe C# runtime, not the library.
using System;
using System.Globalization;
using System.Reflection;

namespace HaxeRuntime { internal static class Marker { } }

namespace haxe.lang
{
	public interface IGenericObject { }

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
	public class GenericInterfaceAttribute : Attribute
	{
		public Type generic;
		public GenericInterfaceAttribute(Type generic) { this.generic = generic; }
	}

	public class HxObject : IHxObject
	{
		public HxObject() { }
		public HxObject(EmptyObject empty) { }

		const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.IgnoreCase;

		public virtual bool __hx_deleteField(string field, int hash) { return false; }

		public virtual object __hx_lookupField(string field, int hash, bool throwErrors, bool isCheck)
		{
			if (isCheck) return Runtime.undefined;
			if (throwErrors) throw HaxeException.wrap("Field not found: " + field);
			return null;
		}
		public virtual double __hx_lookupField_f(string field, int hash, bool throwErrors)
		{
			if (throwErrors) throw HaxeException.wrap("Field not found or incompatible field: " + field);
			return 0.0;
		}
		public virtual object __hx_lookupSetField(string field, int hash, object value) { throw HaxeException.wrap("Cannot create field " + field); }
		public virtual double __hx_lookupSetField_f(string field, int hash, double value) { throw HaxeException.wrap("Cannot create field " + field); }

		// Fields the generated overrides do not list are found by reflection.
		public virtual object __hx_setField(string field, int hash, object value, bool handleProperties)
		{
			var f = GetType().GetField(field, All);
			if (f != null) { f.SetValue(f.IsStatic ? null : this, Runtime.convert(value, f.FieldType)); return value; }
			var p = GetType().GetProperty(field, All);
			if (p != null && p.CanWrite) { p.SetValue(this, Runtime.convert(value, p.PropertyType)); return value; }
			return __hx_lookupSetField(field, hash, value);
		}
		public virtual double __hx_setField_f(string field, int hash, double value, bool handleProperties)
		{
			__hx_setField(field, hash, value, handleProperties);
			return value;
		}
		public virtual object __hx_getField(string field, int hash, bool throwErrors, bool isCheck, bool handleProperties)
		{
			var f = GetType().GetField(field, All);
			if (f != null) return f.GetValue(f.IsStatic ? null : this);
			var p = GetType().GetProperty(field, All);
			if (p != null && p.CanRead && p.GetIndexParameters().Length == 0) return p.GetValue(this);
			if (GetType().GetMethod(field, All) != null) return new Closure(this, field, hash);
			return __hx_lookupField(field, hash, throwErrors, isCheck);
		}
		public virtual double __hx_getField_f(string field, int hash, bool throwErrors, bool handleProperties)
		{
			return Runtime.toDouble(__hx_getField(field, hash, throwErrors, false, handleProperties));
		}
		public virtual object __hx_invokeField(string field, int hash, haxe.root.Array dynargs)
		{
			return Runtime.invokeMethod(this, GetType(), field, Runtime.toArgs(dynargs));
		}
		public virtual void __hx_getFields(haxe.root.Array<object> baseArr) { }
	}

	public class ParamEnum
	{
		public readonly int index;
		public readonly object[] @params;
		public ParamEnum(int index, object[] @params) { this.index = index; this.@params = @params; }
		/// <summary>
		/// Unless a subclass overrides it, the tag is the index as text, so index 2 gives "2" and
		/// toString gives "2(...)", where Haxe enum values report their constructor's name.
		/// </summary>
		public virtual string getTag() { return index.ToString(); }
		public virtual haxe.root.Array<object> getParams() { return @params == null ? new haxe.root.Array<object>() : new haxe.root.Array<object>((object[]) @params.Clone()); }
		public virtual string toString()
		{
			if (@params == null || @params.Length == 0) return getTag();
			var s = getTag() + "(";
			for (int i = 0; i < @params.Length; i++) s += (i > 0 ? "," : "") + Runtime.toString(@params[i]);
			return s + ")";
		}
		public override string ToString() { return toString(); }
		public override bool Equals(object obj)
		{
			var o = obj as ParamEnum;
			if (o == null || o.GetType() != GetType() || o.index != index) return false;
			int n = @params == null ? 0 : @params.Length, m = o.@params == null ? 0 : o.@params.Length;
			if (n != m) return false;
			for (int i = 0; i < n; i++) if (!Runtime.eq(@params[i], o.@params[i])) return false;
			return true;
		}
		public override int GetHashCode() { return index; }
	}

	// Haxe functions: each arity comes as an _o (object result) and an _f (double result) call, and
	// each argument as a (double, object) pair where the object is Runtime.undefined for a number.
	public abstract class Function
	{
		public readonly int arity, type;
		protected Function(int arity, int type) { this.arity = arity; this.type = type; }
		public abstract object __hx_invokeDynamic(object[] args);
		static object A(double f, object o) { return o == Runtime.undefined ? (object) f : o; }
		/// <summary>
		/// Calls are defined here only for up to three arguments, while the Haxe C# runtime also
		/// has invoke methods for larger arities.
		/// </summary>
		public virtual object __hx_invoke0_o() { return __hx_invokeDynamic(new object[0]); }
		public virtual double __hx_invoke0_f() { return Runtime.toDouble(__hx_invoke0_o()); }
		public virtual object __hx_invoke1_o(double f1, object o1) { return __hx_invokeDynamic(new[] { A(f1, o1) }); }
		public virtual double __hx_invoke1_f(double f1, object o1) { return Runtime.toDouble(__hx_invoke1_o(f1, o1)); }
		public virtual object __hx_invoke2_o(double f1, object o1, double f2, object o2) { return __hx_invokeDynamic(new[] { A(f1, o1), A(f2, o2) }); }
		public virtual double __hx_invoke2_f(double f1, object o1, double f2, object o2) { return Runtime.toDouble(__hx_invoke2_o(f1, o1, f2, o2)); }
		public virtual object __hx_invoke3_o(double f1, object o1, double f2, object o2, double f3, object o3) { return __hx_invokeDynamic(new[] { A(f1, o1), A(f2, o2), A(f3, o3) }); }
		public virtual double __hx_invoke3_f(double f1, object o1, double f2, object o2, double f3, object o3) { return Runtime.toDouble(__hx_invoke3_o(f1, o1, f2, o2, f3, o3)); }
	}

	// A bound method: obj (or a Type, for a static method) and its field name.
	public class Closure : Function
	{
		public object obj;
		public string field;
		public int hash;
		public Closure(object obj, string field, int hash) : base(-1, -1) { this.obj = obj; this.field = field; this.hash = hash; }
		public override object __hx_invokeDynamic(object[] args) { return Runtime.callField(obj, field, hash, new haxe.root.Array<object>(args)); }
		public override bool Equals(object o)
		{
			var c = o as Closure;
			return c != null && ReferenceEquals(c.obj, obj) && c.field == field;
		}
		public override int GetHashCode() { return hash; }
	}

	public struct Null<T>
	{
		public readonly T value;
		public readonly bool hasValue;
		public Null(T v, bool hasValue)
		{
			if (hasValue && v == null) hasValue = false;
			this.value = v;
			this.hasValue = hasValue;
		}
		public static Null<D> ofDynamic<D>(object obj)
		{
			if (obj == null || obj == Runtime.undefined) return new Null<D>(default(D), false);
			return new Null<D>(Runtime.genericCast<D>(obj), true);
		}
		public static implicit operator Null<T>(T v) { return new Null<T>(v, true); }
		public static implicit operator Null<T>(NullValue v) { return new Null<T>(default(T), false); }
		public object toDynamic() { return hasValue ? (object) value : null; }
		public override string ToString() { return hasValue ? Runtime.toString(value) : "null"; }
	}
	public sealed class NullValue { NullValue() { } }

	public class HaxeException : Exception
	{
		public object obj;
		public HaxeException(object obj) : base(Runtime.toString(obj)) { this.obj = obj; }
		public object getObject() { return obj; }
		public override string ToString() { return Message; }
		public static Exception wrap(object obj)
		{
			var e = obj as Exception;
			return e ?? new HaxeException(obj);
		}
	}

	public static class Runtime
	{
		public static readonly object undefined = new object();

		public static string concat(string s, string s2) { return (s ?? "null") + (s2 ?? "null"); }

		public static string toString(object obj)
		{
			if (obj == null) return "null";
			if (obj is bool) return (bool) obj ? "true" : "false";
			if (obj is double || obj is float)
			{
				double d = Convert.ToDouble(obj);
				if (double.IsNaN(d)) return "NaN";
				if (double.IsPositiveInfinity(d)) return "Infinity";
				if (double.IsNegativeInfinity(d)) return "-Infinity";
				if (d == Math.Floor(d) && Math.Abs(d) < 1e15) return ((long) d).ToString(CultureInfo.InvariantCulture);
				return d.ToString("R", CultureInfo.InvariantCulture);
			}
			if (obj is IFormattable) return ((IFormattable) obj).ToString(null, CultureInfo.InvariantCulture);
			return obj.ToString();
		}

		public static bool isInt(object o)
		{
			if (o is int || o is short || o is byte || o is sbyte || o is ushort) return true;
			if (o is double || o is float) { double d = Convert.ToDouble(o); return d == Math.Floor(d) && d >= int.MinValue && d <= int.MaxValue; }
			return false;
		}
		public static bool isDouble(object o) { return o is double || o is float || o is int || o is long || o is uint || o is short || o is byte || o is sbyte || o is ushort || o is ulong || o is decimal; }

		public static int toInt(object obj)
		{
			if (obj == null) return 0;
			if (obj is int) return (int) obj;
			if (obj is double || obj is float) return (int) Convert.ToDouble(obj);
			if (obj is bool) return (bool) obj ? 1 : 0;
			if (obj is Enum || isDouble(obj)) return unchecked((int) Convert.ToInt64(obj));
			if (obj is char) return (char) obj;
			if (obj is string) { int r; return int.TryParse((string) obj, NumberStyles.Integer, CultureInfo.InvariantCulture, out r) ? r : 0; }
			return Convert.ToInt32(obj);
		}
		public static double toDouble(object obj)
		{
			if (obj == null) return 0.0;
			if (obj is double) return (double) obj;
			if (obj is bool) return (bool) obj ? 1 : 0;
			if (obj is string) { double r; return double.TryParse((string) obj, NumberStyles.Float, CultureInfo.InvariantCulture, out r) ? r : double.NaN; }
			return Convert.ToDouble(obj, CultureInfo.InvariantCulture);
		}
		public static bool toBool(object obj) { return obj != null && (obj is bool ? (bool) obj : Convert.ToBoolean(obj)); }

		public static bool eq(object v1, object v2)
		{
			if (ReferenceEquals(v1, v2)) return true;
			if (v1 == null || v2 == null) return false;
			if (isDouble(v1) && isDouble(v2)) return toDouble(v1) == toDouble(v2);
			if (v1 is string || v1 is ParamEnum || v1 is Delegate || v1 is Closure || v1.GetType().IsValueType) return v1.Equals(v2);
			return false;
		}

		public static int compare(object v1, object v2)
		{
			if (v1 == v2) return 0;
			if (v1 == null) return -1;
			if (v2 == null) return 1;
			if (isDouble(v1) && isDouble(v2)) return toDouble(v1).CompareTo(toDouble(v2));
			if (v1 is string && v2 is string) return string.CompareOrdinal((string) v1, (string) v2);
			var c = v1 as IComparable;
			if (c != null) return c.CompareTo(v2);
			throw new ArgumentException("Cannot compare " + v1 + " and " + v2);
		}

		public static T genericCast<T>(object obj)
		{
			if (obj is T) return (T) obj;
			if (obj == null) return default(T);
			return (T) convert(obj, typeof(T));
		}

		internal static object convert(object v, Type t)
		{
			if (v == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t.IsInstanceOfType(v)) return v;
			if (t == typeof(int)) return toInt(v);
			if (t == typeof(double)) return toDouble(v);
			if (t == typeof(bool)) return toBool(v);
			if (t == typeof(string)) return toString(v);
			if (t.IsEnum) return Enum.ToObject(t, toInt(v));
			if (t.IsPrimitive) return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
			return v;
		}

		public static string undoKeywordEncode(string s) { return s.StartsWith("@") ? s.Substring(1) : s; }

		internal static object[] toArgs(haxe.root.Array dynargs)
		{
			if (dynargs == null) return new object[0];
			var a = dynargs as haxe.root.Array<object>;
			if (a != null) { var r = new object[a.length]; Array.Copy(a.__a, r, a.length); return r; }
			var n = (int) toInt(dynargs.__hx_getField("length", 520590566, false, false, false));
			var res = new object[n];
			for (int i = 0; i < n; i++) res[i] = dynargs[i];
			return res;
		}

		internal static object invokeMethod(object target, Type t, string field, object[] args)
		{
			var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase | (target == null ? BindingFlags.Static : BindingFlags.Instance | BindingFlags.Static);
			foreach (var m in t.GetMethods(flags))
			{
				if (m.Name != field && m.Name != "@" + field && !string.Equals(m.Name, field, StringComparison.OrdinalIgnoreCase)) continue;
				var ps = m.GetParameters();
				if (ps.Length < args.Length || m.IsGenericMethodDefinition) continue;
				bool ok = true;
				for (int i = args.Length; i < ps.Length; i++) ok &= ps[i].IsOptional;
				if (!ok) continue;
				var call = new object[ps.Length];
				for (int i = 0; i < ps.Length; i++) call[i] = i < args.Length ? convert(args[i], ps[i].ParameterType) : ps[i].DefaultValue;
				return m.Invoke(m.IsStatic ? null : target, call);
			}
			// A field holding a function value is called instead.
			var f = t.GetField(field, flags);
			object fv = f == null ? null : f.GetValue(f.IsStatic ? null : target);
			if (fv is Delegate) return ((Delegate) fv).DynamicInvoke(args);
			if (fv is Function) return ((Function) fv).__hx_invokeDynamic(args);
			throw HaxeException.wrap("Method not found: " + t.Name + "." + field);
		}

		public static object callField(object obj, string field, int hash, haxe.root.Array args)
		{
			if (obj == null) throw HaxeException.wrap("Invalid call: null." + field);
			var hx = obj as IHxObject;
			if (hx != null) return hx.__hx_invokeField(field, hash, args);
			var type = obj as Type;
			return type != null ? invokeMethod(null, type, field, toArgs(args)) : invokeMethod(obj, obj.GetType(), field, toArgs(args));
		}

		public static object getField(object obj, string field, int hash, bool throwErrors)
		{
			if (obj == null) { if (throwErrors) throw HaxeException.wrap("Cannot access field " + field + " of null."); return null; }
			var hx = obj as IHxObject;
			if (hx != null) return hx.__hx_getField(field, hash, throwErrors, false, false);
			var t = obj as Type ?? obj.GetType();
			var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | (obj is Type ? 0 : BindingFlags.Instance);
			var target = obj is Type ? null : obj;
			var f = t.GetField(field, flags);
			if (f != null) return f.GetValue(target);
			var p = t.GetProperty(field, flags);
			if (p != null) return p.GetValue(target);
			if (throwErrors) throw HaxeException.wrap("Field not found: " + field);
			return null;
		}
		public static double getField_f(object obj, string field, int hash, bool throwErrors) { return toDouble(getField(obj, field, hash, throwErrors)); }

		public static object setField(object obj, string field, int hash, object value)
		{
			var hx = obj as IHxObject;
			if (hx != null) return hx.__hx_setField(field, hash, value, false);
			var t = obj as Type ?? obj.GetType();
			var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | (obj is Type ? 0 : BindingFlags.Instance);
			var target = obj is Type ? null : obj;
			var f = t.GetField(field, flags);
			if (f != null) { f.SetValue(target, convert(value, f.FieldType)); return value; }
			var p = t.GetProperty(field, flags);
			if (p != null) { p.SetValue(target, convert(value, p.PropertyType)); return value; }
			throw HaxeException.wrap("Field not found: " + field);
		}
		public static double setField_f(object obj, string field, int hash, double value) { setField(obj, field, hash, value); return value; }
	}
}

namespace haxe
{
	public class Log
	{
		/// <summary>
		/// This field holds null until the game assigns it, unlike Haxe, where Log.trace starts as
		/// a function that writes the value out.
		/// </summary>
		public static haxe.lang.Function trace;
	}
}
