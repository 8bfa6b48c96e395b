/*
 * Holds one cinematic event: an ID plus one int, float, string and bool value. The values are set
 * once through the constructor and only read afterwards, since no member changes them.
 */
using UnityEngine;

public class CinematicEvent 
{   
    private string id = "";
    private int intValue = 0;
    private float floatValue = 0.0f;
    private string stringValue = "";
    private bool boolValue = false;

    /// <summary>
    /// Arguments are stored as given, so a null string replaces the empty-string default.
    /// </summary>
    public CinematicEvent(string aID, int aIntValue, float aFloatValue, string aStringValue, bool aBoolValue)
    {
        id = aID;
        intValue = aIntValue;
        floatValue = aFloatValue;
        stringValue = aStringValue;
        boolValue = aBoolValue;
    }

    public string ID { get { return id; } }
    public int IntValue { get { return intValue; } }
    public float FloatValue { get { return floatValue; } }
    public string StringValue { get { return stringValue; } }
    public bool BoolValue { get { return boolValue; } }
}
