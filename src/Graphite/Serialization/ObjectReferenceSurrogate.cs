/*
 * GetObjectData always writes four entries (id, path, type, index), using null or -1 for the parts
 * that do not apply. SetObjectData reads them back: FindOwner looks up the owner by ID through the
 * LevelSerializer singleton, then by matching PathOf against every Transform. The type name and
 * index then pick the component on that owner. Any step that fails ends in Missing, which builds
 * and destroys a throwaway object of the right type.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Graphite.Serialization
{
    /// <summary>
    /// Saves a reference to a scene object or one of its components, not the object itself: the
    /// owner's ObjectIdentifier ID (else its hierarchy path), plus the component type and index.
    /// Loading finds the live object again; a reference that cannot be found comes back as a
    /// destroyed object, which compares equal to null like a missing reference.
    /// </summary>
    public abstract class ObjectReferenceSurrogate : ISerializationSurrogate
    {
        public void GetObjectData(object aObject, SerializationInfo aInfo, StreamingContext aContext)
        {
            Component component = aObject as Component;
            // Anything that is neither a Component nor a GameObject leaves owner null, so id, path
            // and type are saved as null and index as -1.
            GameObject owner = component != null ? component.gameObject : aObject as GameObject;
            ObjectIdentifier identifier = owner != null ? owner.GetComponent<ObjectIdentifier>() : null;
            aInfo.AddValue("id", identifier != null ? identifier.ID : null);
            aInfo.AddValue("path", owner != null ? PathOf(owner.transform) : null);
            aInfo.AddValue("type", component != null ? component.GetType().AssemblyQualifiedName : null);
            // Index separates several components of one type on the same owner; for example, the
            // second BoxCollider2D saves 1. A plain GameObject saves -1.
            aInfo.AddValue("index", component != null ? Array.IndexOf(owner.GetComponents(component.GetType()), component) : -1);
        }

        public object SetObjectData(object aObject, SerializationInfo aInfo, StreamingContext aContext, ISurrogateSelector aSelector)
        {
            GameObject owner = FindOwner(aInfo.GetString("id"), aInfo.GetString("path"));
            string typeName = aInfo.GetString("type");
            // Type.GetType returns null for a name it cannot resolve, and that case is handled the
            // same as a saved GameObject.
            Type type = typeName != null ? Type.GetType(typeName) : null;
            // With no type, a found owner is returned as a GameObject reference; otherwise a
            // destroyed GameObject stands in.
            if (type == null)
                return owner != null ? owner : Missing(null);
            if (owner != null)
            {
                Component[] components = owner.GetComponents(type);
                int index = aInfo.GetInt32("index");
                // The range check covers an owner that now has fewer components of the type than
                // when it was saved.
                if (index >= 0 && index < components.Length)
                    return components[index];
            }
            return Missing(type);
        }

        private static GameObject FindOwner(string aId, string aPath)
        {
            // The ID lookup is tried first; the path scan runs only when there is no ID, no
            // serializer or no match.
            LevelSerializer serializer = FiniteSingleton<LevelSerializer>.Instance;
            if (aId != null && serializer != null)
            {
                ObjectIdentifier identifier = serializer.GetObject(aId);
                if (identifier != null)
                    return identifier.gameObject;
            }
            if (aPath != null)
            {
                // The scan visits every loaded Transform and returns the first path match, so two
                // objects with the same path resolve to whichever comes first. FindObjectsOfType
                // skips inactive objects.
                foreach (Transform transform in Object.FindObjectsOfType<Transform>())
                {
                    if (PathOf(transform) == aPath)
                        return transform.gameObject;
                }
            }
            return null;
        }

        private static string PathOf(Transform aTransform)
        {
            // Builds the path recursively from the root down; for example, Gun under Player under
            // root World gives "World/Player/Gun", and a root gives just its name.
            return aTransform.parent == null ? aTransform.name : PathOf(aTransform.parent) + "/" + aTransform.name;
        }

        private static object Missing(Type aComponentType)
        {
            GameObject placeholder = new GameObject("Missing");
            placeholder.SetActive(false);
            object missing = placeholder;
            // Transform cannot be added with AddComponent because the placeholder already has one.
            // Abstract types cannot be instantiated, so for them the bare GameObject is returned.
            if (aComponentType == typeof(Transform))
                missing = placeholder.transform;
            else if (aComponentType != null && !aComponentType.IsAbstract)
                missing = placeholder.AddComponent(aComponentType);
            // Destroying the placeholder also destroys the added component. The caller receives an
            // object of the expected type that Unity's equality reports as null.
            Object.DestroyImmediate(placeholder);
            return missing;
        }
    }
}
