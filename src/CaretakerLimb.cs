/*
 * Inspector-set description of one Caretaker limb: which diagonal pairing it belongs to, its side,
 * and whether it is a top or bottom limb.
 */
using UnityEngine;

public class CaretakerLimb : MonoBehaviour 
{
	public enum CONNECTION
	{
		BottomLeftTopRight,
		TopLeftBottomRight
	}

	public enum LEVEL
	{
		top,
		bottom
	}

	[SerializeField]
	private CONNECTION connection;
	[SerializeField]
	private SIDE side;
	[SerializeField]
	private LEVEL level;

	public CONNECTION Connection
	{
		get { return connection; }
	}

	public SIDE Side
	{
		get { return side; }
	}

	public LEVEL Level
	{
		get { return level; }
	}
}
