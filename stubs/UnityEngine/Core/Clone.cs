// Stand-in for the engine's Instantiate (hierarchy clone through serialized fields), not the engine.
#pragma warning disable SYSLIB0050
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class SerialRules
    {
        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Type[] s_stops = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(object), typeof(ValueType) };

        internal static bool EngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

        // Unity's rule: public or [SerializeField] instance fields, not [NonSerialized], readonly or const, of a serializable type.
        // Stand-in engine types keep all their fields (their state lives in private fields), except delegates.
        internal static FieldInfo[] Fields(Type type)
        {
            lock (s_fields)
            {
                if (s_fields.TryGetValue(type, out var r)) return r;
                var list = new List<FieldInfo>();
                for (var t = type; t != null && !s_stops.Contains(t); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                        if (EngineType(t) ? !IsSerializable(f.FieldType, true) : !((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType, false))) continue;
                        list.Add(f);
                    }
                return s_fields[type] = list.ToArray();
            }
        }

        // Unity's serializer leaves no serialized string, array, List or [Serializable] plain class null (depth-limited like Unity).
        internal static void FillNulls(object obj, int depth = 0)
        {
            if (obj == null || depth > 7 || EngineType(obj.GetType())) return;
            foreach (var f in Fields(obj.GetType()))
            {
                var ft = f.FieldType; var v = f.GetValue(obj);
                if (v == null)
                {
                    if (ft == typeof(string)) v = "";
                    else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(ft);
                    else if (!ft.IsValueType && !typeof(Object).IsAssignableFrom(ft) && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                        v = Activator.CreateInstance(ft, true);
                    else continue;
                    f.SetValue(obj, v);
                }
                if (!(v is string) && !(v is Object) && !(v is IEnumerable) && !ft.IsPrimitive && !ft.IsEnum)
                {
                    FillNulls(v, depth + 1);
                    if (ft.IsValueType) f.SetValue(obj, v);
                }
            }
        }

        // [Serializable] on the class itself, as the engine asks (a derived class without it, e.g. GlobalStats, is not kept).
        static bool HasSerializable(Type t) { return (t.Attributes & TypeAttributes.Serializable) != 0; }

        internal static bool IsSerializable(Type t, bool engine)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // A nested array or list element, as in int[][] or List<List<int>>, passes this check
            // by recursion, whereas Unity's serializer skips fields of such nested collection
            // types.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), engine);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0], engine);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsPointer) return false;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>)) return false;
            // Any struct counts as serializable here, even one without [Serializable], whereas
            // Unity serializes a user-defined struct only when it carries [Serializable].
            if (t.IsValueType) return true;
            return HasSerializable(t) && !typeof(IDictionary).IsAssignableFrom(t) && !typeof(ICollection).IsAssignableFrom(t) || engine && EngineType(t) && !typeof(IEnumerable).IsAssignableFrom(t);
        }
    }

    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // An object that is neither a GameObject nor a Component is copied shallowly here,
                // so its arrays, lists and plain-class fields stay shared with the original;
                // Unity's Instantiate copies such an object's serialized data instead.
                var copy = (Object)CloneMemberwise(original);
                copy.NewId(); copy.m_destroyed = false; copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject clone;
            Engine.s_suspend++;
            try
            {
                clone = CloneTree(srcGo, map);
                foreach (var kv in map.ToArray())
                    if (kv.Key is Component sc && !(sc is Transform && sc.GetType() == typeof(Transform)))
                    { CopyFields(sc, (Component)kv.Value, map); SerialRules.FillNulls(kv.Value); }
                clone.name = srcGo.name + "(Clone)";
                var t = clone.transform;
                if (parent != null)
                {
                    if (position.HasValue || worldStays)
                    {
                        Vector3 wp = position ?? srcGo.transform.position; Quaternion wr = rotation ?? srcGo.transform.rotation;
                        t.m_parent = parent; parent.m_children.Add(t);
                        t.position = wp; t.rotation = wr;
                    }
                    else { t.m_parent = parent; parent.m_children.Add(t); }
                }
                else
                {
                    t.m_localPosition = position ?? srcGo.transform.position;
                    t.m_localRotation = rotation ?? srcGo.transform.rotation;
                    t.m_localScale = srcGo.transform.lossyScale;
                }
            }
            finally { Engine.s_suspend--; }
            if (clone.IsLive && clone.activeInHierarchy) Engine.ActivateTree(clone);
            return original is Component ? map[original] : clone;
        }

        static object CloneMemberwise(object o)
        {
            return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer, isStatic = src.isStatic };
            go.m_active = src.m_active;
            map[src] = go;
            var st = src.transform;
            if (st.GetType() != typeof(Transform)) go.AddComponent(st.GetType());
            var t = go.transform;
            t.m_localPosition = st.m_localPosition; t.m_localRotation = st.m_localRotation; t.m_localScale = st.m_localScale;
            map[st] = t;
            foreach (var c in src.m_components)
            {
                if (c is Transform) continue;
                var cc = go.AddComponent(c.GetType());
                if (cc == null) continue;
                if (c is Behaviour b) ((Behaviour)cc).m_enabled = b.m_enabled;
                map[c] = cc;
            }
            foreach (var ch in st.m_children)
            {
                var cg = CloneTree(ch.gameObject, map);
                cg.m_transform.m_parent = t; t.m_children.Add(cg.m_transform);
            }
            return go;
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in SerialRules.Fields(src.GetType()))
                f.SetValue(dst, CloneValue(f.GetValue(src), map, 0));
        }

        static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || depth > 10) return v;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(CloneValue(e, map, depth + 1));
                return nl;
            }
            var fields = SerialRules.Fields(t);
            if (t.IsValueType && fields.Length == 0) return v;
            if (!t.IsValueType && !SerialRules.IsSerializable(t, SerialRules.EngineType(t))) return v;
            // The copy is built as the value's runtime type, so a field declared as a base class
            // that holds a derived instance clones as that derived class; Unity's serializer,
            // without [SerializeReference], keeps only the declared type's data.
            object copy = t.IsValueType ? v : NewInstance(t);
            if (t.IsValueType) copy = CloneMemberwise(v);
            foreach (var f in fields) f.SetValue(copy, CloneValue(f.GetValue(v), map, depth + 1));
            if (v is Events.UnityEventBase ev) ((Events.UnityEventBase)copy).CopyPersistent(ev, x => x is Object xo && map.TryGetValue(xo, out var xm) ? xm : x);
            return copy;
        }

        static object NewInstance(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }
    }
}
