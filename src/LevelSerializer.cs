/*
 * Keeps a registry of ObjectIdentifier components keyed by string ID, and uses reflection to turn
 * them into a SaveGame and back. Each ObjectIdentifier registers itself through AddObject. Save
 * packs the fields of every active registered object's scripts into SceneObject and
 * ObjectComponent records and passes them to LevelSerializerHelper. Load reads the file back and,
 * in update mode, finds each saved ID in the same registry, restores its transform, and writes the
 * saved field values onto the matching components. Restoring goes by ID, so objects must have
 * registered before Load is called.
 */
using UnityEngine;
using System.Collections.Generic;
using Graphite.Serialization;
using System.Reflection;

public class LevelSerializer : FiniteSingleton<LevelSerializer>
{
    private bool showMenu;

    /// <summary>
    /// The first registration for an ID wins; later ones are logged and ignored.
    /// </summary>
    private Dictionary<string, ObjectIdentifier> identifiedObjects = new Dictionary<string, ObjectIdentifier>();

    [Tooltip("Whether or not loading will update existing objects or creates new instances of them")]
    [SerializeField]
    private bool updateExisting = true;

    public void AddObject(string aId, ObjectIdentifier aIdentification)
    {
        // Do not allow duplicates
        if (identifiedObjects.ContainsKey(aId) == false)
        {
            identifiedObjects[aId] = aIdentification;
        }
        else
        {
            // Passes the rejected object as log context, so the editor can highlight it.
            Debug.LogWarning("Duplicate serialized ID: " + aId, aIdentification.gameObject);
        }
    }

    public void RemoveObject(string aId)
    {
        // Removing an unknown ID does nothing.
        identifiedObjects.Remove(aId);
    }

    public ObjectIdentifier GetObject(string aId)
    {
        ObjectIdentifier identity = null;

        // An unknown ID logs a warning and returns null, so callers must check the result.
        if (identifiedObjects.TryGetValue(aId, out identity) == false)
        {
            Debug.LogWarning("Serialized object not found: " + aId);
        }
        return identity;
    }

    public void Save()
    {
        // Uses the same fixed name as the parameterless Load, so the two pair up as quicksave and
        // quickload.
        Save("QuickSave");
    }

    public void Save(string aFileName)
    {
        // Don't attempt to save a file name that is empty or null
        if (string.IsNullOrEmpty(aFileName))
        {
            Debug.LogWarning("File name is null or empty!");
            return;
        }

        // Save all identifiable objects
        SaveGame save = new SaveGame(aFileName);
        // This count covers every registered object, including inactive ones that the loop below
        // skips.
        Debug.Log(string.Format("[Level Serializer] Saving '{0}' objects", identifiedObjects.Count));
        foreach (ObjectIdentifier identity in identifiedObjects.Values)
        {
            // activeSelf checks only the object's own flag, so an active child under an inactive
            // parent is still saved.
            if(identity.gameObject.activeSelf == true)
            {
                save.sceneObjects.Add(PackObject(identity));
            }
        }
        LevelSerializerHelper.Serialize(save);
    }

    public void Load()
    {
        Load("QuickSave", updateExisting);
    }

    public void Load(string aFileName, bool aUpdateExistingObjects)
    {
        // A null result is treated as a missing file.
        SaveGame save = LevelSerializerHelper.Deserialize(aFileName);

        if (save == null)
        {
            Debug.LogWarning(string.Format("[Level Serializer] File '{0}' does not exist for loading", aFileName));
            return;
        }

        if (aUpdateExistingObjects)
        {
            LoadExistingLevel(save);
        }
        else
        {
            LoadNewLevel(save);
        }
    }

    /// <summary>
    /// Loading a level while updating the existing instances of levels that are present
    /// - Instances that are placed in the level after saving will not exist in the current instance
    /// of the level
    /// - Instances that are removed from the level will still exist in the current instance
    /// </summary>
    private void LoadExistingLevel(SaveGame aGame)
    {
        foreach (SceneObject sceneObject in aGame.sceneObjects)
        {
            UnpackGameObject(sceneObject);
        }
    }

    private void LoadNewLevel(SaveGame aGame)
    {
    }

    private SceneObject PackObject(ObjectIdentifier aIdentifier)
    {
        SceneObject sceneObject = new SceneObject(aIdentifier);
        // Covers every script on the object, ObjectIdentifier included. Scripts with nothing to
        // save come back null and are dropped.
        var components = aIdentifier.GetComponents(typeof(MonoBehaviour));
        foreach (var component in components)
        {
            ObjectComponent objectComponent = PackComponent(component);
            if (objectComponent != null)
            {
                sceneObject.Components.Add(objectComponent);
            }
        }
        // Records the current parent in memory, which UnpackGameObject uses later to re-parent
        // objects that have lost their parent.
        aIdentifier.UpdateParent();
        return sceneObject;
    }

    private ObjectComponent PackComponent(object component)
    {
        System.Type scriptType = component.GetType();
        // Stores the type's full name as text, which UnpackComponents resolves back to a type.
        ObjectComponent objectComponent = new ObjectComponent(scriptType.ToString());
        // Returns public and non-public instance fields, but private fields declared in base
        // classes are not included.
        FieldInfo[] fields = scriptType.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        foreach (var field in fields)
        {
            if (field != null)
            {
                if (field.FieldType.IsSerializable == false)
                {
                    continue;
                }

                // Determine if the collection/array is serializable
                if (TypeSystem.IsEnumerableType(field.FieldType) == true || TypeSystem.IsCollectionType(field.FieldType) == true)
                {
                    System.Type collectionType = TypeSystem.GetElementType(field.FieldType);
                    if (collectionType.IsSerializable == false)
                    {
                        continue;
                    }
                }

                // Determine if the field has the attribute for not serializing
                object[] attributes = field.GetCustomAttributes(typeof(DontSaveField), true);
                bool flagged = false;
                foreach (var attribute in attributes)
                {
                    // Only exact DontSaveField instances count, so a subclass of the attribute
                    // would not exclude a field.
                    if (attribute.GetType() == typeof(DontSaveField))
                    {
                        flagged = true;
                        break;
                    }
                }

                if (flagged == true)
                {
                    continue;
                }

                objectComponent.Fields.Add(new ObjectComponentField(field.Name, field.GetValue(component)));
            }
        }
        // Returns null when no field qualified, so the component is left out of the save.
        return objectComponent.Fields.Count > 0 ? objectComponent : null;
    }

    private GameObject UnpackGameObject(SceneObject aSceneObject)
    {
        ObjectIdentifier identifier;
        // The null test also catches an identifier whose object has been destroyed, since Unity's
        // == treats destroyed objects as null.
        if (identifiedObjects.TryGetValue(aSceneObject.ID, out identifier) == false || identifier == null)
        {
            Debug.LogWarning("Serialized object not found: " + aSceneObject.ID);
            return null;
        }
        GameObject gameObject = identifier.gameObject;

        // Setup position and scale
        if (identifier.transform.parent == null)
        {
            identifier.transform.parent = identifier.Parent == null ? null : identifier.Parent.transform;
        }
        // Position and scale are local but rotation is world space, so the restored position
        // depends on the current parent.
        identifier.transform.localPosition = aSceneObject.Position;
        identifier.transform.localScale = aSceneObject.LocalScale;
        identifier.transform.rotation = aSceneObject.Rotation;

        // Unpack components
        UnpackComponents(ref gameObject, aSceneObject);

        return gameObject;
    }

    private void UnpackComponents(ref GameObject aObject, SceneObject aSceneObject)
    {
        // Update the behavior of each script on the gameobject
        foreach (ObjectComponent component in aSceneObject.Components)
        {
            // Type.GetType with a name that is not assembly-qualified may fail for types outside
            // the calling assembly. The string overload of GetComponent is then used instead.
            System.Type savedType = System.Type.GetType(component.Name);
            Component script = savedType != null ? aObject.GetComponent(savedType) : aObject.GetComponent(component.Name);
            if (script == null)
            {
                Debug.LogWarning("Serialized component not found: " + component.Name, aObject);
                continue;
            }
            System.Type scriptType = script.GetType();
            foreach (ObjectComponentField field in component.Fields)
            {
                // Saved fields that no longer exist on the script are skipped without a warning.
                FieldInfo fieldInfo = scriptType.GetField(field.Key, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.SetField);
                if (fieldInfo != null)
                {
                    object fieldValue = field.Value;
                    fieldInfo.SetValue(script, fieldValue);
                }
            }
        }
    }
}
