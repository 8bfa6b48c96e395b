/*
 * A position on the Scorcher's grid of rows and columns. Its row and column are parsed from names
 * on a sibling component, and linked nodes are assigned from outside.
 */
using UnityEngine;

public class ScorcherNode : MonoBehaviour
{
    [System.Flags]
    public enum ROW
    {
        top = 1,
        middle = 2,
        bottom = 4
    }

    public enum COLUMN
    {
        left = 1,
        middle = 2,
        right = 3
    }

    private COLUMN column;
    private ROW row;
    private ScorcherNode[] connectedNodes;

    public COLUMN Column { get { return column; } }
    public ROW Row { get { return row; } }
    public ScorcherNode[] ConnectedNodes { get { return connectedNodes; } set { connectedNodes = value; } }

    public void Initialize()
    {
        ScorcherNodeCustomValues customValues = GetComponent<ScorcherNodeCustomValues>();
        // The strings must match enum member names such as "middle", because Enum.Parse throws
        // otherwise.
        column = (COLUMN)System.Enum.Parse(typeof(COLUMN), customValues.columnID);
        row = (ROW)System.Enum.Parse(typeof(ROW), customValues.rowID);
    }
}
