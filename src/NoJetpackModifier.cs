using UnityEngine;
/// <summary>
/// Modifier blocking the jetpacks for the duration of the level.
/// </summary>
public class NoJetpackModifier : LevelModifier
{
    public override void Initialize()
    {
        // The shared flag stays off until Cleanup turns it back on.
        HiveManager.Instance.LevelSharedData.JetpacksEnabled = false;
    }

    public override void Cleanup()
    {
        // Turns jetpacks back on unconditionally, so any other source that had them off is
        // overridden too.
        HiveManager.Instance.LevelSharedData.JetpacksEnabled = true;
    }

}
