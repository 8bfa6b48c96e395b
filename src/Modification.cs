/*
 * Describes an effect zone: its key, damage type, status effects, affected layers and the amounts
 * and intervals for damage, heal and regen. Start can make the key unique with a counter shared by
 * every instance. CanHeal and CanDamage keep a cooldown per object against NetTime, and
 * RemoveHealedObject and RemoveDamagedObject clear those entries. Trigger forwards calls to
 * whoever subscribed to onTrigger.
 */
using System.Collections.Generic;
using UnityEngine;

public class Modification : MonoBehaviour
{
    [SerializeField]
    private string key;

    [SerializeField]
    private Health.DamageTYPE damageType = Health.DamageTYPE.none;

    [SerializeField]
    private bool requiresUniqueId;

    [SerializeField]
    private LayerMask affectingLayers;

    public delegate void OnTrigger(GameObject aGameObject, bool aOnEnter);

    [SerializeField]
    private List<STATUS> statusEffects;

    [SerializeField]
    private bool isLiquid;

    /// <summary>
    /// Shared by every instance. With key "k" and the counter at 3, Start makes the key "k3" and
    /// leaves the counter at 4, so the suffixes follow the order in which Start runs.
    /// </summary>
    private static int keyOffset;

    public float slowedMoveSpeed;
    public GameObject poisonDotObject;
    public string poisonDotKey;
    public float horizontalAccelerationModifier;

    private OnTrigger onTriggerHandler;

    public event OnTrigger onTrigger
    {
        add
        {
            this.onTriggerHandler += value;
        }
        remove
        {
            this.onTriggerHandler -= value;
        }
    }

    public string Key
    {
        get { return this.key; }
    }

    public LayerMask AffectingLayers
    {
        get { return this.affectingLayers; }
    }

    public List<STATUS> StatusEffects
    {
        get { return this.statusEffects; }
        set
        {
            this.statusEffects = value;
        }
    }

    public Health.DamageTYPE DamageType
    {
        get { return this.damageType; }
    }

    public bool IsLiquid
    {
        get { return isLiquid; }
    }

    public enum STATUS
    {
        slow = 0,
        poison = 1,
        damage = 2,
        regen = 3,
        heal = 4,
        slick = 5,
        trigger = 6
    }

    private void Start()
    {
        if (this.requiresUniqueId)
        {
            key += keyOffset.ToString();
            keyOffset++;
        }
    }
    
    #region Status Effects Methods

    //Tracks objects that are being healed and the net time to allow another heal
    private Dictionary<GameObject, float> healedObjects = new Dictionary<GameObject, float>();
    /// <summary>
    /// Maps each object to the NetTime after which CanDamage lets it be hit again.
    /// </summary>
    private Dictionary<GameObject, float> damagedObjects = new Dictionary<GameObject, float>();

    public int damage = 10;

    [Tooltip("How often to damage overlapping object. If frequency is less than 0 the damage is only dealt once.")]
    public float damageFrequency = 1f;

    public int regenAmount = 10;
    public float regenFrequency = 1f;
    public int healAmount = 10;
    public float healFrequency = 1f;

    public bool CanHeal(GameObject aOther)
    {
        // The stored time must be strictly passed. With healFrequency 1 and a heal at 5.0, the
        // entry becomes 6.0, so a call at 6.0 fails and one at 6.1 succeeds.
        if (!healedObjects.ContainsKey(aOther) || healedObjects[aOther] < NetTime.time)
        {
            healedObjects[aOther] = NetTime.time + healFrequency;
            return true;
        }

        return false;
    }

    public bool CanDamage(GameObject aOther)
    {
        // A negative damageFrequency lets only the first call through. Later calls fail until
        // RemoveDamagedObject drops the entry.
        if (!damagedObjects.ContainsKey(aOther) || (damageFrequency >= 0f && damagedObjects[aOther] < NetTime.time))
        {
            damagedObjects[aOther] = NetTime.time + damageFrequency;
            return true;
        }

        return false;
    }

    public void Trigger(GameObject aOther, bool aOnEnter)
    {
        if (this.onTriggerHandler != null)
        {
            this.onTriggerHandler(aOther, aOnEnter);
        }
    }

    public void RemoveDamagedObject(GameObject aObject)
    {
        this.damagedObjects.Remove(aObject);
    }

    public void RemoveHealedObject(GameObject aObject)
    {
        this.healedObjects.Remove(aObject);
    }

    #endregion
}
