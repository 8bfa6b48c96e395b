/*
 * Switches the level to normal lighting on initialize, and on cleanup restores the level's main
 * light type.
 */
using UnityEngine;
public class BrightLevelModifier : LevelModifier
{
    public override void Initialize()
    {
        HiveManager.Instance.InitLevel.SetLevelLighting(LightingPalette.LightType.Normal, false, false);
    }

    public override void Cleanup()
    {
        HiveManager.Instance.InitLevel.SetLevelLighting(HiveManager.Instance.LevelSharedData.mainLevelLightType, false, false);
    }
}
