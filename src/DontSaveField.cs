using UnityEngine;

/// <summary>
/// Member fields that are tagged with this attribute will not be saved when serialized
/// </summary>
public class DontSaveField : System.Attribute 
{
}
