/*
 * Polls for colliders overlapping this object each frame and reacts to each one the trigger helper
 * reports as entering: animation, knockback, damage, jetpack refuel, sound and self-destruction.
 * HandleCollision first filters out ground colliders on a disallowed side and colliders sharing
 * this object's tag. It then runs the enabled reactions in that fixed order. Settings are grouped
 * in small serializable attribute classes. Initialize must run before Update, since it builds the
 * trigger helper and finds the collider; Start calls it, and a flag lets it run early without
 * repeating.
 */
using System;
using UnityEngine;

public class OnCollision : MonoBehaviour
{
    #region FIELDS

    /// <summary>
    /// Passed to the trigger helper as the layers it detects.
    /// </summary>
    [SerializeField]
    private LayerMask layerMask;

    [SerializeField]
    private Animator animator = null;

    [SerializeField]
    private KnockbackAttributes knockbackAttributes;

    [SerializeField]
    private DamageAttributes damageAttributes;

    [SerializeField]
    private DestructionAttributes destructionAttributes;

    [SerializeField]
    private ValueModifierAttributes valueModifierAttributes;

    /// <summary>
    /// When false, Update does no overlap check at all, so nothing is handled.
    /// </summary>
    [ReadOnly]
    public bool isListening = true;


    [SerializeField]
    [FMODUnity.EventRef]
    private string collisionSoundPath = null;

    /// <summary>
    /// Only applies to colliders on the Ground or GroundDestructible layers; see
    /// IsInValidDirection.
    /// </summary>
    [SerializeField]
    private DIRECTION allowedCollisionDirection = DIRECTION.all;

    [Serializable]
    private class KnockbackAttributes
    {
        public bool doesKnockback = false;

        [Tooltip("Required direction of the incoming object to perform a knockback")]
        public DIRECTION requiredDirection = DIRECTION.none;

        public bool removesBackpack = false;

        public bool bounces = false;

        /// <summary>
        /// The target is pushed away from this object along x. Knockback reads it without a null
        /// check, so it must be set whenever doesKnockback is on.
        /// </summary>
        public GameObject coreObject;

        public bool overrideResistance;

        /// <summary>
        /// Compared with the absolute speed on the axis of requiredDirection; an equal speed
        /// passes.
        /// </summary>
        public float speedToTrigger;

        public float knockbackForce;

        public float knockbackStunTime;

        public float verticalForceModifier;

        public float horizontalForceModifier;

        public bool doesStun = true;
    }

    [Serializable]
    private class DamageAttributes
    {
        public bool doesDamage = false;

        [Tooltip("Required direction of the incoming object to deal damage")]
        public DIRECTION impaleDirection = DIRECTION.none;

        public bool doesImpale = false;

        public float speedToTrigger;

        public int damageAmount = 10;

        public Health.DamageTYPE damageType = Health.DamageTYPE.phys;
    }

    [Serializable]
    private class DestructionAttributes
    {
        public bool destroyedByDebris = false;

        public bool deathOnCollision = false;

        public GameObject gibsContainer = null;

        /// <summary>
        /// When it has persistent listeners, it runs instead of repooling or destroying this
        /// object.
        /// </summary>
        public UnityEngine.Events.UnityEvent deathAction;
    }

    [Serializable]
    private class ValueModifierAttributes
    {
        public bool restoresJetpackFuel = false;
    }

    /// <summary>
    /// Children of gibsContainer, collected once in Initialize and dropped on death.
    /// </summary>
    private GameObject[] gibs;

    private LayerMask groundLayers;

    private NetTriggerHelper triggerHelper;

    private Collider2D objectCollider;

    #endregion
    #region PROPERTIES

    public NetTriggerHelper TriggerHelper
    {
        get { return this.triggerHelper; }
    }

    #endregion
    #region INITALIZE

    private bool initialzied;

    void Start()
    {
        Initialize();
    }

    public void Initialize()
    {
        if (!this.initialzied)
        {
            this.initialzied = true;

            // Built once from the two layer names; HandleCollision tests a collider's layer bit
            // against it.
            groundLayers = (1 << LayerMask.NameToLayer("Ground")) | (1 << LayerMask.NameToLayer("GroundDestructible"));

            // setup gibs, if value is set
            if (this.gibs == null && this.destructionAttributes.gibsContainer != null)
            {
                this.gibs = new GameObject[this.destructionAttributes.gibsContainer.transform.childCount];
                for (int i = 0; i < this.gibs.Length; i++)
                {
                    this.gibs[i] = this.destructionAttributes.gibsContainer.transform.GetChild(i).gameObject;
                }
            }

            this.triggerHelper = new NetTriggerHelper(this.layerMask, 4);
            // The collider on this object; Update passes it to the trigger helper each frame.
            this.objectCollider = this.GetComponent<Collider2D>();
        }
    }

    #endregion



    public void Update()
    {
        if (this.isListening)
        {
            // UpdateFor returns the number of overlaps. FindEntering runs only when there are any,
            // and its count bounds the loop over triggerHelper.entering.
            int foundCount = this.triggerHelper.UpdateFor(this.objectCollider);
            if (foundCount > 0)
            {
                foundCount = this.triggerHelper.FindEntering();
                for (int i = 0; i < foundCount; i++)
                {
                    this.HandleCollision(this.triggerHelper.entering[i]);
                }
            }
        }
    }

    public void HandleCollision(Collider2D aCollider)
    {
        // A ground collider on a disallowed side is ignored entirely. Colliders on other layers
        // skip the direction test.
        if ((this.groundLayers.value & (1 << aCollider.gameObject.layer)) != 0 && !this.IsInValidDirection(aCollider) )
        {
            return;
        }
        // Destroy is deferred until the end of the frame, so the reactions below still run for
        // this collision.
        if (this.destructionAttributes.destroyedByDebris && aCollider.gameObject.CompareTag("Fallaway"))
        {
            Destroy(this.gameObject);
        }

        // A collider with the same tag as this object gets no reactions at all.
        if (!aCollider.CompareTag(this.tag))
        {
            if (this.animator != null)
            {
                // Only fires from a state tagged Idle on base layer 0, so a collision during the
                // triggered animation does not set the trigger again.
                if (this.animator.GetCurrentAnimatorStateInfo(0).IsTag("Idle"))
                {
                    this.animator.SetTrigger("Triggered");
                }
            }

            if (this.knockbackAttributes.doesKnockback)
            {
                this.Knockback(aCollider);
            }

            if (this.damageAttributes.doesDamage)
            {
                this.DealDamage(aCollider);
            }

            if (this.valueModifierAttributes.restoresJetpackFuel)
            {
                this.ResetJetpackTime(aCollider);
            }

            if (!string.IsNullOrEmpty(this.collisionSoundPath))
            {
                AudioController.PlayOneShot(this.collisionSoundPath, this.transform.position);
            }

            // Death runs last so that every other reaction has applied first.
            if (this.destructionAttributes.deathOnCollision)
            {
                this.DeathOnCollision();
            }
        }
    }

    private void DealDamage(Collider2D aCollider)
    {
        // A target without Health takes no damage.
        Health health = aCollider.gameObject.GetComponent<Health>();
        if (health != null)
        {
            if (this.damageAttributes.doesImpale)
            {
                // Without Phys2dSharedData, direction and speed are not checked.
                Phys2dSharedData physics = aCollider.gameObject.GetComponent<Phys2dSharedData>();
                if (physics == null)
                {
                    health.DoDamage(this.damageAttributes.damageAmount, this.gameObject, this.damageAttributes.damageType);
                }
                else
                {
                    // A target that is already knocked back is damaged regardless of direction and
                    // speed.
                    if (physics.IsKnockedBack)
                    {
                        health.DoDamage(this.damageAttributes.damageAmount, this.gameObject, this.damageAttributes.damageType);
                    }
                    else
                    {
                        // There is no default case, so a direction not listed below deals no
                        // damage here.
                        switch (this.damageAttributes.impaleDirection)
                        {
                            case DIRECTION.down:
                                // only falling with a certain amount of velocity
                                if (physics.IsHovering || physics.IsFalling)
                                {
                                    // Example: with speedToTrigger 5, a vertical speed of -6 gives
                                    // 6 and damages, while -4 gives 4 and does not.
                                    if (FixedMath.Abs(physics.verticalSpeed) >= this.damageAttributes.speedToTrigger )
                                    {
                                        health.DoDamage(this.damageAttributes.damageAmount, this.gameObject, this.damageAttributes.damageType);
                                    }
                                }
                                break;
                            case DIRECTION.up:
                                // only rising with a certain amount of velocity
                                if (physics.IsHovering || (physics.IsInAir && !physics.IsFalling))
                                {
                                    if (FixedMath.Abs(physics.verticalSpeed) >= this.damageAttributes.speedToTrigger )
                                    {
                                        health.DoDamage(this.damageAttributes.damageAmount, this.gameObject, this.damageAttributes.damageType);
                                    }
                                }
                                break;
                            case DIRECTION.left:
                                // only moving left and going a certain velocity
                                if (physics.IsHovering || physics.isMovingLeft || physics.onSlickSurface)
                                {
                                    if (FixedMath.Abs(physics.horizontalSpeed) >= this.damageAttributes.speedToTrigger )
                                    {
                                        health.DoDamage(this.damageAttributes.damageAmount, this.gameObject, this.damageAttributes.damageType);
                                    }
                                }
                                break;
                            case DIRECTION.right:
                                // only moving right and going a certain velocity
                                if (physics.IsHovering || physics.isMovingRight || physics.onSlickSurface)
                                {
                                    if (FixedMath.Abs(physics.horizontalSpeed) >= this.damageAttributes.speedToTrigger )
                                    {
                                        health.DoDamage(this.damageAttributes.damageAmount, this.gameObject, this.damageAttributes.damageType);
                                    }
                                }
                                break;
                        }
                    }
                }
            }
            else
            {
                health.DoDamage(this.damageAttributes.damageAmount, this.gameObject, this.damageAttributes.damageType);
            }
        }
    }

    private void Knockback(Collider2D aCollider)
    {
        // Only targets with PlayerSharedData can be knocked back, and not while they are in
        // transition.
        PlayerSharedData playerSharedData = aCollider.GetComponent<PlayerSharedData>();
        if (playerSharedData == null || playerSharedData.IsInTransition)
        {
            return;
        }

        Phys2dSharedData physics = playerSharedData.PhysSharedData;

        // With overrideResistance set the knockback goes ahead even if the target resists; a
        // null physics is skipped.
        if (physics != null && ((physics.CanBeKnockedBack && !physics.ImmuneToKnockback) ||
            (this.knockbackAttributes.overrideResistance)))
        {
            // The direction and speed rules apply only when the target is not already knocked
            // back; otherwise it is knocked back again straight away.
            if (!physics.IsKnockedBack)
            {
                switch (this.knockbackAttributes.requiredDirection)
                {
                    case DIRECTION.down:
                        // only falling with a certain amount of velocity
                        if (!physics.IsFalling ||
                            FixedMath.Abs(physics.verticalSpeed) < this.knockbackAttributes.speedToTrigger)
                        {
                            return;
                        }
                        break;
                    case DIRECTION.up:
                        // only in the air with a certain amount of velocity
                        if (!physics.IsInAir ||
                            FixedMath.Abs(physics.verticalSpeed) < this.knockbackAttributes.speedToTrigger)
                        {
                            return;
                        }
                        break;
                    case DIRECTION.left:
                        // only moving left with a certain amount of velocity
                        if (!physics.isMovingLeft ||
                            FixedMath.Abs(physics.horizontalSpeed) < this.knockbackAttributes.speedToTrigger)
                        {
                            return;
                        }
                        break;
                    case DIRECTION.right:
                        // only moving right with a certain amount of velocity
                        if (!physics.isMovingRight ||
                            FixedMath.Abs(physics.horizontalSpeed) < this.knockbackAttributes.speedToTrigger)
                        {
                            return;
                        }
                        break;
                }
            }
            Vector3 vector = Vector3.zero;
            // Mathf.Sign returns 1 for zero, so an equal x pushes right. Example: target x 3, core
            // x 5, force 10, horizontal modifier 0.5 and vertical modifier 1 give the vector (-5,
            // 10, 0).
            vector.x = Mathf.Sign(aCollider.transform.position.x - this.knockbackAttributes.coreObject.transform.position.x);
            vector.y += this.knockbackAttributes.verticalForceModifier * this.knockbackAttributes.knockbackForce;
            vector.x *= this.knockbackAttributes.horizontalForceModifier * this.knockbackAttributes.knockbackForce;

            if (NetRandom.LogEnabled)
            {
                NetRandom.Log(string.Format("Knocking back {0} with force of {1}.", aCollider.gameObject.name, vector.ToString("G4")));
            }

            if (this.knockbackAttributes.removesBackpack && playerSharedData.PlayerBackpack.HasBackpack)
            {
                playerSharedData.PlayerBackpack.DropBackpack(new Vector3(), false, false);
            }

            physics.SetupKnockback(this.knockbackAttributes.knockbackForce, this.knockbackAttributes.knockbackStunTime, vector, this.knockbackAttributes.bounces, this.knockbackAttributes.doesStun);
            // If the target reports being knocked back after setup, its knockback is reset.
            // Otherwise its StateMachine gets a Knockback message, so that path needs a
            // StateMachine on the collider's object.
            if (physics.IsKnockedBack)
            {
                physics.ResetKnockback();
            }
            else
            {
                StateMachine stateMachine = aCollider.GetComponent<StateMachine>();
                stateMachine.ReceiveMessage("Knockback");
            }
        }
    }

    private void ResetJetpackTime(Collider2D aCollider)
    {
        JetpackSharedData jetpack = aCollider.gameObject.GetComponent<JetpackSharedData>();
        if (jetpack != null)
        {
            jetpack.ResetJetpackTime();
        }
    }

    /// <summary>
    /// Compares transform positions, not collider bounds, and equality passes. For example, up
    /// accepts a collider at or above this object's y.
    /// </summary>
    private bool IsInValidDirection(Collider2D aCollider)
    {
        switch (this.allowedCollisionDirection)
        {
            case DIRECTION.up:
                return aCollider.transform.position.y >= this.transform.position.y;
            
            case DIRECTION.down:
                return aCollider.transform.position.y <= this.transform.position.y;
            
            case DIRECTION.left:
                return aCollider.transform.position.x <= this.transform.position.x;

            case DIRECTION.right:
                return aCollider.transform.position.x >= this.transform.position.x;
                
            // Any other direction, such as all or none, allows the collision.
            default:
                return true;
        }
    }

    private void DeathOnCollision()
    {
        if (this.gibs != null)
        {
            Singleton<LootDropper>.Instance.DropObjects(this.gibs);
        }

        // GetPersistentEventCount counts only listeners set in the inspector. Listeners added only
        // in code therefore neither stop the object from being repooled or destroyed nor get
        // invoked.
        if (this.destructionAttributes.deathAction.GetPersistentEventCount() > 0)
        {
            this.destructionAttributes.deathAction.Invoke();
        }
        else
        {
            // A pooled object goes back to its pool instead of being destroyed.
            PoolableObject poolableObject = this.GetComponent<PoolableObject>();
            if (poolableObject != null)
            {
                poolableObject.RePool();
            }
            else
            {
                Destroy(this.gameObject);
            }
        }
    }
}
