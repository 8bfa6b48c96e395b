using UnityEngine;

/// <summary>
/// The persistent dialogue panel: which NPC (or, with none, which dialogue) is being talked to
/// and which player started the talk.
/// </summary>
public class DialogueUI : MonoBehaviour
{
	[SerializeField]
	private Canvas dialogueCanvas;

	[HideInInspector]
	public NPC targetNPC;
	[HideInInspector]
	public DialoguerDialogues dialogueKey;

	private PlayerDescription engagedPlayerDescription;

	public PlayerDescription EngagedPlayerDescription
	{
		get { return engagedPlayerDescription; }
		set { engagedPlayerDescription = value; }
	}

	public Canvas DialogueCanvas
	{
		get
		{
			if (dialogueCanvas == null)
				dialogueCanvas = GetComponentInChildren<Canvas>(true);
			return dialogueCanvas;
		}
	}
}
