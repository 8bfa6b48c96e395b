/// <summary>
/// Base of the data written whole to one save file (settings, global stats) by
/// SaveLoadUtilities.WriteData; the fields of the subclass are the JSON.
/// </summary>
[System.Serializable]
public class SaveData
{
}
