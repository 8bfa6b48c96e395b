/*
 * Carries a spawn type and rank as two string values in the shared allValues table. SetupAllValues
 * writes both values into the table, and SetupGameObject reads them back into the fields.
 */
using UnityEngine;
using console = cakeslice.DebugConsole;

public class BugSpawnerCustomValues : CustomValues
{

    #region getters and setters
    public string SpawnType
    {
        get { return spawnType; }
    }

    public string SpawnRank
    {
        get { return spawnRank; }
    }

    #endregion

    private string spawnType;
    private string spawnRank;


    public override bool SetupAllValues()
    {
        // The two entries are added only when the base setup succeeds; otherwise false is passed
        // on and the table is left alone.
        if (base.SetupAllValues())
        {
            allValues.Add("spawnType", new ValueDescription<string>(ValueDescriptionTypes.STRING, spawnType));
            allValues.Add("spawnRank", new ValueDescription<string>(ValueDescriptionTypes.STRING, spawnRank));
		    return true;
	    }
        return false;
    }

    //Setup the custom class from the achieveGameObject
    public override void SetupGameObject()
    {
        // Expects both keys to be present and to hold string descriptions, as SetupAllValues
        // stores them.
        spawnType = ((ValueDescription<string>)allValues["spawnType"]).value;
        spawnRank = ((ValueDescription<string>)allValues["spawnRank"]).value;
    }
}
