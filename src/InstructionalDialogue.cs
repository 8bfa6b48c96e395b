/*
 * Opens one dialogue the first time an object on a chosen layer enters its 2D trigger. The value
 * table can supply the dialogue index as ValueA.
 */
using UnityEngine;
using System.Collections.Generic;

public class InstructionalDialogue : CustomValues
{
	public int dialogueNum = 0;

	public LayerMask triggerLayers;

	private bool hasReceivedHint = false;

	public InstructionalDialogue(){}

	private void OnTriggerEnter2D(Collider2D col){

		// The shift turns the collider's layer into its mask bit, so layer 8 gives 256.
		// hasReceivedHint keeps any later entry from reopening the dialogue.
		if( ( triggerLayers.value & ( 1 << col.gameObject.layer ) ) != 0 && !hasReceivedHint ){

			Singleton<GameInfoManager>.Instance.DialogueUI.targetNPC = null;

			Singleton<GameInfoManager>.Instance.DialogueUI.dialogueKey = (DialoguerDialogues)dialogueNum;

			HiveManager.Instance.LevelStateMachine.ReceiveMessage("OpenDialogue");

			hasReceivedHint = true;

		}
		
	}

			
	public override bool SetupAllValues ()
			{
		if( base.SetupAllValues() == false ) return false;
		
		// Replaces the table that the base call just made with a fresh empty one before ValueA is
		// added.
		allValues = new Dictionary<string, ValueDescriptionBase>();
		
		allValues.Add( "ValueA", new ValueDescription< int >( ValueDescriptionTypes.INT, 0 ) );
		
	
		return true;
			}
	
	public override void SetupGameObject ()
			{
		dialogueNum = ( allValues[ "ValueA" ] as ValueDescription< int > ).value;
	
	}
}
