/*
 * Initializes Dialoguer on Awake and draws an immediate-mode button that starts dialogue 3 when
 * clicked.
 */
using UnityEngine;

public class DialoguerExampleStart : MonoBehaviour {

	
	private void Awake () {
		Dialoguer.Initialize();
	}

	private void OnGUI () {
		if (GUI.Button(new Rect(10, 10, 100, 30), "Start!")) {
			Dialoguer.StartDialogue(3);
		}
		string str = "Open this file (DialoguerExampleStart.cs) to see how to start using Dialoguer";
		GUI.Label(new Rect(10, 50, 500, 500), str); 
	}
}
