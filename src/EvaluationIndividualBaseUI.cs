/*
 * Base for evaluation panels: Initialize stores the StatsManager, and UpdateDisplay does nothing
 * until overridden.
 */
using UnityEngine;

public class EvaluationIndividualBaseUI : MonoBehaviour 
{
	protected StatsManager statsManager;

	public virtual void UpdateDisplay()
    {
		
	}

    public virtual void Initialize(StatsManager aStatsManager, PlayerDescription aPlayerDescription = null)
    {
		statsManager = aStatsManager;
	}
}
