/*
 * Fires one tutorial unlock step the first time an object on the chosen layers enters this
 * trigger, then records that step as the level's tutorial phase. The step number comes from the
 * ValueA integer that SetupAllValues declares and SetupGameObject reads.
 */
using UnityEngine;

public class TutorialTrigger : CustomValues
{
    [SerializeField]
    #pragma warning disable 0649
    public LayerMask triggerLayers;
    #pragma warning restore 0649
    private InitLevelSharedData levelData;
    private bool hasTriggered = false;
    private int unlockType;

    private void Start()
    {
        levelData = HiveManager.Instance.LevelSharedData;
    }

    private void OnTriggerEnter2D(Collider2D aCollider)
    {
        // hasTriggered makes this one-shot, so later entries do nothing.
        if ((triggerLayers.value & (1 << aCollider.gameObject.layer)) != 0 && !hasTriggered)
        {
            // Values 0 to 4 each call one level action; any other value calls nothing but is still
            // stored as the tutorial phase.
            switch (unlockType)
            {
                case 0:
                    levelData.TutorialPositionBackpack();
                    break;
                case 1:
                    levelData.EnablePlayerJetpacks(true);
                    break;
                case 2:
                    levelData.EnablePlayerShooting(true);
                    break;
                case 3:
                    levelData.EnablePlayerBombs(true);
                    break;
                case 4:
                    levelData.TutorialBackpackGathered();
                    break;
            }

            levelData.TutorialPhase = unlockType;
            hasTriggered = true;
        }
    }

    public override bool SetupAllValues()
    {
        if(!base.SetupAllValues())
        {
            return false;
        }

        allValues = new System.Collections.Generic.Dictionary<string, ValueDescriptionBase>();

        allValues.Add("ValueA", new ValueDescription<int>(ValueDescriptionTypes.INT, 0));
        
        return true;
    }
    
    public override void SetupGameObject()
    {
        unlockType = ((ValueDescription<int>)allValues["ValueA"]).value;
    }
}
