/*
 * Shows the report once its coroutine is started: the Menu appears, the title reflects the
 * outcome, then the campaign statistics are added one line at a time, each followed by a lineDelay
 * pause.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace HiveJump.Campaign
{
	/// <summary>
	/// The end-of-campaign summary beside its Menu: writes the campaign statistics and shows the menu.
	/// </summary>
	[RequireComponent(typeof(Menu))]
	public class CampaignReportCard : MonoBehaviour
	{
		public Text titleText;
		public Text statisticsText;
		/// <summary>
		/// Seconds waited after each statistics line; with 13 lines at 0.1 the reveal takes about
		/// 1.3 seconds.
		/// </summary>
		public float lineDelay = 0.1f;

		public IEnumerator ShowReportCard(bool victory)
		{
			CampaignInfo info = CampaignInfo.Instance;
			// The values are read into strings when the coroutine starts, so later changes to
			// CampaignInfo are not shown.
			string[] lines =
			{
				"Forts built: " + info.fortsBuilt,
				"Forts lost: " + info.fortsLost,
				"Reinforcements ordered: " + info.reinforcementsOrdered,
				"Troops lost: " + info.troopsLost,
				"Goo spent: " + info.gooSpent,
				"Traps sprung: " + info.trapsSprung,
				"Mech defenses: " + info.mechDefenses,
				"Bombardments: " + info.bombardments,
				"Sonar scans: " + info.sonarScans,
				"Psychic readings: " + info.psychicReadings,
				"Alien waves killed: " + info.alienWavesKilled,
				"Hives cleared: " + info.hivesCleared,
				"Queens eliminated: " + info.queensEliminated
			};

			GetComponent<Menu>().Display(true);

			if (titleText != null)
			{
				titleText.text = victory ? "Campaign Won" : "Campaign Lost";
			}

			if (statisticsText != null)
			{
				// Cleared first so that a second run does not append to the previous report.
				statisticsText.text = string.Empty;

				foreach (string line in lines)
				{
					statisticsText.text += line + "\n";
					yield return new WaitForSeconds(lineDelay);
				}
			}
		}
	}
}
