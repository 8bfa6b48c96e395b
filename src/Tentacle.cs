/*
 * Pooled attack object that sets the Indicate trigger, then after an optional delay the Emerge
 * trigger, and damages Health components while its attack window is open. ActivateAttack and
 * DeactivateAttack open and close that window; while it is open, each Update checks the damage
 * collider for overlaps on the chosen layers. Initialize must run before Activate or Update, since
 * it sets up the animator and trigger helper.
 */
using UnityEngine;

public class Tentacle : PoolableObject
{
    [SerializeField]
    private Health.DamageTYPE damageType = Health.DamageTYPE.phys;

    [Header("Attack/Damage")]
    [SerializeField]
    private Collider2D damageCollider;

    [SerializeField]
    private LayerMask collisionLayers;

    [SerializeField]
    private int damage;

    private NetTriggerHelper triggerHelper;

    private Animator animator;

    private bool active;

    public override void Initialize()
    {
        base.Initialize();

        animator = GetComponent<Animator>();
        triggerHelper = new NetTriggerHelper(collisionLayers, 4);
    }

    public void Activate(float aDelay = 0)
    {
        animator.SetTrigger("Indicate");
        StartCoroutine(ProcessActivation(aDelay));
    }

    private System.Collections.IEnumerator ProcessActivation(float aDelay)
    {
        // With zero or negative delay, Emerge is set in the same frame as Indicate.
        if (aDelay > 0)
        {
            yield return NetWaitFor.Seconds(this, aDelay);
        }

        animator.SetTrigger("Emerge");
    }

    protected void Update()
    {
        if (active)
        {
            // Only colliders the helper reports as entering are damaged; when nothing overlaps,
            // that search is skipped.
            int count = triggerHelper.UpdateFor(damageCollider);
            if (count > 0)
            {
                count = triggerHelper.FindEntering();
                for (int i = 0; i < count; i++)
                {
                    ApplyDamage(triggerHelper.entering[i]);
                }
            }
        }
    }

    private void ApplyDamage(Collider2D aCollider)
    {
        Health health = aCollider.GetComponent<Health>();
        if (health != null)
        {
            health.DoDamage(damage, gameObject, damageType);
        }
    }

    public void ActivateAttack()
    {
        active = true;
    }

    public void DeactivateAttack()
    {
        active = false;
    }
}
