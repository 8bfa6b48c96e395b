/*
 * Crusher boss data: on Initialize it creates a trigger volume from a prefab at a position and
 * scale fixed in code, and on Reset it destroys that volume.
 */
using UnityEngine;

public class CrusherSharedData : BossSharedData 
{
    [SerializeField]
    private GameObject triggerVolumePrefab;

    [HideInInspector]
    public GameObject platform;

    public override void Initialize(AIManager aAIManager, BossSpawner aBossSpawner)
    {
        base.Initialize(aAIManager, aBossSpawner);
        
        platform = Instantiate(triggerVolumePrefab);
        platform.transform.position = new Vector3(22.35f, -8.57f, 0f);
        platform.transform.localScale = new Vector3(12.08f, 4.57f, 1f);
        platform.name = "Platform";
    }

    public override void Reset()
    {
        base.Reset();
        // Covers Reset running before Initialize or twice; clearing the field afterwards makes a
        // repeat call do nothing.
        if (platform != null)
        {
            Destroy(platform);
        }
        platform = null;
    }
}
