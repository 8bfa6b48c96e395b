/*
 * Gives an attack-screen unit its look and plays its death animation through the attached
 * Animator. On enable it fires the trigger named after spriteType. PlayAnimation fires Death and,
 * if asked, yields each frame until AnimationComplete sets the shared flag, so that call must
 * follow the trigger or the wait never ends.
 */
using System.Collections;
using UnityEngine;

public class AttackScreenSprite : MonoBehaviour
{
    public enum AnimationType
    {
        Death
    }

    public enum SpriteType
    {
        Jumper,
        Scout,
        Bruiser,
        Robo
    }

    public enum ShoutPlacement
    {
        UpLeft,
        UpCenter,
        UpRight,
        DownLeft,
        DownCenter,
        DownRight
    }

    /// <summary>
    /// Filled in Awake, which Unity runs before OnEnable, so the trigger calls below find it set.
    /// </summary>
    private Animator animator;
    public SpriteType spriteType;
    private bool animationComplete;

    public ShoutPlacement shoutPlacement = ShoutPlacement.UpCenter;

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    private void OnEnable()
    {
        switch (spriteType)
        {
            case SpriteType.Jumper:
                animator.SetTrigger(SpriteType.Jumper.ToString());
                break;
            case SpriteType.Scout:
                animator.SetTrigger(SpriteType.Scout.ToString());
                break;
            case SpriteType.Bruiser:
                animator.SetTrigger(SpriteType.Bruiser.ToString());
                break;
            case SpriteType.Robo:
                animator.SetTrigger(SpriteType.Robo.ToString());
                break;
        }
    }

    public IEnumerator PlayAnimation(AnimationType animationType, bool waitForCompletion)
    {
        // Cleared before the trigger so a completion left over from an earlier play cannot end
        // this wait at once.
        animationComplete = false;

        if (animationType == AnimationType.Death)
        {
            animator.SetTrigger(AnimationType.Death.ToString());
        }

        if (waitForCompletion)
        {
            while (!animationComplete)
            {
                yield return null;
            }
        }
    }

    public void AnimationComplete()
    {
        animationComplete = true;
    }
}
