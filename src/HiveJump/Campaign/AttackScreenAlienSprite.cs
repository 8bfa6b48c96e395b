/*
 * Gives an alien on the attack screen a random look on each enable and plays its death animation.
 * Enabling overwrites any spriteType set beforehand and fires the matching Animator trigger.
 * PlayAnimation fires Death and can wait frame by frame until AnimationComplete is called.
 */
using System.Collections;
using UnityEngine;

namespace HiveJump.Campaign
{
    public class AttackScreenAlienSprite : MonoBehaviour
    {
        public enum AnimationType
        {
            Death
        }

        public enum SpriteType
        {
            Flier,
            Dave
        }

        public SpriteType spriteType;
        private Animator animator;
        private bool animationComplete;

        private void Awake()
        {
            animator = GetComponent<Animator>();
        }

        private void OnEnable()
        {
            // Integer Random.Range excludes its upper bound, so this gives 0 or 1, Flier or Dave;
            // a third member would never be picked unless 2 is raised.
            spriteType = (SpriteType)Random.Range(0, 2);

            switch (spriteType)
            {
                case SpriteType.Flier:
                    animator.SetTrigger(SpriteType.Flier.ToString());
                    break;
                case SpriteType.Dave:
                    animator.SetTrigger(SpriteType.Dave.ToString());
                    break;
            }
        }

        public IEnumerator PlayAnimation(AnimationType animationType, bool waitForCompletion)
        {
            animationComplete = false;

            if (animationType == AnimationType.Death)
            {
                animator.SetTrigger(AnimationType.Death.ToString());
            }

            if (waitForCompletion)
            {
                // If AnimationComplete is never called, this loop never exits.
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
}
