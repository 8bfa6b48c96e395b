/*
 * Scrolls a list of names from top to bottom in a ScrollRect, waits repeatDelay seconds, and
 * starts again, looping until the object is destroyed. Setup must run before ScrollNames because
 * it fetches the ScrollRect and counts the lines.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class MemorialWallUI : BaseUIController
{
	public const string scrollPadding = "\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n";
	public const string titlePadding = "\n\n\n\n";

	[SerializeField]
	private Text namesTextField;
	[SerializeField]
	private float scrollSpeed = 0.1f;
	[SerializeField]
	private float repeatDelay = 3;

	private ScrollRect scrollRect;
	private int lineCount;

	public void Setup(string aMemorialWallText)
	{
		scrollRect = GetComponent<ScrollRect>();
		namesTextField.text = aMemorialWallText;
		// Split always returns at least one element, so lineCount is never zero. More lines make
		// each frame advance less, which keeps the scroll rate per line steady.
		lineCount = aMemorialWallText.Split('\n').Length;
	}

	public void ScrollNames()
	{
		StartCoroutine(ProcessScrolling());
	}

	IEnumerator ProcessScrolling()
	{
		scrollRect.verticalNormalizedPosition = 1;

		float currentTime = 0;
		do
		{
			yield return null;
			// Progress per second is scrollSpeed / lineCount, so with the default 0.1 and 20 lines
			// it advances 0.005 per second and takes 200 seconds of NetTime.
			currentTime += (scrollSpeed / lineCount) * NetTime.deltaTime;
			// Moves from 1 (top) to 0.01, stopping just short of the bottom.
			scrollRect.verticalNormalizedPosition = Mathf.Lerp(1, .01f, currentTime);
		}while(currentTime < 1);

		// Each pass starts Repeat, which starts a new pass, so the cycle runs until the coroutines
		// are stopped in OnDestroy.
		StartCoroutine(Repeat());
	}

	IEnumerator Repeat()
	{
		yield return NetWaitFor.Seconds(this, repeatDelay);
		StartCoroutine(ProcessScrolling());
	}

	void OnDestroy()
	{
		StopAllCoroutines();
	}
}
