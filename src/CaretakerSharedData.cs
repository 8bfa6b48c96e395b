/*
 * Runtime state for the Caretaker boss on top of BossSharedData. It counts consecutive movement
 * and attack actions as CurrentAction is assigned, steers the body up and down between scene
 * waypoints, and toggles which diagonal limb pairing is active. Initialize collects the waypoints
 * and picks the first target, and it must run before anything uses CurrentNode or ChangeDirection.
 */
using UnityEngine;


public class CaretakerSharedData : BossSharedData
{
	[SerializeField]
	private CaretakerAction[] actions;

    [SerializeField]
    private Transform body;
    [SerializeField]
    private CaretakerLimb[] limbs;
    [SerializeField]
    private CaretakerEggPouch[] eggPouches;

	[SerializeField]
	[Tooltip("The maximum number of actions (attacks) before the Caretaker can move")]
	private int maxActionsBeforeMove;
	[SerializeField]
	[Tooltip("The maximum number of moves before the Caretaker can take an action (attacks)")]
	private int maxMovesBeforeAction;

	private CaretakerAction currentAction;
	private CaretakerAction previousAction;
    private CaretakerMovementNode currentNode;
    private CaretakerMovementNode[] nodes;
    private DIRECTION direction;
	private int currentActionsCount;
	private int currentMovesCount;
	private CaretakerLimb.CONNECTION currentConnection;

	public int MaxActionsBeforeMove
	{
		get { return maxActionsBeforeMove; }
	}

	public int MaxMovesBeforeAction
	{
		get { return maxMovesBeforeAction; }
	}

    public CaretakerLimb[] Limbs
    {
        get { return limbs; }
    }

    public Transform Body
    {
        get { return body; }
    }

	public CaretakerLimb.CONNECTION LimbConnection
	{
		get { return currentConnection; }
	}

    public CaretakerEggPouch[] EggPouches
    {
        get { return eggPouches; }
    }

	public CaretakerAction[] Actions
	{
		get { return actions; }
	}

	public int CurrentActionsCount 
	{ 
		get { return currentActionsCount; } 
	}

	public int CurrentMovesCount 
	{ 
		get { return currentMovesCount; } 
	}

	public CaretakerAction CurrentAction
	{
		get { return currentAction; }
		// Each assignment extends one streak and ends the other. For action, action, movement, the
		// actions count goes to 1 and then 2, and after that moves is 1 and actions is back to 0.
		// The counts are exposed next to MaxActionsBeforeMove and MaxMovesBeforeAction for
		// comparison.
		set
		{
			currentAction = value;
			if (currentAction.Type == BossAction.TYPE.movement)
			{
				currentMovesCount++;
                currentActionsCount = 0;
			}
			else
			{
				currentActionsCount++;
                currentMovesCount = 0;
			}
		}
	}

	public CaretakerAction PreviousAction
	{
		get { return previousAction; }
		set { previousAction = value; }
	}

    public DIRECTION Direction
    {
        get { return direction; }
    }

    public CaretakerMovementNode CurrentNode
    {
        get { return currentNode; }
    }

    public override void Initialize(AIManager aAIManager, BossSpawner aBossSpawner)
    {
        base.Initialize(aAIManager, aBossSpawner);
        // Gathers every waypoint in the scene once; nodes added later are not seen.
        nodes = FindObjectsOfType<CaretakerMovementNode>();
        currentNode = GetNextNode();
		currentConnection = CaretakerLimb.CONNECTION.TopLeftBottomRight;
		// Sets the fields directly rather than through CurrentAction, so both counters stay at 0;
		// actions must hold at least one entry.
		previousAction = actions[0];
		currentAction = actions[0];
    }

    /// <summary>
    /// Returns true only when the body reaches the target's height. If it is going up with the node
    /// at y 5 and the body at 5.2, the direction flips to down and a new target is chosen;
    /// otherwise nothing changes.
    /// </summary>
    public bool ChangeDirection()
    {
        if (direction == DIRECTION.up)
        {
            if (body.position.y >= currentNode.transform.position.y)
            {
                direction = DIRECTION.down;
                currentNode = GetNextNode();
                return true;
            }
        }
        else
        {
            if (body.position.y <= currentNode.transform.position.y)
            {
                direction = DIRECTION.up;
                currentNode = GetNextNode();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Picks the node farthest from the body in straight-line distance, keeping the first one on
    /// ties. Because the comparison is strict and starts from 0, it returns null when there are no
    /// nodes or when every node sits exactly at the body's position.
    /// </summary>
    private CaretakerMovementNode GetNextNode()
    {
        var maxDist = 0f;
        CaretakerMovementNode targetNode = null;

        foreach (var node in nodes)
        {
            var dist = Vector3.Distance(body.position, node.transform.position);
            if (dist > maxDist)
            {
                maxDist = dist;
                targetNode = node;
            }
        }
        return targetNode;
    }

	public void SwitchLimbs()
	{
		if (currentConnection == CaretakerLimb.CONNECTION.BottomLeftTopRight)
		{
			currentConnection = CaretakerLimb.CONNECTION.TopLeftBottomRight;
		}
		else
		{
			currentConnection = CaretakerLimb.CONNECTION.BottomLeftTopRight;
		}
	}

    public override void Reset()
    {
        base.Reset();
        GetComponent<MoveLimbs>().Reset();
    }
}
