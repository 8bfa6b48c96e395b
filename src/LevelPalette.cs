/*
 * Holds the prefabs, lighting palettes and module sizes for one level theme, and indexes its
 * static meshes by exact name and by category. Initialize must run before the lookup methods. It
 * builds the name dictionary and the category multi-dictionary only on its first call, but it
 * measures the tile size from the grid tile's renderer on every call. Categories come from the
 * part of a mesh name before its first underscore.
 */
using UnityEngine;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using System.Linq;
using System.Linq.Expressions;
using System;

[System.Serializable]
public class LevelPalette : MonoBehaviour
{
    /// <summary>
    /// Set by Initialize from the grid tile renderer's world-space bounds, so any inspector value
    /// is overwritten.
    /// </summary>
    [HideInInspector]
    public float tileSizeX;
    [HideInInspector]
    public float tileSizeY;

    public enum PALETTE_TYPE { crystal, lava, ice, mushroom, none, any };
    public PALETTE_TYPE paletteType;

    public GameObject groundTile;
    public GameObject collisionlessTile;

    [SerializeField]
    private LightingPalette[] lightingPalettes;

    public LightingPalette[] LightingPalettes { get { return lightingPalettes; } }

    public GameObject enterTile;
    public GameObject exitTile;
    public GameObject blankTile;
    public GameObject hardEdge;

    public GameObject gridTile;

    public GameObject liquidHazardTopTile;
    public GameObject liquidHazardFullTile;

    public GameObject specialCornerLeft;
    public GameObject specialCornerRight;

    public GameObject spikesFloor;
    public GameObject spikesWallLeft;
    public GameObject spikesWallRight;
    public GameObject spikesCeiling;

    public GameObject relicEnter;
    public GameObject relicExit;

    [SerializeField]
    private GameObject colliderObject;
    public GameObject ColliderObject { get { return colliderObject; } }

    public GameObject[] destructibleSpawners;

    public GameObject[] groundCornerTile;

    public GameObject[] topGravelOverlay;
    public GameObject[] topCornerGravelOverlay;

    public GameObject[] bottomGravelOverlay;
    public GameObject[] bottomCornerGravelOverlay;

    public GameObject[] leftSideGravelOverlay;
    public GameObject[] rightSideGravelOverlay;

    public GameObject obstacleMarkerTile;

    public GameObject[] destructibleDirtTile;
    public GameObject destructibleCollider;

    public GameObject crusherSpawner;
    public GameObject harvesterSpawner;
    public GameObject scorcherSpawner;
    public GameObject caretakerSpawner;
    public GameObject queenSpawner;
    public GameObject crawlerSpawner;
    public GameObject eliteDroneSpawner;
    public GameObject bombardierSpawner;
    public GameObject lurkerSpawner;

    public GameObject[] staticMeshesValues;
    public string[] meshCategories;
    [HideInInspector]
    public string defaultMeshCategory = "mesh";

    /// <summary>
    /// Stays null until the first Initialize call, and that null check stops later calls from
    /// rebuilding both collections.
    /// </summary>
    private Dictionary<string, GameObject> meshes = null;
    private MultiDictionary<string, GameObject> categorizedMeshes;

    public int widthInModules;
    public int heightInModules;

    public GameObject backgroundTexture;

    /// <summary>
    /// Initializes the level palette and populates the dictionaries containing meshes.
    /// </summary>
    public void Initialize()
    {
        if (meshes == null)
        {
            meshes = new Dictionary<string, GameObject>(staticMeshesValues.Length);
            categorizedMeshes = new MultiDictionary<string, GameObject>();
            foreach (GameObject obj in staticMeshesValues)
            {
                // Indexer assignment, so a later mesh with the same name replaces the earlier one
                // here instead of throwing, while SeparateMesh still files both.
                meshes[obj.name] = obj;
                SeparateMesh(obj);
            }
        }
        tileSizeX = gridTile.GetComponent<Renderer>().bounds.size.x;
        tileSizeY = gridTile.GetComponent<Renderer>().bounds.size.y;
    }

    /// <summary>
    /// Used for categorizing meshes with prefixed name keys.
    /// </summary>
    private void SeparateMesh(GameObject aMesh)
    {
        // For example, "spike_wall_01" splits into three parts and is filed under "spike" if
        // meshCategories lists it, otherwise under the default category; "rock" gives one part and
        // goes to the default category.
        string[] splitKey = aMesh.name.Split('_');
        if ((splitKey != null) && (splitKey.Length > 1))
        {
            if (Array.Exists(meshCategories, s => s == splitKey[0]))
            {
                categorizedMeshes.Add(splitKey[0], aMesh);
            }
            else
            {
                categorizedMeshes.Add(defaultMeshCategory, aMesh);
            }
        }
        else
        {
            categorizedMeshes.Add(defaultMeshCategory, aMesh);
        }
    }

    /// <summary>
    /// Returns whether or not the categorized mesh dictionary has the collection of meshes in the parameter.
    /// </summary>
    public bool SeparateMeshListExists(string aKey)
    {
        return categorizedMeshes.ContainsKey(aKey);
    }
    
    /// <summary>
    /// Returns the categorized list of meshes according to the input key.
    /// </summary>
    public List<GameObject> GetMeshCategory(string aKey)
    {
        // Callers can test the key with SeparateMeshListExists before this lookup.
        return categorizedMeshes[aKey];
    }

    /// <summary>
    /// Returns the mesh from an exact string key containing the mesh name.
    /// </summary>
    public GameObject GetMeshAtElement(string aKey)
    {
        // A null key or an unknown name returns null, because TryGetValue leaves resultValue null
        // on a miss.
        GameObject resultValue = null;
        if (aKey != null)
        {
            meshes.TryGetValue(aKey, out resultValue);
        }
        return resultValue;
    }
}
