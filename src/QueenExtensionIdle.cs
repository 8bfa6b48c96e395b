/*
 * An idle state with no transition keys of its own. When enabled, it asks the QueenExtension on
 * the same object to update its idle.
 */
using System.Collections.Generic;
using UnityEngine;

public class QueenExtensionIdle : State
{
    public override List <string> SetupTransitionKeys ()
    {
        // Left empty on purpose, so this state offers no transition key of its own.
        var keys = new List <string> ();

        return keys;
    }

    public override void Initialize ()
    {
        base.Initialize ();

        extension = GetComponent <QueenExtension> ();
    }

    public override void DoEnable ()
    {
        base.DoEnable ();

        extension.UpdateIdle ();
    }

    public override void DoDisable ()
    {
        base.DoDisable ();
    }

    private QueenExtension extension;
}
