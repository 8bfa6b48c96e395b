/*
 * Answers reflection questions about field types: whether a type can be enumerated, whether it is
 * a collection, and what its elements are. The two generic checks share FindGeneric, which matches
 * either the type itself or one of its interfaces against an open generic interface.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Graphite.Serialization
{
    /// <summary>
    /// Type questions the level serializer asks about field types (arrays, lists, sequences).
    /// </summary>
    public static class TypeSystem
    {
        public static bool IsEnumerableType(Type aType)
        {
            // String is excluded because it enumerates chars but should be handled as a single
            // value.
            return aType != typeof(string) && typeof(IEnumerable).IsAssignableFrom(aType);
        }

        public static bool IsCollectionType(Type aType)
        {
            // The generic check catches types such as HashSet<int>, which implement ICollection<T>
            // but not the non-generic ICollection.
            return typeof(ICollection).IsAssignableFrom(aType) || FindGeneric(aType, typeof(ICollection<>)) != null;
        }

        /// <summary>The element type of an array or IEnumerable&lt;T&gt;; the type itself otherwise.</summary>
        public static Type GetElementType(Type aSequenceType)
        {
            if (aSequenceType.IsArray)
                return aSequenceType.GetElementType();
            Type enumerable = FindGeneric(aSequenceType, typeof(IEnumerable<>));
            // For example, List<int> gives int and Dictionary<string,int> gives
            // KeyValuePair<string,int>. A non-generic IEnumerable falls back to the type itself.
            return enumerable != null ? enumerable.GetGenericArguments()[0] : aSequenceType;
        }

        private static Type FindGeneric(Type aType, Type aGenericInterface)
        {
            // This check is needed because GetInterfaces on an interface type such as
            // IEnumerable<string> does not list that interface itself.
            if (aType.IsGenericType && aType.GetGenericTypeDefinition() == aGenericInterface)
                return aType;
            // The first match is returned, so a type implementing the interface for two element
            // types yields whichever GetInterfaces lists first.
            foreach (Type candidate in aType.GetInterfaces())
            {
                if (candidate.IsGenericType && candidate.GetGenericTypeDefinition() == aGenericInterface)
                    return candidate;
            }
            return null;
        }
    }
}
