using UnityEngine;

public class TutorialModifier : LevelModifier {

    /// <summary>
    /// We want the player to focus on ample movement time, no shooting or bombing necessary. 
    /// </summary>
    public override void Initialize()
    {
        //disable stuff
        HiveManager.Instance.LevelSharedData.EnablePlayerJetpacks(false);
        // Bombs and shooting are turned off together with jetpacks, so only movement is left.
        HiveManager.Instance.LevelSharedData.EnablePlayerBombs(false);
        HiveManager.Instance.LevelSharedData.EnablePlayerShooting(false);
    }

    /// <summary>
    /// Then we need to reenable the abilities afterwards.
    /// </summary>
    public override void Cleanup()
    {
        //enable stuff
        HiveManager.Instance.LevelSharedData.EnablePlayerJetpacks(true);
        // Each ability turned off in Initialize must be turned back on here, or it stays off in
        // later levels.
        HiveManager.Instance.LevelSharedData.EnablePlayerBombs(true);
        HiveManager.Instance.LevelSharedData.EnablePlayerShooting(true);
    }
}
