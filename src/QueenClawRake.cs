/*
 * A queen claw state that triggers the "Rake" animation and arms the claw's OnCollision listener
 * only between StartAttack and DoDisable. Initialize disarms it first, so the listener stays off
 * until the swing is under way. "Finished" is the only transition key.
 */
using System.Collections.Generic;
using UnityEngine;

public class QueenClawRake : State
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

        // Disarmed up front so contact before StartAttack is not reported.
        clawCollider.isListening = false;
    }

    public override void DoEnable ()
    {
        base.DoEnable ();

        foreach (var animator in extension.SharedData.Animators)
        {
            animator.SetTrigger (extension.AnimationPrefix + "Rake");
        }
    }

    public void StartAttack ()
    {
        clawCollider.isListening = true;
    }

    public override void DoDisable ()
    {
        base.DoDisable ();

        // Disarmed on leaving the state, so the listener is off again before the next rake.
        clawCollider.isListening = false;
    }

    [SerializeField]
    private OnCollision clawCollider;

    private QueenExtension extension;
}
