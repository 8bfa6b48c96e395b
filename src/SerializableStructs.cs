/*
 * Serializable Unity data classes describe a piece of equipment and its per-level purchase state,
 * and are editable in the inspector. Each class has a copy constructor that delegates to its Copy
 * method. The equipment Copy rebuilds every level entry through the level class's own copy
 * constructor, so the two objects do not share level objects.
 */
using UnityEngine;
using System;

[System.Serializable]
public class EquipmentData
{
    public string equipmentName;
    public string displayName;
    public string statKey;
    public string[] details;

    /// <summary>
    /// Private but serialized, so the inspector sets it while code reads it only through
    /// DefaultUnlock.
    /// </summary>
    [SerializeField]
    private bool defaultUnlock;
    [Tooltip("Additional activation required for equipment")]
    public bool requiresActivation;
    [HideInInspector]
    public bool unlocked;

    public EQUIPMENT_TYPE equipmentType;

    public EquipmentLevelData[] equipmentLevelData;

    public EquipmentIcon icons;

    public EquipmentData()
    {

    }

    public EquipmentData(EquipmentData aEquipmentData)
    {
        Copy(aEquipmentData);
    }

    public bool DefaultUnlock
    {
        get { return defaultUnlock; }
    }

    public EquipmentLevelData GetLevelData(int aEquipmentLevelData)
    {
        // Matches on the level field rather than the array index and returns the first match, or
        // null when no entry has that level.
        return Array.Find(equipmentLevelData, l => aEquipmentLevelData == l.level);
    }

    public void Copy(EquipmentData aEquipmentData)
    {
        this.equipmentName = aEquipmentData.equipmentName;
        this.displayName = aEquipmentData.displayName;
        this.statKey = aEquipmentData.statKey;
        // The details array reference is shared, so changing its elements affects both objects.
        this.details = aEquipmentData.details;

        this.requiresActivation = aEquipmentData.requiresActivation;
        this.unlocked = aEquipmentData.unlocked;
        this.equipmentType = aEquipmentData.equipmentType;
        this.icons = aEquipmentData.icons;
        // Throws if the source level array is null; otherwise each entry is rebuilt so purchase
        // flags stay independent.
        this.equipmentLevelData = new EquipmentLevelData[aEquipmentData.equipmentLevelData.Length];

        for (int i = 0; i < equipmentLevelData.Length; i++)
        {
            this.equipmentLevelData[i] = new EquipmentLevelData(aEquipmentData.equipmentLevelData[i]);
        } 
    }
}

[System.Serializable]
public class EquipmentLevelData
{
    public bool purchased;
    public int level;
    public int rank;
    public int cost;
    public int demoCost;
      
    public EquipmentLevelData()
    {

    }

    public EquipmentLevelData(EquipmentLevelData aEquipmentLevelData)
    {
        Copy(aEquipmentLevelData);
    }

    public void Copy(EquipmentLevelData aEquipmentLevelData)
    {
        this.purchased = aEquipmentLevelData.purchased;
        this.level = aEquipmentLevelData.level;
        this.rank = aEquipmentLevelData.rank;
        this.cost = aEquipmentLevelData.cost;
        this.demoCost = aEquipmentLevelData.demoCost;
    }
}
