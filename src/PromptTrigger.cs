/*
 * Shows tutorial input prompts when an object on a chosen layer enters this trigger. The
 * configured phase decides which prompt group is activated and which actions' bound inputs are
 * turned into prompt sprites. Bindings always come from player 0's input device, cached in Start,
 * whatever object entered. The phase is set through the CustomValues pair: SetupAllValues declares
 * a single integer value, and SetupGameObject copies it into tutorialPhase.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class PromptTrigger : CustomValues
{
    public LayerMask triggerLayers;
    /// <summary>
    /// Selects the prompt group: 0 for horizontal movement, 1 and 2 for Jump, 3 for Aim Vertical
    /// and Fire, 4 for Aim Vertical and Throw; any other value shows nothing.
    /// </summary>
    public int tutorialPhase;
    public GameObject phase0;
    public GameObject phase0keymouse;
    public GameObject phase0stick;
    public Image phase0image1;
    public Image phase0image2;
    public Image phase0image3;

    public GameObject phase1;
    public Image phase1image1;

    public GameObject phase2;
    public Image phase2image1;

    public GameObject phase3;
    public Image phase3image1;
    public Image phase3image2;

    public GameObject phase4;
    public Image phase4image1;
    public Image phase4image2;

    NetPlayer inputDevice;
    string deviceGUID;

    void Start()
    {
        // don't do anything if we're in the ingame editor
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "EditorScene") {
            return;
        }

        PlayerDescription playerToKill = Singleton<GameInfoManager>.Instance.GetPlayerDescriptionByPlayerNumber(0);

        // Player 0's device supplies every prompt that this trigger shows.
        inputDevice = playerToKill.InputDevice;
        deviceGUID = playerToKill.InputDevice.deviceGUID;
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        // Layer-mask test: an object on layer 8 passes only if bit 256 is set in triggerLayers.
        if((triggerLayers.value & (1 << col.gameObject.layer)) != 0)
        {
            // Nothing here marks the trigger as used, so each qualifying entry shows the prompt
            // again.
            switch (tutorialPhase)
            {
                case 0:
                    phase0.SetActive(true);
                    // Keyboard and mouse get separate left and right prompts; any other device
                    // gets one Move Horizontal prompt in the stick group.
                    if(deviceGUID == "KeyMouse")
                    {
                        phase0keymouse.SetActive(true);
                        // The name of the first element bound to the action is what
                        // InputPromptManager maps to a sprite for this device.
                        string moveLeftInput = inputDevice.source.controllers.maps.GetFirstElementMapWithAction("Left Horizontal", true).elementIdentifierName;
                        phase0image1.sprite = InputPromptManager.GetPromptSprite(deviceGUID, moveLeftInput);

                        string moveRightInput = inputDevice.source.controllers.maps.GetFirstElementMapWithAction("Right Horizontal", true).elementIdentifierName;
                        phase0image2.sprite = InputPromptManager.GetPromptSprite(deviceGUID, moveRightInput);
                    }
                    else
                    {
                        phase0stick.SetActive(true);
                        string moveInput = inputDevice.source.controllers.maps.GetFirstElementMapWithAction("Move Horizontal", true).elementIdentifierName;
                        phase0image3.sprite = InputPromptManager.GetPromptSprite(deviceGUID, moveInput);
                    }
                    break;
                case 1:
                    phase1.SetActive(true);
                    string jumpInput1 = inputDevice.source.controllers.maps.GetFirstElementMapWithAction("Jump", true).elementIdentifierName;
                    phase1image1.sprite = InputPromptManager.GetPromptSprite(deviceGUID, jumpInput1);
                    break;
                case 2:
                    phase2.SetActive(true);
                    string jumpInput2 = inputDevice.source.controllers.maps.GetFirstElementMapWithAction("Jump", true).elementIdentifierName;
                    phase2image1.sprite = InputPromptManager.GetPromptSprite(deviceGUID, jumpInput2);
                    break;
                case 3:
                    phase3.SetActive(true);
                    string aimInput = inputDevice.source.controllers.maps.GetFirstElementMapWithAction("Aim Vertical", true).elementIdentifierName;
                    string fireInput = inputDevice.source.controllers.maps.GetFirstElementMapWithAction("Fire", true).elementIdentifierName;
                    phase3image1.sprite = InputPromptManager.GetPromptSprite(deviceGUID, aimInput);
                    phase3image2.sprite = InputPromptManager.GetPromptSprite(deviceGUID, fireInput);
                    break;
                case 4:
                    // The entering object must carry an InputWeaponManager, and the throw prompt
                    // appears only while it has bomb ammo.
                    InputWeaponManager player = col.gameObject.GetComponent<InputWeaponManager>();
                    if(player.GetBombAmmo() > 0)
                    {
                        phase4.SetActive(true);
                        string throwAimInput = inputDevice.source.controllers.maps.GetFirstElementMapWithAction("Aim Vertical", true).elementIdentifierName;
                        string throwInput = inputDevice.source.controllers.maps.GetFirstElementMapWithAction("Throw", true).elementIdentifierName;
                        phase4image1.sprite = InputPromptManager.GetPromptSprite(deviceGUID, throwAimInput);
                        phase4image2.sprite = InputPromptManager.GetPromptSprite(deviceGUID, throwInput);
                    }
                    break;
                default:
                    break;
            }
        }
    }
    
    public override bool SetupAllValues()
    {
        if(!base.SetupAllValues())
        {
            return false;
        }
        // A fresh dictionary replaces whatever the base set, holding only ValueA, an integer that
        // defaults to 0.
        allValues = new Dictionary<string, ValueDescriptionBase>();

        allValues.Add("ValueA", new ValueDescription<int>(ValueDescriptionTypes.INT, 0));
        
        return true;
    }
    
    public override void SetupGameObject()
    {
        // Reads the ValueA entry that SetupAllValues creates; the cast requires it to still be an
        // integer value description.
        tutorialPhase = ((ValueDescription<int>)allValues["ValueA"]).value;
    }
}
