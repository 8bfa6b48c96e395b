/*
 * A queen claw state that triggers the "Shield" animation. When BecomeBroken is called, it swaps
 * the intact shield object for the broken one and deals clawBreakDamage to the queen's main
 * Health, with this object as the source. "Finished" is the only transition key.
 */
using System.Collections.Generic;
using UnityEngine;

public class QueenClawShield : State
{
    public override System.Collections.Generic.List <string> SetupTransitionKeys ()
    {
        System.Collections.Generic.List <string> list = new System.Collections.Generic.List <string> ();
        list.Add ("Finished");

        return list;
    }

    public override void Initialize ()
    {
        base.Initialize ();

        extension = GetComponent <QueenExtension> ();
    }

    public override void DoEnable ()
    {
        base.DoEnable ();

        foreach (var animator in extension.SharedData.Animators)
        {
            animator.SetTrigger (extension.AnimationPrefix + "Shield");
        }
    }

    public void BecomeBroken ()
    {
        // BecomeBroken has no guard, so each call repeats the swap and deals the damage again.
        shieldFull.SetActive (false);
        shieldBroken.SetActive (true);

        queenMainHealth.DoDamage (clawBreakDamage, gameObject);
    }

    public override void DoDisable ()
    {
        base.DoDisable ();
    }

    [SerializeField]
    private GameObject shieldFull;
    [SerializeField]
    private GameObject shieldBroken;

    [SerializeField]
    private Health queenMainHealth;

    /// <summary>
    /// The default of 5000 is applied to queenMainHealth once per BecomeBroken call.
    /// </summary>
    [SerializeField]
    private int clawBreakDamage = 5000;

    private QueenExtension extension;
}
