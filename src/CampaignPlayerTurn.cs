/*
 * Runs the player's campaign turn. On enable it resolves the outcome of the last mission on the
 * active territory, checks for victory, shows an alert, saves, and then hands input to the player.
 * Each frame without a mouse, DoAction moves an on-screen cursor from the left stick. Once the
 * stick is released, it snaps the cursor toward the first action button or campaign node under it.
 * A release of accept becomes a UI click by raycasting through the EventSystem.
 * CampaignManager.InputState gates all cursor handling until UpdateCampaignMap finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CampaignPlayerTurn : State
{
    public GameObject cursor;
    public float cursorSpeed = 1;
    public float cursorMagnetSpeed = 0.01f;
    public float alertDisplayTime;
    public string alertText;

    public Canvas canvasBounds;

    private NetPlayer inputDevice;
    private float horizontalInput;
    private float verticalInput;
    private Vector3 temporaryMousePosition;
    private PointerEventData pointerEventData;
    private List<RaycastResult> uiRaycastResults;
    /// <summary>
    /// Size of the cursor sprite's texture rect, read once in Initialize and used to keep the
    /// cursor inside the canvas.
    /// </summary>
    private Rect cursorBounds;
    /// <summary>
    /// While this is set, the cursor is lerped from currentCursorPosition toward cursorMagnetNode,
    /// with currentMagnetRate as the interpolation factor.
    /// </summary>
    private bool cursorMagnetted;
    private GameObject cursorMagnetNode;
    private float currentMagnetRate;
    private Vector3 currentCursorPosition;


    public override List<string> SetupTransitionKeys()
    {
        List<string> transitionMessages = new List<string>();

        transitionMessages.Add("Finished");
        transitionMessages.Add("Win");

        return transitionMessages;
    }

    public override void Initialize()
    {
        base.Initialize();
        cursorBounds = cursor.GetComponent<Image>().sprite.textureRect;
    }

    public override void DoEnable()
    {
        base.DoEnable();
        inputDevice = Singleton<GameInfoManager>.Instance.HostDescription.InputDevice;

        pointerEventData = new PointerEventData(EventSystem.current);
        uiRaycastResults = new List<RaycastResult>();

        StartCoroutine(UpdateCampaignMap());
    }

    public override void DoAction()
    {
        if (CampaignManager.InputState && !inputDevice.hasMouse)
        {
            horizontalInput = inputDevice.GetAxis("mHorizontalLeft");
            verticalInput = inputDevice.GetAxis("mVerticalLeft");

            // A dead zone of 0.1 on either axis separates moving the cursor from the idle states
            // that magnetise it.
            if (verticalInput < -0.1f || verticalInput > 0.1f || horizontalInput < -0.1f || horizontalInput > 0.1f)
            {
                if (cursorMagnetted)
                {
                    // Moving off a magnet target sends it a pointer exit so it can drop its hover
                    // state.
                    cursorMagnetted = false;
                    ExecuteEvents.Execute(cursorMagnetNode, pointerEventData, ExecuteEvents.pointerExitHandler);
                }

                temporaryMousePosition = cursor.transform.position;
                // Speed is multiplied by deltaTime, so movement per frame scales with the frame time.
                temporaryMousePosition.x += horizontalInput * (cursorSpeed * NetTime.deltaTime);
                temporaryMousePosition.y += verticalInput * (cursorSpeed * NetTime.deltaTime);

                KeepCursorWithinBounds();
                cursor.transform.position = temporaryMousePosition;
            }
            else if (!cursorMagnetted)
            {
                // The raycast uses temporaryMousePosition, the last stick-driven position, not the
                // cursor's lerped position.
                pointerEventData.position = temporaryMousePosition;
                EventSystem.current.RaycastAll(pointerEventData, uiRaycastResults);

                currentMagnetRate = 0;
                cursorMagnetNode = null;

                foreach (RaycastResult result in uiRaycastResults)
                {
                    // Only the first result tagged UIActionButton or CampaignNode is used; it
                    // receives a pointer enter and becomes the magnet target.
                    if (result.gameObject != null && result.gameObject.tag == "UIActionButton" || result.gameObject.tag == "CampaignNode")
                    {
                        cursorMagnetted = true;
                        cursorMagnetNode = result.gameObject;
                        currentCursorPosition = cursor.transform.position;
                        ExecuteEvents.Execute(result.gameObject, pointerEventData, ExecuteEvents.pointerEnterHandler);
                        break;
                    }
                }
            }
            else
            {
                if (cursorMagnetNode != null && cursor.transform.position != cursorMagnetNode.transform.position)
                {
                    // Vector3.Lerp clamps its factor to 1, so with cursorMagnetSpeed 0.01 the
                    // cursor reaches the node after 100 frames and stays there.
                    currentMagnetRate += cursorMagnetSpeed;
                    cursor.transform.position = Vector3.Lerp(currentCursorPosition, cursorMagnetNode.transform.position, currentMagnetRate);
                }
            }

            // Releasing mAccept raycasts again at the same position and clicks the first matching
            // target.
            if (inputDevice.GetButtonUp("mAccept"))
            {
                pointerEventData.position = temporaryMousePosition;
                EventSystem.current.RaycastAll(pointerEventData, uiRaycastResults);
                ProcessCursorInput();
            }
        }
    }

    private void KeepCursorWithinBounds()
    {
        // Example: with a pixelRect from 0 to 1920 and a 32-pixel-wide cursor sprite, x is clamped
        // to 0..1897.
        temporaryMousePosition.x = Mathf.Clamp(temporaryMousePosition.x, canvasBounds.pixelRect.xMin, canvasBounds.pixelRect.xMax - (cursorBounds.width - 9)); // weird values here just approximate centered around the arrow that I used for the mouse.
        temporaryMousePosition.y = Mathf.Clamp(temporaryMousePosition.y, canvasBounds.pixelRect.yMin + (cursorBounds.height - 10), canvasBounds.pixelRect.yMax); //Pixel rect measures y with the lowest being in the bottom left corner.
    }

    private void ProcessCursorInput()
    {
        foreach (RaycastResult result in uiRaycastResults)
        {
            if (result.gameObject != null && result.gameObject.tag == "UIActionButton" || result.gameObject.tag == "CampaignNode")
            {
                ExecuteEvents.Execute(result.gameObject, pointerEventData, ExecuteEvents.pointerClickHandler);
                break;
            }
        }
    }

    IEnumerator UpdateCampaignMap()
    {
        CampaignManager.InputState = false;
        bool ongoingCampaign = true;

        // A non-null active territory means this turn follows a mission there. Its key is cleared
        // afterwards so the result is applied once.
        CampaignTerritoryNode activeTerritoryNode = CampaignManager.GetActiveTerritoryNode();
        if (activeTerritoryNode != null)
        {
            // A successful jump hands the territory to the humans and refreshes the detail pane to
            // show it.
            if (HiveManager.Instance.JumpSuccess)
            {
                activeTerritoryNode.UpdateTerritory(CampaignTerritoryNode.FACTION.Human);
                CampaignManager.CampaignDetailsUI.UpdateDetailPane(activeTerritoryNode.gameObject);
            }

            if (CampaignManager.HasPlayerWonCampaign())
            {
                CampaignManager.currentVictoryState = CampaignManager.VICTORY_STATE.playerWon;
                // On a win, "Win" is sent and the alert, save and input re-enable below are
                // skipped.
                parentStateMachine.ReceiveMessage("Win");
                ongoingCampaign = false;
            }

            // Starting a jump spends the primary action, whether or not it succeeded.
            if(HiveManager.Instance.JumpStarted)
            {
                CampaignManager.PrimaryActionUsed = true;
            }

            CampaignManager.ActiveTerritoryNodeKey = null;

            
        }

        if (ongoingCampaign)
        {
            yield return StartCoroutine(DisplayAlert());
            // The save follows the alert and any territory change, and input is enabled last so
            // the player cannot act during the update.
            CampaignManager.SaveCampaign();

            CampaignManager.CampaignDetailsUI.EnablePlayerButtons();

            CampaignManager.InputState = true;
        }
        else
        {
            yield return null;
        }
    }

    IEnumerator DisplayAlert()
    {
        CampaignManager.DisplayAlert(alertText);
        yield return NetWaitFor.Seconds(this, alertDisplayTime);
        CampaignManager.HideAlert();
    }
}
