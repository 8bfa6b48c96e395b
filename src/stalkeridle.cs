/*
 * Hides the stalker while idle: entering deactivates its GameObject and makes it invincible, and
 * leaving clears the invincibility.
 */
using UnityEngine;
using System.Collections.Generic;

public class StalkerIdle : State
{
    #region Fields

    private LaughingStalkerSharedData sharedData;

    #endregion

    #region Setup

    public override List<string> SetupTransitionKeys()
    {
        List<string> returnValue = new List<string>();

        returnValue.Add("Finished");

        return returnValue;
    }

    public override void Initialize()
    {
        base.Initialize();
        sharedData = GetComponent<LaughingStalkerSharedData>();
    }

    #endregion

    public override void DoEnable()
    {
        base.DoEnable();
		
        gameObject.SetActive(false);
        // The health stays invincible for as long as this state is the current one.
        sharedData.Health.isInvincible = true;
    }

    public override void DoDisable()
    {
        base.DoDisable();
        sharedData.Health.isInvincible = false;
    }
}
