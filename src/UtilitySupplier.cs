/*
 * Scene-level registry that maps utility and deployable enum keys to their objects. Awake builds
 * both lookup tables. It then creates one object pool per deployable type, plus an ammo pool for
 * each deployable that has an ammo type, all under one container object. The lookup helpers return
 * a utility's component by key, a named deployable pool from HiveManager, or an enum value parsed
 * from its name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class UtilitySupplier : MonoBehaviour
{
    #region Key

    /// <summary>
    /// Awake uses these values as table indices, so they must run from 0 with no gaps.
    /// </summary>
    public enum eUtilityDeployableTypes
    {
        Turret = 0,
        RejuvenationField = 1
    }

    public enum eUtilityTypes
    {
        BombBandolier = 0,
        Telefrag = 1,
        Turret = 2,
        RejuvenationField = 3,
        InfinityJetpack = 4,
        Overshield = 5,
        LaserSight = 6,
        SonarPulse = 7,
        QuantumBlink = 8
    }

    #endregion

    [SerializeField]
    private UtilityTypeHashTable allUtilityTypes;
    [SerializeField]
    private UtilityDeployableTypeHashTable allDeployableTypes;

    public List<EquipmentData> equipmentData;

    private void Awake()
    {
        allUtilityTypes.InitializeHashtable();
        allDeployableTypes.InitializeHashtable();
        var poolsContainer = new GameObject("Utility Pools Container");

        // Casting the loop index to the enum requires the table's keys to be exactly 0 to Count-1.
        for (int i = 0; i < allDeployableTypes.hashtable.Count; i++)
        {
            GameObject poolContainer = new GameObject("Utility deployable object pool");
            poolContainer.transform.parent = poolsContainer.transform;

            ObjectPool objectPool = poolContainer.AddComponent<ObjectPool>();
            UtilityDeployable utilityDeployable = allDeployableTypes.hashtable[(eUtilityDeployableTypes)i];
            objectPool.Initialize<UtilityDeployable>(utilityDeployable.gameObject, utilityDeployable.poolSize, true);
        }

        for (int i = 0; i < allDeployableTypes.hashtable.Count; i++)
        {
            UtilityDeployable utilityDeployable = allDeployableTypes.hashtable[(eUtilityDeployableTypes)i];
            if (utilityDeployable != null && utilityDeployable.ammoType != null)
            {
                GameObject poolContainer = new GameObject("Utility deployable ammo pool");
                poolContainer.transform.parent = poolsContainer.transform;

                ObjectPool ammoPool = poolContainer.AddComponent<ObjectPool>();
                // The ammo pool's size comes from the ammo's own Projectile component.
                ammoPool.Initialize<Projectile>(utilityDeployable.ammoType, utilityDeployable.ammoType.GetComponent<Projectile>().poolSize, false);
            }
        }
    }

    public Utility GetUtilityItem(eUtilityTypes aKey)
    {
        // Returns the component on the stored object without creating a new instance.
        return allUtilityTypes.hashtable[aKey].GetComponent<Utility>();
    }

    public ObjectPool GetDeployablePool(string aKey)
    {
        // The pool name gets a prefix; for example, "Turret" looks up "DeployableTurret".
        return HiveManager.Instance.GetPool("Deployable" + aKey);
    }

    public eUtilityTypes GetUtilityType(string aKey)
    {
        // Enum.Parse matches names case-sensitively and throws for an unknown name.
        return (eUtilityTypes)Enum.Parse(typeof(eUtilityTypes), aKey);
    }

    private void OnApplicationQuit()
    {
        allUtilityTypes.InitializeEditorLists();
    }
}
