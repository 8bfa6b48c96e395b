/*
 * Saves and loads a SaveGame as a binary file under the Unity persistent data path, and defines
 * ObjectComponent, a serializable holder for one component's name and field list. Both directions
 * build a BinaryFormatter whose surrogate selector comes from AddSurrogates, which lets engine
 * types such as vectors, transforms and colliders, and the game's State types, be written and
 * read. Loading also installs SaveGameBinder, which vets every type named in the stream before it
 * is created. Errors in either direction are logged rather than thrown.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Collections.Generic;

namespace Graphite.Serialization
{
    /// <summary>
    /// Static class that handles the serialization for the game's levels
    /// </summary>
    public static class LevelSerializerHelper
    {
        /// <summary>
        /// The leading and trailing slashes let the path be built by plain concatenation; a save
        /// named "Level1" maps to persistentDataPath + "/Saves/Level1.sav".
        /// </summary>
        public const string DIRECTORY = "/Saves/";
        public const string EXTENSION = ".sav";

        /// <summary>
        /// Creates the file, or overwrites one with the same name; callers get no signal of failure
        /// because every exception is caught and only logged.
        /// </summary>
        public static void Serialize(SaveGame saveGame)
        {
            Debug.Log("Save");
            FileStream fileStream = null;
            try
            {
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                SurrogateSelector surrogateSelector = new SurrogateSelector();
                AddSurrogates(ref surrogateSelector);

                binaryFormatter.SurrogateSelector = surrogateSelector;
                // File.Create does not create missing parent folders, so the Saves folder must
                // exist before the stream is opened.
                CheckDirectoryExistence(DIRECTORY);

                fileStream = File.Create(Application.persistentDataPath + DIRECTORY + saveGame.Name + EXTENSION);
                binaryFormatter.Serialize(fileStream, saveGame);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            finally
            {
                // Runs whether or not serialization threw, so the file handle is released even
                // after a failed write.
                if (fileStream != null)
                {
                    fileStream.Dispose();
                    fileStream.Close();
                    fileStream = null;
                }
            }
        }

        /// <summary>
        /// Returns null when no file matches the name or when reading fails for any reason,
        /// including the binder refusing a type, so callers must check for null.
        /// </summary>
        public static SaveGame Deserialize(string gameToLoad)
        {
            SaveGame save = null;
            Debug.Log("Load");
            if (File.Exists(Application.persistentDataPath + DIRECTORY + gameToLoad + EXTENSION))
            {
                FileStream file = null;
                try
                {
                    BinaryFormatter binaryFormatter = new BinaryFormatter();
                    SurrogateSelector surrogateSelector = new SurrogateSelector();
                    AddSurrogates(ref surrogateSelector);

                    binaryFormatter.SurrogateSelector = surrogateSelector;
                    // The binder is set only here, since type checks matter when objects are
                    // created from a file, not when they are written.
                    binaryFormatter.Binder = new SaveGameBinder();
                    file = File.Open(Application.persistentDataPath + DIRECTORY + gameToLoad + EXTENSION, FileMode.Open);
                    // If the root object is some other permitted type, the cast throws, the catch
                    // logs it and null is returned.
                    save = (SaveGame)binaryFormatter.Deserialize(file);
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                }
                finally
                {
                    if (file != null)
                    {
                        file.Dispose();
                        file.Close();
                        file = null;
                    }
                }
            }
            return save;
        }

        /// <summary>
        /// Serialize and Deserialize both build their selector through this method, so any
        /// surrogate added here applies to saving and loading alike.
        /// </summary>
        private static void AddSurrogates(ref SurrogateSelector aSurrogateSelector)
        {
            aSurrogateSelector.AddSurrogate(typeof(UnityEngine.Vector3), new StreamingContext(StreamingContextStates.All), new Vector3Surrogate());
            aSurrogateSelector.AddSurrogate(typeof(UnityEngine.Texture2D), new StreamingContext(StreamingContextStates.All), new Texture2DSurrogate());
            aSurrogateSelector.AddSurrogate(typeof(UnityEngine.Color), new StreamingContext(StreamingContextStates.All), new ColorSurrogate());
            aSurrogateSelector.AddSurrogate(typeof(GameObject), new StreamingContext(StreamingContextStates.All), new GameObjectSurrogate());
            aSurrogateSelector.AddSurrogate(typeof(Transform), new StreamingContext(StreamingContextStates.All), new TransformSurrogate());
            aSurrogateSelector.AddSurrogate(typeof(UnityEngine.Quaternion), new StreamingContext(StreamingContextStates.All), new QuaternionSurrogate());
            aSurrogateSelector.AddSurrogate(typeof(StateMachine), new StreamingContext(StreamingContextStates.All), new StateMachineSurrogate());
            aSurrogateSelector.AddSurrogate(typeof(Vector2), new StreamingContext(StreamingContextStates.All), new Vector2Surrogate());
            aSurrogateSelector.AddSurrogate(typeof(LayerMask), new StreamingContext(StreamingContextStates.All), new LayerMaskSurrogate());

            aSurrogateSelector.AddSurrogate(typeof(BoxCollider2D), new StreamingContext(StreamingContextStates.All), new BoxCollider2DSurrogate());
            aSurrogateSelector.AddSurrogate(typeof(Collider2D), new StreamingContext(StreamingContextStates.All), new Collider2DSurrogate());
            aSurrogateSelector.AddSurrogate(typeof(Rigidbody2D), new StreamingContext(StreamingContextStates.All), new Rigidbody2DSurrogate());

            aSurrogateSelector.AddSurrogate(typeof(State), new StreamingContext(StreamingContextStates.All), new StateSurrogate());

            // Surrogates are looked up by exact type, so each subclass of State found in State's
            // own assembly gets its own StateSurrogate entry; subclasses defined in other
            // assemblies are not registered.
            Type[] types = System.Reflection.Assembly.GetAssembly(typeof(State)).GetTypes();
            foreach (Type type in types) 
            {
                if (type.IsSubclassOf(typeof(State)))
                {
                    aSurrogateSelector.AddSurrogate(type, new StreamingContext(StreamingContextStates.All), new StateSurrogate());
                }
            }
        }

        /// <summary>
        /// Binds only the types a save holds: the game's and the engine's own types, primitives, strings,
        /// enums, and arrays and System.Collections.Generic collections of them. Any other type stops the load.
        /// </summary>
        private class SaveGameBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Joining the names gives an assembly-qualified name, and Type.GetType returns
                // null when that name cannot be resolved, which also ends the load.
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || IsSaveType(type) == false)
                {
                    throw new SerializationException("Type not allowed in a save: " + typeName);
                }
                return type;
            }

            /// <summary>
            /// Checks recursively: for List&lt;Vector3&gt;[] the array step checks
            /// List&lt;Vector3&gt;, the generic step checks Vector3, and Vector3 passes because it
            /// comes from the engine's assembly.
            /// </summary>
            private static bool IsSaveType(Type aType)
            {
                if (aType.IsArray)
                {
                    return IsSaveType(aType.GetElementType());
                }
                if (aType.IsGenericType && aType.Namespace == "System.Collections.Generic")
                {
                    return Array.TrueForAll(aType.GetGenericArguments(), IsSaveType);
                }
                // Leaf types pass only if they are primitive, an enum or string, or are declared
                // in the same assembly as SaveGame or as Vector3.
                return aType.IsPrimitive || aType.IsEnum || aType == typeof(string)
                    || aType.Assembly == typeof(SaveGame).Assembly || aType.Assembly == typeof(Vector3).Assembly;
            }
        }

        /// <summary>
        /// The argument is appended directly to persistentDataPath, so it needs its own leading
        /// slash, as DIRECTORY has.
        /// </summary>
        public static void CheckDirectoryExistence(string aDirectory)
        {
            if (Directory.Exists(Application.persistentDataPath + aDirectory) == false)
            {
                Directory.CreateDirectory(Application.persistentDataPath + aDirectory);
            }
        }
    }

    /// <summary>
    /// Holds a components data when serializing
    /// </summary>
    [Serializable]
    public class ObjectComponent
    {
        /// <summary>
        /// SerializeField exposes the private fields to Unity's serializer, while the Serializable
        /// attribute on the class lets BinaryFormatter write them.
        /// </summary>
        [SerializeField]
        private string name;
        [SerializeField]
        private List<ObjectComponentField> fields;

        public ObjectComponent(string aName)
        {
            name = aName;
            // The list is created here, so Fields is never null on an object built through this
            // constructor.
            fields = new List<ObjectComponentField>();
        }

        public string Name
        {
            get { return name; }
        }
        /// <summary>
        /// Returns the stored list itself, so callers fill the component's fields by adding to it
        /// directly.
        /// </summary>
        public List<ObjectComponentField> Fields
        {
            get { return fields; }
        }
    }
}
