/*
 * Keeps players and the backpack inside the level. A rectangle is derived from the level's tile
 * data, and a coroutine started by StartCheck checks positions every checkRate seconds. Anything
 * outside is moved back to the level start point with an alert. The loop runs until the level data
 * becomes null or StopCheck stops it.
 */
using System.Collections;
using UnityEngine;

//
// The OutOfBounds object will either reset the position of any player or the backpack in the event it goes
//  outside of the map
public class OutOfBounds : MonoBehaviour
{
    private Rect bounds;

    [SerializeField]
    private float checkRate = 0.25f;

    public void SetupLevelBounds()
    {
        InitLevelSharedData levelData = HiveManager.Instance.LevelSharedData;
        // A relic room needs a BuildRelicRoom on this object for its vertical offset.
        float yOffest = levelData.InRelicRoom ? this.GetComponent<BuildRelicRoom>().YRoomOffset : 0.0f;
        // The height is negative, so the rectangle extends down from its top edge. With tile width
        // 1, 10 tiles wide, 8 tiles high, border depth 2 and no offset, it spans x 0.5 to 14 and y
        // 0.5 down to -11.
        this.bounds = new Rect(levelData.widthOfTile / 2f,
                               levelData.widthOfTile / 2f - yOffest,
                               (levelData.numOfTilesWide * levelData.widthOfTile) + (levelData.BorderDepth * 2 * levelData.widthOfTile) - (levelData.widthOfTile / 2f),
                               -(levelData.numOfTilesHigh * levelData.widthOfTile) - (levelData.BorderDepth * 2 * levelData.widthOfTile) + (levelData.widthOfTile / 2f) - yOffest);
    }

    public void StartCheck(bool aSetupBounds)
    {
        // if the map has been setup now recalculate bounds
        if (aSetupBounds)
        {
            SetupLevelBounds();
        }

        // start the coroutine
        this.StartCoroutine(ProcessCheck());
    }

    private IEnumerator ProcessCheck()
    {
        yield return new WaitForEndOfFrame();

        while (HiveManager.Instance.LevelSharedData != null)
        {
            foreach (PlayerDescription playerDescription in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
            {
                // only check living players
                if (!playerDescription.PlayerSharedData.Health.isDead && !playerDescription.PlayerSharedData.IsInTransition)
                {
                    // The true argument makes Contains accept the negative height.
                    if (!this.bounds.Contains(playerDescription.Player.transform.position, true))
                    {
                        Debug.Log("Player out of bounds");
                        bool displayAlert = true;
                        // Online, the player is still moved, but only a local player's alert is
                        // shown.
                        if (draterex.Status.isOnline)
                        {
                            displayAlert = draterex.Slot.isLocal(playerDescription.playerNumber); 
                        }
                        // reset player
                        RespositionAtDoor(playerDescription.Player, "UI-Alert_PlayerOutOfBounds", displayAlert);
                    }
                }
            }

            // only for non-relic rooms
            if (!HiveManager.Instance.LevelSharedData.InRelicRoom && HiveManager.Instance.Backpack != null && !HiveManager.Instance.Backpack.IsHeld && !this.bounds.Contains(HiveManager.Instance.Backpack.transform.position, true))
            {
                Debug.Log("Backpack out of bounds");
                // reset backpack
                RespositionAtDoor(HiveManager.Instance.Backpack.gameObject, "UI-Alert_BackpackOutOfBounds");
            }

            yield return NetWaitFor.Seconds(this, this.checkRate);
        }
    }

    public void StopCheck()
    {
        this.StopAllCoroutines();
    }

    private void RespositionAtDoor(GameObject aObject, string aMessage, bool aDisplayAlert = true)
    {
        GameObject startPoint = HiveManager.Instance.LevelSharedData.startPoint;
        if (startPoint != null)
        {
            Vector3 pos = startPoint.transform.position;
            pos.z = 0;
            // Places the object 0.25 above the start point at z 0; with no start point, nothing
            // moves.
            pos.y += 0.25f;
            aObject.transform.position = pos;
            // only show the message if it is not currently being shown
            if (aDisplayAlert && !string.IsNullOrEmpty(aMessage) && !HiveManager.Instance.GameUI.AlertUI.IsAlertActive)
            {
                HiveManager.Instance.GameUI.AlertUI.DisplayAlert(aMessage, true, true, -1f, null);
            }
        }
    }
}
