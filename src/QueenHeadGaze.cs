/*
 * A queen head attack state that, while active, checks colliders on targetLayers inside
 * gazeCollider's bounds against a cone aimed along the collider's rotation. Any collider within
 * deadZone radians of that aim is hit. A hit drains an active jetpack, or fires the current
 * utility of a hovering player, on every frame it is in the cone. It takes health damage only on
 * the single frames that ProcessAttack opens every damageRate seconds. StartAttack starts that
 * timing coroutine, and StopAttack and DoDisable stop it. "Finished" is the only transition key.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QueenHeadGaze : State
{
    public override List <string> SetupTransitionKeys ()
    {
        List <string> list = new List <string> ();
        list.Add ("Finished");

        return list;
    }

    public override void Initialize ()
    {
        base.Initialize ();

        extension = GetComponent <QueenExtension> ();

        triggerHelper = new NetTriggerHelper (targetLayers, 4);
    }

    public override void DoEnable ()
    {
        base.DoEnable ();

        // One random side is shared by every animator.
        facingRight = System.Convert.ToBoolean (NetRandom.Range (0, 2));
        foreach (var animator in extension.SharedData.Animators)
        {
            animator.SetBool (extension.AnimationPrefix + "Facing-Right", facingRight);
            animator.SetTrigger (extension.AnimationPrefix + "Gaze");
        }
    }

    public override void DoAction ()
    {
        base.DoAction ();

        if (active)
        {
            var bounds = gazeCollider.bounds;
            // Debug drawing of the search area and cone only; it has no effect on hits.
            NetTools.DrawBounds (bounds, Color.red * 0.5f);

            var origin = gazeCollider.transform.position;
            // Subtracting 90 degrees turns the collider's rotation into the gaze direction. A z of
            // 90 gives 0, pointing along +x, and a z of 0 points straight down.
            var angle  = Mathf.Deg2Rad * (gazeCollider.transform.eulerAngles.z - 90);

            if (!facingRight)
            {
                // Mirrors the aim to pi minus angle, so an angle of 0 becomes pi and points along
                // -x.
                angle = -angle + Mathf.PI;
            }

            // 0.18 radians is about 10.3 degrees on each side, so the hit cone is about 20.6
            // degrees wide. The range is used only for drawing, because the search area is the
            // collider's bounds.
            var deadZone = 0.18f;
            var range    = 20.0f;

            NetTools.DrawCone (origin, range, angle, deadZone, Color.red);

            // The search is an axis-aligned box taken from gazeCollider's bounds. It can return at
            // most as many colliders as gazedColliders holds, which is 16.
            var count = Physics2D.OverlapAreaNonAlloc (bounds.min, bounds.max, gazedColliders, targetLayers);
            for (int i = 0; i < count; i++)
            {
                var collider     = gazedColliders [i];
                var testPosition = collider.transform.position;

                // The offset is taken from the collider's transform position, not its nearest
                // point, and MathUtilities.Cycle is given the range -pi to pi.
                var testAngle = Mathf.Atan2 (testPosition.y - origin.y, testPosition.x - origin.x) - angle;
                testAngle = MathUtilities.Cycle (testAngle, -Mathf.PI, Mathf.PI);

                // The angle offset must lie within deadZone on either side.
                var isDamaged = Mathf.Abs (testAngle) < deadZone;

                if (isDamaged)
                {
                    // Health damage waits for the one-frame window from ProcessAttack, but the
                    // jetpack effect below applies on every frame the target is in the cone.
                    if (damageActive)
                    {
                        CollisionDamage (collider);
                    }

                    CollisionJetpack (collider);
                }

                NetTools.DrawBounds (collider.bounds, isDamaged ? Color.red : Color.green);
            }
        }
    }

    public void StartAttack ()
    {
        active = true;
        damageActive = true;

        StartCoroutine (ProcessAttack ());
    }

    private IEnumerator ProcessAttack ()
    {
        while (true)
        {
            // Opens damage for exactly one frame, then closes it for damageRate seconds. With
            // damageRate 0.1, a target in the cone is damaged about once every 0.1 seconds plus a
            // frame, until StopAllCoroutines ends the loop.
            damageActive = true;

            yield return NetWaitFor.Frames (1);
            damageActive = false;

            yield return NetWaitFor.Seconds (this, damageRate);
        }
    }

    public void StopAttack ()
    {
        active = false;
        damageActive = false;

        // This stops ProcessAttack, along with any other coroutine running on this component.
        StopAllCoroutines ();
    }

    private void CollisionDamage (Collider2D aCollider)
    {
        var health = aCollider.GetComponent <Health> ();
        if (health != null)
        {
            health.DoDamage (damage, gameObject, damageType);
        }
    }

    private void CollisionJetpack (Collider2D aCollider)
    {
        var jetpack = aCollider.GetComponent <JetpackSharedData> ();
        if (jetpack != null)
        {
            if (jetpack.JetpackActive)
            {
                // Reduces the jetpack time by its full initial amount.
                jetpack.ReduceJetpackTime (jetpack.initialJetpackTime);
            }
            else if (jetpack.HoverActive)
            {
                // A hovering target must also carry PlayerSharedData on the same object;
                // ActivateAbility is called only while its current utility is activated.
                var utilityManager = aCollider.GetComponent <PlayerSharedData> ().UtilityManager;
                if (utilityManager.CurrentUtility.Activated)
                {
                    utilityManager.CurrentUtility.ActivateAbility ();
                }
            }
        }
    }

    public override void DoDisable ()
    {
        base.DoDisable ();

        active       = false;
        damageActive = false;

        StopAllCoroutines ();
    }

    [SerializeField]
    private Collider2D gazeCollider;
    [SerializeField]
    private LayerMask  targetLayers;

    [SerializeField]
    private int damage;
    [SerializeField]
    [Tooltip ("How often the gaze can damage target layers")]
    private float      damageRate  = 0.1f;
    [SerializeField]
    private Health.DamageTYPE damageType = Health.DamageTYPE.phys;

    private QueenExtension extension;
    
    private bool facingRight = true;

    private bool active;
    private bool damageActive;

    private NetTriggerHelper triggerHelper;

    private readonly Collider2D[] gazedColliders = new Collider2D [16];
}
