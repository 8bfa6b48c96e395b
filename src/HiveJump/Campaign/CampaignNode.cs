using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace HiveJump.Campaign
{
	/// <summary>
	/// One territory on the campaign map: its saved data, its neighbours and its icon.
	/// </summary>
	public class CampaignNode : MonoBehaviour
	{
		public CampaignNodeData nodeData = new CampaignNodeData();
		public List<CampaignNode> connectedNodes = new List<CampaignNode>();

		public Image nodeImage;
		public Animator nodeAnimator;
		public Sprite unoccupiedSprite;
		public Sprite humanSprite;
		public Sprite unknownHiveSprite;
		// Indexed by hiveLevel - 1 once the hive was scanned.
		public Sprite[] hiveSprites;
		public GameObject queenIcon;
		[FMODUnity.EventRef]
		public string smallBlipSound = "event:/Campaign UI/STRAT_BLIP_SMALL";

		public void PlaySmallBlipPing()
		{
			AudioController.PlayOneShot(smallBlipSound, transform.position);
		}

		/// <summary>
		/// Triggers the node animation named after the type; with waitForCompletion it returns when
		/// the animator's current state has played once.
		/// </summary>
		public IEnumerator PlayNodeAnimation(NodeAnimationType animationType, bool waitForCompletion)
		{
			if (nodeAnimator == null)
			{
				yield break;
			}

			nodeAnimator.SetTrigger(animationType.ToString());

			if (waitForCompletion)
			{
				yield return null;

				while (nodeAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
				{
					yield return null;
				}
			}
		}

		public void UpdateNodeImage()
		{
			Sprite sprite = unoccupiedSprite;

			switch (nodeData.faction)
			{
				case Faction.Human:
					sprite = humanSprite;
					break;

				case Faction.Alien:
					sprite = (nodeData.scanned && hiveSprites != null && nodeData.hiveLevel >= 1 && nodeData.hiveLevel <= hiveSprites.Length)
						? hiveSprites[nodeData.hiveLevel - 1] : unknownHiveSprite;
					break;
			}

			if (nodeImage != null)
			{
				nodeImage.sprite = sprite;
			}

			if (queenIcon != null)
			{
				queenIcon.SetActive(nodeData.faction == Faction.Alien && nodeData.psyScanned && nodeData.hasQueen);
			}
		}
	}
}
