/*
 * Plays the end-of-mission victory or defeat banner. Show sets the label, fires an Animator
 * trigger and then, as a coroutine, waits either until the animation leaves its end state or for
 * one fixed second. Awake caches the Animator and the child Text, so Show must not run before
 * Awake.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace HiveJump.Campaign
{
	public class AlienAttackScreenResult : MonoBehaviour
	{
		private Animator animator;
		private Text text;

		public IEnumerator Show(bool victory, bool fadeVersion = true)
		{
			this.SetupText(victory);
			string stateName = !victory ? "EndMissionAnim - Defeat" : "EndMissionAnim - Victory";
			if (fadeVersion)
			{
				this.animator.SetTrigger((!victory) ? "Defeat" : "Victory");
				yield return null;
			}
			else
			{
				this.animator.SetTrigger(victory ? "Victory_NoFade" : "Defeat_NoFade");
			}
			if (fadeVersion)
			{
				// The fade path waits while base layer 0 stays in the named state; the frame
				// yielded after the trigger gives the animator time to enter that state first.
				while (this.animator.GetCurrentAnimatorStateInfo(0).IsName(stateName))
				{
					yield return null;
				}
			}
			else
			{
				yield return new WaitForSeconds(1f);
			}
			yield break;
		}

		private void Awake()
		{
			this.animator = base.GetComponent<Animator>();
			this.text = base.GetComponentInChildren<Text>();
		}

		private void SetupText(bool victory)
		{
			if (victory)
			{
				this.text.text = "VICTORY";
			}
			else
			{
				this.text.text = "DEFEAT";
			}
		}
	}
}
