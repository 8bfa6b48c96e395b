/*
 * Boss action data that adds the rows the Scorcher must occupy, combinable as flags, plus an
 * action type.
 */
using UnityEngine;

[System.Serializable]
public class ScorcherAction : BossAction
{
    [EnumFlags]
    [SerializeField, Tooltip("Row the Scorcher is required to be in to use this action")]
    private ScorcherNode.ROW requiredRows;

    [SerializeField]
    private TYPE type;

    public ScorcherNode.ROW RequiredRows { get { return requiredRows; } }
    public TYPE Type { get { return type; } }
}
