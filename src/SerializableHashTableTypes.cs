/*
 * Gives each key/value pairing of SerializableHashTable a concrete, non-generic type marked
 * serializable, so it can be a serialized inspector field; WeaponSupplier holds the weapon, bomb
 * and explosion tables.
 */
using UnityEngine;

[System.Serializable]
public class WeaponTypeHashTable : SerializableHashTable<WeaponSupplier.eWeaponTypes, GameObject> { }
[System.Serializable]
public class BombTypeHashTable : SerializableHashTable<WeaponSupplier.eBombTypes, LaunchThrownWeaponProjectile> { }
[System.Serializable]
public class ExplosionTypeHashTable : SerializableHashTable<WeaponSupplier.eExplosionTypes, Explosion> { }
[System.Serializable]
public class UtilityTypeHashTable : SerializableHashTable<UtilitySupplier.eUtilityTypes, Utility> { }
[System.Serializable]
public class UtilityDeployableTypeHashTable : SerializableHashTable<UtilitySupplier.eUtilityDeployableTypes, UtilityDeployable> { }
[System.Serializable]
public class NPCHashTable : SerializableHashTable<NPCSupplier.eNPC, GameObject> { }
