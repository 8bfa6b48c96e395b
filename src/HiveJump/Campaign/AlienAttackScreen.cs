/*
 * Plays the campaign's mech-defense animation over a fort. A coroutine fills in the fort labels,
 * activates the screen and switches on alien sprites. It then waits in turn on the child mech's
 * show animation, the result banner and the mech's hide animation, and finally deactivates the
 * screen. All child components are looked up once in Awake. The mech calls back into OnMechStomp,
 * which plays a death animation on each alien sprite that was switched on and zeroes the swarm
 * label. Two helper coroutines drain a progress bar and count a jumper label between two values
 * over a set time.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Rewired;

namespace HiveJump.Campaign
{
    public class AlienAttackScreen : MonoBehaviour
	{
		public Text troopCountText;
		public Text fortNameText;
		public Text waveCountText;
		public Image progressBarImage;
		/// <summary>
		/// Collected with includeInactive set to true, so sprites that start disabled are still
		/// found and can be switched on later.
		/// </summary>
		AttackScreenSprite[] humanSprites;
		AttackScreenAlienSprite[] alienSprites;
		public AlienAttackScreenProp[] props;
		AlienAttackScreenResult screenResult;
		AlienAttackScreenMech mech;
		/// <summary>
		/// Seconds ProcessWave takes to drain the progress bar from full to empty.
		/// </summary>
		public float waveDuration = 2.0f;
		FMOD.Studio.EventInstance battleSounds;
		BattleShoutDialog battleShoutDialog;
		JumperShout jumperShout;

		//Dialog offsets
		public Vector3 dialogOffsetUL = new Vector3(-2.2f, 1.0f, 0.0f);
		public Vector3 dialogOffsetUC = new Vector3(0.0f, 1.0f, 0.0f);
		public Vector3 dialogOffsetUR = new Vector3(2.0f, 1.0f, 0.0f);
		public Vector3 dialogOffsetDL = new Vector3(-2.2f, -1.0f, 0.0f);
		public Vector3 dialogOffsetDC = new Vector3(0.0f, -1.5f, 0.0f);
		public Vector3 dialogOffsetDR = new Vector3(2.0f, -1.0f, 0.0f);
		
		void Awake()
		{
			screenResult = GetComponentInChildren<AlienAttackScreenResult>();
			props = GetComponentsInChildren<AlienAttackScreenProp>();
			mech = GetComponentInChildren<AlienAttackScreenMech>();
			humanSprites = GetComponentsInChildren<AttackScreenSprite>(true);
			alienSprites = GetComponentsInChildren<AttackScreenAlienSprite>(true);
			battleShoutDialog = GetComponentInChildren<BattleShoutDialog>();
			jumperShout = GetComponentInChildren<JumperShout>();
			battleSounds = FMODUnity.RuntimeManager.CreateInstance("event:/Campaign UI/STRAT_BATTLE_AMBIANCE");
		}

		public IEnumerator ShowMechAttackScreen(string fortName, int aliens)
		{
			fortNameText.text = fortName;
			troopCountText.text = string.Empty;
			waveCountText.text = "Swarms: " + aliens.ToString();
			this.gameObject.SetActive(true);

			yield return null;

			AudioController.PlayOneShot("event:/Campaign UI/STRAT_MECH_STOMP", this.transform.position);

			//Clear the props.
			foreach (AlienAttackScreenProp prop in props)
			{
				prop.gameObject.SetActive(false);
			}
			
			//Add all the alien sprites.
			ShuffleBag<int> shuffleBag = new ShuffleBag<int>();

			// The bag holds indices 0 to 4, so only the first five alien sprites can be chosen;
			// each Pick below draws one index per swarm.
			for (int i = 0; i < 5; i++)
			{
				shuffleBag.Add(i);
			}

			for (int j = 0; j < aliens; j++)
			{
				int index = shuffleBag.Pick();
				alienSprites[index].gameObject.SetActive(true);
			}

			// OnMechStomp is handed to the mech so the alien deaths play when the mech triggers
			// them, and the whole mech animation is awaited before the result is shown.
			yield return StartCoroutine(mech.ShowMech(OnMechStomp));

			AudioController.PlayOneShot("event:/Campaign UI/STRAT_BATTLE_WON", this.transform.position);
			yield return StartCoroutine(screenResult.Show(true, true));
			
			yield return StartCoroutine(mech.HideMech());
			
			this.gameObject.SetActive(false);
		}

		public void OnMechStomp()
		{
			//Show all the alien sprite death animations.
			foreach (AttackScreenAlienSprite alien in alienSprites)
			{
				// Only the sprites switched on in ShowMechAttackScreen die; each one plays its own
				// death sound.
				if (alien.gameObject.activeSelf)
				{
					AudioController.PlayOneShot("event:/Campaign UI/STRAT_ALIEN_DEATH", this.transform.position);
					StartCoroutine(alien.PlayAnimation(AttackScreenAlienSprite.AnimationType.Death, false));
				}
			}

			waveCountText.text = "Swarms: 0";
		}

		IEnumerator ProcessWave()
		{
			float timeElapsed = 0.0f;

			progressBarImage.fillAmount = 1.0f;

			do
			{
				// The fill falls linearly from 1 to 0. With waveDuration 2 and 0.5 s elapsed, the
				// bar reads 0.75. The fill is set before time advances, so the last value shown
				// can sit just above zero.
				progressBarImage.fillAmount = Mathf.Lerp(1.0f, 0.0f, timeElapsed / waveDuration);

				timeElapsed += Time.deltaTime;

				yield return null;
			}
			while (timeElapsed < waveDuration);
		}

		IEnumerator LerpScore(Text text, int initialScore, int targetScore, float duration)
		{
			float timeElapsed = 0.0f;

			do
			{
				// Time advances before the lerp, so the first frame already shows progress.
				// Mathf.Lerp clamps t to 1, so an overshooting frame still shows exactly
				// targetScore. Counting 0 to 100 over 2 s shows "Jumpers: 25" at 0.5 s, with the
				// cast truncating any fraction.
				timeElapsed += Time.deltaTime;
				float current = Mathf.Lerp(initialScore, targetScore, timeElapsed / duration);
				text.text = "Jumpers: " + ((int)current).ToString();

				yield return null;
			}
			while (timeElapsed < duration);
		}
    }
}
