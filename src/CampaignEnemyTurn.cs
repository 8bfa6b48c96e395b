/*
 * Plays one enemy turn of the campaign map. After a timed alert, it collects every non-alien
 * territory that borders an alien one, picks one of them through a chain of random rolls, and
 * either captures or damages it. A capture happens when a roll falls under a score built from the
 * summed levels of the neighbouring alien territories minus the target's level, or whenever the
 * target is unoccupied. The turn ends by sending "Lose" to the parent state machine if the player
 * has lost, and "Finished" otherwise. After an attack that leaves the player lost, both messages
 * are sent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CampaignEnemyTurn : State
{
    public float alertDisplayTime;
    public string alertText;

    /// <summary>
    /// Rebuilt at the start of each turn. Because it is a set, a territory that borders several
    /// alien territories is listed once.
    /// </summary>
    private HashSet<CampaignTerritoryNode> actionableNodes;

    /// <summary>
    /// Tuning values for the rolls below; each is compared against or combined with a
    /// NetRandom.Range(0, 100) result.
    /// </summary>
    public float nodeLevelWeight = 1;
    public float nodeOccupiedWeight = 1;
    public float winChance = 1;
    public float attackStrengthMultiplier = 2;

    public override List<string> SetupTransitionKeys()
    {
        List<string> transitionMessages = new List<string>();
        transitionMessages.Add("Finished");
        transitionMessages.Add("Lose");
        return transitionMessages;
    }

    public override void Initialize()
    {
        base.Initialize();

    }

    public override void DoEnable()
    {
        base.DoEnable();
        // The whole turn runs as a coroutine so the alert can be waited out; DoAction does
        // nothing.
        StartCoroutine(ProcessAction());
    }

    public override void DoAction()
    {
     
    }

    IEnumerator ProcessAction()
    {
        // The alert finishes before any territory is examined or changed.
        yield return StartCoroutine(DisplayAlert());

        actionableNodes = new HashSet<CampaignTerritoryNode>();

        foreach (CampaignTerritoryNode territoryNodes in CampaignManager.territoryNodes.Values)
        {
            if (territoryNodes.data.faction == CampaignTerritoryNode.FACTION.Alien)
            {
                GameObject[] adjacent = territoryNodes.adjacentNodes;
                for (int i = 0; i < adjacent.Length; i++)
                {
                    GameObject connectedNodeObject = adjacent[i];
                    CampaignTerritoryNode connectedNodeComponent = connectedNodeObject.GetComponent<CampaignTerritoryNode>();

                    if (connectedNodeComponent.data.faction != CampaignTerritoryNode.FACTION.Alien)
                    {
                        actionableNodes.Add(connectedNodeComponent);
                    }
                }
            }
        }

        if (actionableNodes.Count > 0)
        {
            CampaignTerritoryNode targetTerritory = null;
            // The first candidate is taken outright. Each later candidate replaces the current
            // pick if either of two independent rolls succeeds, so the outcome depends on the
            // set's iteration order.
            foreach (CampaignTerritoryNode territory in actionableNodes)
            {
                if (targetTerritory != null)
                {
                    int tempRandom = NetRandom.Range(0, 100);
                    // The threshold uses the current pick's level, not the candidate's. With
                    // nodeLevelWeight 1 and a pick of level 2, the roll must fall under 3 to
                    // switch.
                    if (tempRandom < nodeLevelWeight + targetTerritory.data.level)
                    {
                        targetTerritory = territory;
                    }

                    tempRandom = NetRandom.Range(0, 100);
                    // The second roll switches on the threshold nodeOccupiedWeight alone.
                    if (tempRandom < nodeOccupiedWeight)
                    {
                        targetTerritory = territory;
                    }
                }
                else
                {
                    targetTerritory = territory;
                }

            }

            // Attack strength starts as the summed level of every alien territory adjacent to the
            // chosen target.
            int territoryAttackRoll = 0;
            GameObject[] adjacentNodes = targetTerritory.adjacentNodes;
            for (int i = 0; i < adjacentNodes.Length; i++)
            {
                GameObject connectedNodeObject = adjacentNodes[i];
                CampaignTerritoryNode connectedNodeComponent = connectedNodeObject.GetComponent<CampaignTerritoryNode>();

                if (connectedNodeComponent.data.faction == CampaignTerritoryNode.FACTION.Alien)
                {
                    territoryAttackRoll += connectedNodeComponent.data.level;
                }
            }

            // Example: winChance 1, multiplier 2, alien neighbours of levels 3 and 2, and target
            // level 1 give 1 + 2 × (5 − 1) = 9, so the roll must be under 9. Fractional results
            // are truncated by the int cast.
            territoryAttackRoll = (int)(winChance + ((attackStrengthMultiplier) * (territoryAttackRoll - targetTerritory.data.level)));
            int resultOfTurnRoll = NetRandom.Range(0, 100);
            // An unoccupied target is captured whatever the roll; otherwise a failed roll only
            // damages it.
            if (resultOfTurnRoll < territoryAttackRoll || targetTerritory.data.faction == CampaignTerritoryNode.FACTION.Unoccupied)
            {
                targetTerritory.UpdateTerritory(CampaignTerritoryNode.FACTION.Alien);
            }
            else
            {
                targetTerritory.DamageTerritory();
            }

            if (CampaignManager.HasPlayerLostCampaign())
            {
                CampaignManager.currentVictoryState = CampaignManager.VICTORY_STATE.playerLost;
                parentStateMachine.ReceiveMessage("Lose");
            }

            parentStateMachine.ReceiveMessage("Finished");
        }
        else
        {
            // With no bordering targets the turn sends only "Lose" when the player has lost, and
            // "Finished" otherwise.
            if (CampaignManager.HasPlayerLostCampaign())
            {
                CampaignManager.currentVictoryState = CampaignManager.VICTORY_STATE.playerLost;
                parentStateMachine.ReceiveMessage("Lose");
            }
            else
            {
                parentStateMachine.ReceiveMessage("Finished");
            }
        }
    }

    IEnumerator DisplayAlert()
    {
        // Shows the alert text, waits alertDisplayTime seconds through NetWaitFor, then hides it.
        CampaignManager.DisplayAlert(alertText);
        yield return NetWaitFor.Seconds(this, alertDisplayTime);
        CampaignManager.HideAlert();
    }

}
