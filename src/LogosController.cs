using System.Collections;
using UnityEngine;

/// <summary>
/// Plays the start-up logos one after another: each logo's animation ends by calling NextLogo
/// (through its LogoAnimator), and after the last one the main menu is loaded once the
/// application has finished loading.
/// </summary>
public class LogosController : MonoBehaviour
{
	[SerializeField]
	private LogoAnimator[] logos = new LogoAnimator[0];

	private int currentLogo = -1;

	void Awake()
	{
		// The settings must exist before ApplicationLoadingManager starts and reads them.
		Singleton<GameInfoManager>.Instance.Initialize();

		foreach (LogoAnimator logo in logos)
			logo.gameObject.SetActive(false);
	}

	void Start()
	{
		NextLogo();
	}

	public void NextLogo()
	{
		if (currentLogo >= logos.Length)
			return;

		if (currentLogo >= 0)
			logos[currentLogo].gameObject.SetActive(false);

		currentLogo++;
		if (currentLogo < logos.Length)
		{
			LogoAnimator logo = logos[currentLogo];
			if (logo.Canvas != null)
				CameraUtilities.AttachCameraToCanvas(logo.Canvas);
			logo.gameObject.SetActive(true);
		}
		else
		{
			StartCoroutine(LoadMainMenu());
		}
	}

	private IEnumerator LoadMainMenu()
	{
		// One frame first, so ApplicationLoadingManager has started even when there are no logos.
		do
		{
			yield return null;
		}
		while (ApplicationLoadingManager.InProgress);

		Singleton<GameInfoManager>.Instance.LoadScene(GameInfoManager.SceneMainMenu);
	}
}
