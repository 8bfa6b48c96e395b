/*
 * Pooled platform that sets the "Create" trigger on Activate. When repooled with an animator, it
 * sets "Death" and delays the base RePool until the "Dying"-tagged animation ends; without an
 * animator, it repools at once. Initialize caches the sprite renderer.
 */
using UnityEngine;

public class WallPlatform : PoolableObject
{

    [SerializeField]
    private Animator animator;

    private SpriteRenderer spriteRenderer;
    public SpriteRenderer SpriteRenderer { get { return spriteRenderer; } }

    public override void Initialize()
    {
        base.Initialize();
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void Activate()
    {
        if (animator != null)
        {
            animator.SetTrigger("Create");
        }
    }

    public override void RePool()
    {
        if (animator != null)
        {
            animator.SetTrigger("Death");
            StartCoroutine(MecanimAnimator.WaitForAnimationByTag(animator, "Dying", 0, FinishRepool, this, 0.01f));
        }
        else
        {
            base.RePool();
        }
    }

    private void FinishRepool()
    {
        base.RePool();
    }
}
