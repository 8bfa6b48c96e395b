/*
 * Shows a timed speech bubble. PlayShoutAnimation maps a placement to an Animator integer, sets
 * the text, triggers Display, waits shoutDuration seconds and then triggers Hide. Awake caches the
 * Animator and the first child Text, including an inactive one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace HiveJump.Campaign
{
	public class BattleShoutDialog : MonoBehaviour
	{
		private Animator animator;

		private Text text;

		public float shoutDuration = 2f;

		private void Awake()
		{
			this.animator = base.GetComponent<Animator>();
			this.text = base.GetComponentInChildren<Text>(true);
		}

		public IEnumerator PlayShoutAnimation(string shoutText, AttackScreenSprite.ShoutPlacement shoutPlacement)
		{
			int positionNumber = 0;
			// Placements are numbered in reverse order, DownRight as 0 up to UpLeft as 5; any
			// placement not listed keeps 0.
			switch (shoutPlacement)
			{
			case AttackScreenSprite.ShoutPlacement.UpLeft:
				positionNumber = 5;
				break;
			case AttackScreenSprite.ShoutPlacement.UpCenter:
				positionNumber = 4;
				break;
			case AttackScreenSprite.ShoutPlacement.UpRight:
				positionNumber = 3;
				break;
			case AttackScreenSprite.ShoutPlacement.DownLeft:
				positionNumber = 2;
				break;
			case AttackScreenSprite.ShoutPlacement.DownCenter:
				positionNumber = 1;
				break;
			case AttackScreenSprite.ShoutPlacement.DownRight:
				positionNumber = 0;
				break;
			}
			this.text.text = shoutText;
			this.animator.SetInteger("Position", positionNumber);
			this.animator.SetTrigger("Display");
			yield return new WaitForSeconds(this.shoutDuration);
			this.animator.SetTrigger("Hide");
			yield break;
		}
	}
}
