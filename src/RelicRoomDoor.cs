/*
 * Door to a relic room that records which module, obstacle, treasure and NPC belong to it and
 * shows an off-screen sonar marker. Initialize stores those values and registers the marker when
 * the indicator has a target. Lock removes the marker and toggles the collider. It then shows the
 * open sprite at once, or the closed sprite after a networked two-second wait.
 */
using UnityEngine;
using System.Collections;

public class RelicRoomDoor : MonoBehaviour 
{
  public int RelicModuleIndex { get { return relicModuleIndex; } }
  public int RelicObstacleIndex { get { return relicObstacleIndex; } }
  public GameObject RelicTreasure { get { return relicTreasure; } }
  public GameObject RelicNPC { get { return relicNPC; } }

  public void Initialize(int aRelicModuleIndex, int aRelicObstacleIndex, GameObject aRelicTreasure, GameObject aRelicNPC)
  {
    relicModuleIndex = aRelicModuleIndex;
    relicObstacleIndex = aRelicObstacleIndex;
    relicTreasure = aRelicTreasure;
    relicNPC = aRelicNPC;

    // The returned key is kept on the indicator so Lock can remove the same marker later.
    if (uiIndicator.Target != null)
    {
      uiIndicator.Key = HiveManager.Instance.GameUI.OffscreenMarkerController.AddSonarMarker(uiIndicator.Target, uiIndicator.Icon);
    }
  }

  [SerializeField]
  private SpriteRenderer mySprite;

  [SerializeField]
  private Sprite closedSprite;

  [SerializeField]
  private Sprite openSprite;

  [SerializeField]
  private OffscreenMarkerIndicator uiIndicator;

  [HideInInspector]
  public bool isLocked;
  
  [SerializeField]
  [ReadOnly]
  private int relicModuleIndex;

  [SerializeField]
  [ReadOnly]
  private int relicObstacleIndex;

  [SerializeField]
  [ReadOnly]
  private GameObject relicTreasure;

  [SerializeField]
  [ReadOnly]
  private GameObject relicNPC;


  public void Lock(bool aLocked)
  {
    isLocked = aLocked;
    GetComponent<Collider2D>().enabled = !aLocked;

    if (uiIndicator.Target != null)
    {
      HiveManager.Instance.GameUI.OffscreenMarkerController.RemoveSonarMarker(uiIndicator.Key);
    }

    if (aLocked)
    {
      // The collider is disabled at once, while the closed sprite appears only after the delay.
      StartCoroutine(CloseDoor(2f));
    }
    else
    {
      mySprite.sprite = openSprite;
    }
  }

  public IEnumerator CloseDoor(float aDelay)
  {
    yield return NetWaitFor.Seconds(this, aDelay);

    mySprite.sprite = closedSprite;
  }

}
