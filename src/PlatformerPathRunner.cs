/*
 * Finds ground-bound paths over the path environment's grid with a heap-ordered search that
 * expands side steps, jumps and drops. FindPath resets the open heap and the current path,
 * resolves the start and goal cells and tries a cached path first. If none is usable, each
 * iteration pops the first open node, closes it and relaxes its neighbours, retracing into
 * currentPath when the goal, or a visible point near an unstandable goal, is reached. Search state
 * lives on the shared PathNode objects: IsOpen marks closed nodes and a HeapIndex of -1 marks
 * nodes not yet queued. goalFloorNode links FindPath to InRangeOfObstructedGoal.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
public class PlatformerPathRunner : PathRunner {
    [SerializeField]
    [FormerlySerializedAs("jumpCost")]
    private int jumpUpCost;
    [SerializeField]
    private int jumpDownCost;
    [SerializeField]
    private float jumpDistanceCheck;

    private float trajectoryHeight;

    /// <summary>
    /// Single-slot buffer shared by the non-allocating casts; each cast overwrites it, and only its
    /// first hit is read.
    /// </summary>
    private RaycastHit2D[] groundRaycasts = new RaycastHit2D[1];

    /// <summary>
    /// The cell one row below the goal, since a higher GridY is lower in the world.
    /// </summary>
    private PathNode goalFloorNode;

    /// <summary>
    /// Finds a Path based off a Pathfinding algorithm utilizing Grids to calulate a route between A and B.
    /// </summary>
    /// <param name="aStart">Node that pathfinding will start from</param>
    /// <param name="aGoal">Target for pathfinding to reach</param>
    /// <param name="aScanAttempts">Max number of cicles the pathfinding algorithm will run</param>
    /// <param name="aCachePath">Whether the found path is stored in the path environment's cache</param>
    /// <returns>Result of the path search; the found path is held as the current path</returns>
    public override PATH_RESULT FindPath(Vector2 aStart, Vector2 aGoal, int aScanAttempts = 125, bool aCachePath = false) {
        pathEnvironment.ClearOpenNodes();
        ResetPath();

        PathNode startNode = pathEnvironment.GetNode(aStart);
        PathNode goalNode = pathEnvironment.GetNode(aGoal);
        // When the cell under the goal is a corner, the goal moves down onto it. Example: goal (5,
        // 3) with a corner at (5, 4) becomes (5, 4), and the floor check moves to (5, 5).
        goalFloorNode = pathEnvironment.GetNode(goalNode.GridX, goalNode.GridY + 1);
        if ((goalFloorNode.Type & NODE_TYPE.Corner) != 0) {
            goalNode = goalFloorNode;
            goalFloorNode = pathEnvironment.GetNode(goalNode.GridX, goalNode.GridY + 1);
        }

        List<PathNode> cachedPath = pathEnvironment.FindCachedPath(startNode, goalNode, ENEMY_TYPE.Ground);
        if (cachedPath != null) {
            // A cached path is reused only if every node has a non-walkable cell beneath it.
            // Otherwise a fresh search runs and its result is cached.
            PathNode node = cachedPath.Find(n => (pathEnvironment.GetNode(n.GridX, n.GridY + 1).Type & NODE_TYPE.Walkable) != 0);
            if (node == null) {
                currentPath = cachedPath;
                if (aCachePath && cachedPath.Count > 1) {
                    pathEnvironment.CachePath(startNode, ENEMY_TYPE.Ground, new List<PathNode>(cachedPath));
                }
                return PATH_RESULT.Success;
            }
            else {
                aCachePath = true;
            }
        }

        startNode.BaseCost = 0;
        pathEnvironment.AddOpenNode(startNode);
        // Each iteration expands one node, so aScanAttempts caps the search: 125 by default and
        // 3000 for node links. Failure comes when the cap runs out or the open heap empties.
        for (int i = 0; i < aScanAttempts; i++) {
            if (pathEnvironment.OpenNodes.Count == 0) {
                break;
            }

            PathNode currentNode = pathEnvironment.OpenNodes.RemoveFirst();
            // InRangeOfObstructedGoal lets the search stop short of an unstandable goal at a node
            // with a clear line to it.
            if (currentNode.Equals(goalNode) || InRangeOfObstructedGoal(goalNode, currentNode)) {
                RetracePath(currentNode, currentPath);
                if (aCachePath && currentPath.Count > 1) {
                    pathEnvironment.CachePath(startNode, ENEMY_TYPE.Ground, new List<PathNode>(currentPath));
                }
                // A result of one node means the start already was the goal, reported as
                // SuccessWithoutPath so callers can move straight there.
                return currentPath.Count > 1 ? PATH_RESULT.Success : PATH_RESULT.SuccessWithoutPath;
            }
            else {
                currentNode.IsOpen = false;

                int gridX = currentNode.GridX;
                int gridY = currentNode.GridY;

                // Only the cells to the left and right, with their diagonals, are expanded as
                // steps; straight vertical moves come only from jumps and drops.
                CheckAdjacentNodesWithFloor(gridX + 1, gridY - 1, currentNode, goalNode);
                CheckAdjacentNodesWithFloor(gridX + 1, gridY + 1, currentNode, goalNode);
                CheckAdjacentNodesWithFloor(gridX + 1, gridY, currentNode, goalNode);

                CheckAdjacentNodesWithFloor(gridX - 1, gridY - 1, currentNode, goalNode);
                CheckAdjacentNodesWithFloor(gridX - 1, gridY + 1, currentNode, goalNode);
                CheckAdjacentNodesWithFloor(gridX - 1, gridY, currentNode, goalNode);

                CheckJump(currentNode, goalNode);

                // A drop costs one more than a side step.
                CheckDrop(gridX + 1, gridY, adjacentCost + 1, currentNode, goalNode);
                CheckDrop(gridX - 1, gridY, adjacentCost + 1, currentNode, goalNode);
            }
        }
        return PATH_RESULT.Failure;
    }

    /// <summary>
    /// Steps only into walkable, open cells. A cell whose cell beneath is also walkable is accepted
    /// only within 0.1 of the goal on both axes, and a cell above liquid is rejected. A queued cell
    /// is updated only when the new cost is lower: BaseCost 4 plus an adjacentCost of 1 gives 5,
    /// which replaces 7 but not 5.
    /// </summary>
    protected void CheckAdjacentNodesWithFloor(int aGridX, int aGridY, PathNode aConnectingNode, PathNode aGoalNode)
    {
        PathNode currentNode = pathEnvironment.GetNode(aGridX, aGridY);
        if ((currentNode.Type & NODE_TYPE.Walkable) == 0 || !currentNode.IsOpen) {
            return;
        }

        PathNode currentNodeFloor = pathEnvironment.GetNode(aGridX, aGridY + 1);
        if ((currentNodeFloor.Type & NODE_TYPE.Walkable) != 0) {
            if (currentNode.Location.x < aGoalNode.Location.x - 0.1f ||
                currentNode.Location.x > aGoalNode.Location.x + 0.1f ||
                currentNode.Location.y < aGoalNode.Location.y - 0.1f ||
                currentNode.Location.y > aGoalNode.Location.y + 0.1f) {
                return;
            }
        }
        else if((currentNodeFloor.Type & NODE_TYPE.Liquid) != 0) {
            return;
        }

        if (currentNode.HeapIndex != -1) {
            if (aConnectingNode.BaseCost + adjacentCost < currentNode.BaseCost) {
                currentNode.BaseCost = aConnectingNode.BaseCost + adjacentCost;
                currentNode.Heuristic = Vector2.SqrMagnitude(aGoalNode.Location - currentNode.Location);
                currentNode.ConnectingNode = aConnectingNode;
                pathEnvironment.OpenNodes.UpdateItem(currentNode);
            }
        }
        else {
            currentNode.BaseCost = aConnectingNode.BaseCost + adjacentCost;
            currentNode.Heuristic = Vector2.SqrMagnitude(aGoalNode.Location - currentNode.Location);
            currentNode.ConnectingNode = aConnectingNode;
            pathEnvironment.AddOpenNode(currentNode);
        }
    }

    private void CheckJump(PathNode aConnectingNode, PathNode aGoalNode)
    {
        // Candidates come from the environment within jumpDistanceCheck. If the straight line to a
        // candidate is blocked, the line to the cell at GridY - 1, one row up, is tried. Either
        // test passing keeps the original candidate as the node that is costed and queued.
        List<PathNode> jumpNodes = pathEnvironment.GetJumpNodes(aConnectingNode, jumpDistanceCheck, checkAgainst);
        foreach (PathNode node in jumpNodes) {
            if ((node.Type & NODE_TYPE.Walkable) == 0 || !node.IsOpen) {
                continue;
            }
            if (!IsValidJump(aConnectingNode, node)) {
                PathNode firstNodeBelow = pathEnvironment.GetNode(node.GridX, node.GridY - 1);
                if (!IsValidJump(aConnectingNode, firstNodeBelow)) {
                    continue;
                }
            }
            // Lower GridY is higher up, so a target with a lower GridY is an upward jump.
            float cost = aConnectingNode.BaseCost + (node.GridY < aConnectingNode.GridY ? jumpUpCost : jumpDownCost);
            if (node.HeapIndex != -1) {
                if (cost < node.BaseCost) {
                    node.BaseCost = cost;
                    node.Heuristic = Vector2.SqrMagnitude(aGoalNode.Location - node.Location);
                    node.ConnectingNode = aConnectingNode;
                    pathEnvironment.OpenNodes.UpdateItem(node);
                }
            }
            else {
                node.BaseCost = cost;
                node.Heuristic = Vector2.SqrMagnitude(aGoalNode.Location - node.Location);
                node.ConnectingNode = aConnectingNode;
                pathEnvironment.AddOpenNode(node);
            }
        }
    }

    private bool IsValidJump(PathNode aConnectingNode, PathNode aJumpNode)
    {
        // The line starts 0.1 above the take-off node. A hit counts as blocking unless it lies
        // exactly at the landing location, compared with Unity's approximate Vector2 equality.
        if (Physics2D.LinecastNonAlloc((aConnectingNode.Location + Vector2.up * 0.1f), aJumpNode.Location, groundRaycasts, (int)checkAgainst) > 0 &&
            groundRaycasts[0].point != aJumpNode.Location) {
            return false;
        }

        return true;
    }

    private void CheckDrop(int aGridX, int aGridY, int aCost, PathNode aConnectingNode, PathNode aGoalNode)
    {
        PathNode currentNode = pathEnvironment.GetNode(aGridX, aGridY);
        if ((currentNode.Type & NODE_TYPE.Walkable) == 0) {
            return;
        }

        // Casts up to 50 units down from the walkable side cell; no hit or a Bypass-tagged surface
        // gives no drop. The landing is the cell at the hit point, or one row up if that cell is
        // not walkable, and it is relaxed like a step using aCost.
        RaycastHit2D groundCheck = Physics2D.Raycast(currentNode.Location, Vector2.down, 50f, (int)checkAgainst);
        if (groundCheck.collider != null && !groundCheck.collider.CompareTag("Bypass")) {
            Vector2 closestHitPoint = groundCheck.point;
            PathNode dropNode = pathEnvironment.GetNode(closestHitPoint);
            if ((dropNode.Type & NODE_TYPE.Walkable) == 0) {
                dropNode = pathEnvironment.GetNode(dropNode.GridX, dropNode.GridY - 1);
                if ((dropNode.Type & NODE_TYPE.Walkable) == 0) {
                    return;
                }
            }

            if (!dropNode.IsOpen) {
                return;
            }
            if (dropNode.HeapIndex != -1) {
                if (aConnectingNode.BaseCost + aCost < dropNode.BaseCost) {
                    dropNode.BaseCost = aConnectingNode.BaseCost + aCost;
                    dropNode.Heuristic = Vector2.SqrMagnitude(aGoalNode.Location - dropNode.Location);
                    dropNode.ConnectingNode = aConnectingNode;
                    pathEnvironment.OpenNodes.UpdateItem(dropNode);
                }
            }
            else {
                dropNode.BaseCost = aConnectingNode.BaseCost + aCost;
                dropNode.Heuristic = Vector2.SqrMagnitude(aGoalNode.Location - dropNode.Location);
                dropNode.ConnectingNode = aConnectingNode;
                pathEnvironment.AddOpenNode(dropNode);
            }
        }
    }

    public override bool IsAtNode(PathNode aEnvironmentNode)
    {
        return (pathEnvironment.GetNode(transform.position) == aEnvironmentNode);
    }

    public override bool InRangeOfObstructedGoal(PathNode aTargetNode, PathNode aCurrentNode)
    {
        // Applies only when the goal cell is not walkable or its floor cell is walkable. In that
        // case any node within 10 units with an unobstructed line to the goal counts as reached.
        // It reads goalFloorNode, so FindPath must have set it first.
        if ((aTargetNode.Type & NODE_TYPE.Walkable) == 0 || 
            (goalFloorNode.Type & NODE_TYPE.Walkable) != 0) {
            if (VectorUtilities.WithinRange(aTargetNode.Location, aCurrentNode.Location, 10f) &&
                Physics2D.LinecastNonAlloc(aCurrentNode.Location, aTargetNode.Location, groundRaycasts, (int)checkAgainst) == 0) {
                return true;
            }
        }
        return false;
    }

    public override bool IsInNavigablePosition(GameObject aGameObject)
    {
        // Any of three downward rays, at the object and one unit to each side, hitting a Bypass
        // surface rejects the position. Otherwise the walkable state of the cell 0.4 above the
        // ground hit decides; with no centre hit, the cell at the world origin decides.
        Vector3 navPosition = Vector3.zero;
        if (Physics2D.RaycastNonAlloc(aGameObject.transform.position, Vector2.down, groundRaycasts, 125f, (int)checkAgainst) > 0) {
            if (groundRaycasts[0].collider.CompareTag("Bypass")) {
                return false;
            }
            navPosition = groundRaycasts[0].point;
            if (Physics2D.RaycastNonAlloc((aGameObject.transform.position + Vector3.left), Vector2.down, groundRaycasts, 125f, (int)checkAgainst) > 0 &&
                groundRaycasts[0].collider.CompareTag("Bypass")) {
                return false;
            }
            if (Physics2D.RaycastNonAlloc((aGameObject.transform.position + Vector3.right), Vector2.down, groundRaycasts, 125f, (int)checkAgainst) > 0 &&
                groundRaycasts[0].collider.CompareTag("Bypass")) {
                return false;
            }
            navPosition += Vector3.up * 0.4f;
        }

        PathNode node = pathEnvironment.GetNode(navPosition);
        return ((node.Type & NODE_TYPE.Walkable) != 0);
    }

    public override Vector3 GetTargetPosition(GameObject aGameObject)
    {
        // Returns the ground below the object raised by 0.4, replaced by a side ray's result when
        // that hit lies more than 3 units higher; the right ray is compared against the left's
        // result. Example: centre ground at 0 gives 0.4, left ground at 4 exceeds 3.4 and gives
        // 4.4, and right ground at 5 does not exceed 7.4. With no ground below, the object's own
        // position is returned.
        Vector3 floorPosition = aGameObject.transform.position;
        if (Physics2D.RaycastNonAlloc(aGameObject.transform.position, Vector2.down, groundRaycasts, 125f, (int)checkAgainst) > 0) {
            floorPosition = groundRaycasts[0].point;
            floorPosition += Vector3.up * 0.4f;

            // Check to the left
            if (Physics2D.RaycastNonAlloc((aGameObject.transform.position + Vector3.left), Vector2.down, groundRaycasts, 125f, (int)checkAgainst) > 0) {
                Vector2 hitPoint = groundRaycasts[0].point;
                if (hitPoint.y > floorPosition.y + 3f) {
                    floorPosition = groundRaycasts[0].point;
                    floorPosition += Vector3.up * 0.4f;
                }
            }

            // Check to the right
            if (Physics2D.RaycastNonAlloc((aGameObject.transform.position + Vector3.right), Vector2.down, groundRaycasts, 125f, (int)checkAgainst) > 0) {
                if (groundRaycasts[0].point.y > floorPosition.y + 3f) {
                    floorPosition = groundRaycasts[0].point;
                    floorPosition += Vector3.up * 0.4f;
                }
            }
        }

        return floorPosition;
    }

    public override void ResetPath()
    {
        base.ResetPath();

        // Clearing goalFloorNode keeps InRangeOfObstructedGoal from reading the floor of an
        // earlier goal.
        goalFloorNode = null;
    }
}
