/*
 * Switches the level to dark lighting on initialize, and on cleanup returns it to the level's main
 * light type.
 */
using UnityEngine;
using Rewired;

public class DarkLevelModifier : LevelModifier
{
    public override void Initialize()
    {
        HiveManager.Instance.InitLevel.SetLevelLighting(LightingPalette.LightType.Dark, false, false);
    }

    public override void Cleanup()
    {
        HiveManager.Instance.InitLevel.SetLevelLighting(HiveManager.Instance.LevelSharedData.mainLevelLightType, false, false);
    }
}
