/*
 * Inspector data for a store item: costs, weapon index, names, bomb capacity, upgrade texts and
 * ability flag.
 */
using UnityEngine;

public class StoreEquipmentData : MonoBehaviour
{
    public int[] demoCost;
    public int[] cost;
    public int weaponIndex;
    public string gunName;
    public int maxBombCarryAmt;
    public string damageType;
    public string[] upgradeDescription;
    public bool hasActiveAbility;
}
