/*
 * Turns a game object into a node of the AI's path graph. Initialize stores the AI manager and
 * registers an optional sonar marker. It also finds the environment node under the object and
 * binds the flyer PathRunner and the PlatformerPathRunner on the same object to the current path
 * environment. Initialize must run before ConnectNode, FindPathTo or GetVerticalOffsetPosition,
 * since they use the runners and positions it sets. Path queries go to the flyer runner when
 * EnumUtilities.HasFlag reports Flying for the given type, otherwise to the ground runner.
 */
using UnityEngine;

/// <summary>  
/// The base class for all bug nodes
/// </summary>
public class BugNode : MonoBehaviour
{ 
    [SerializeField]
    private OffscreenMarkerIndicator uiIndicator;

    protected AIManager aiManager;

    protected PathRunner flyerPathRunner;
    protected PlatformerPathRunner platformerPathRunner;

    protected Transform nodeTransform;
    protected Health health;

    // Vertical offset position
    private Vector3 flyerVerticalOffsetPosition;
    private Vector3 platformerVerticalOffsetPosition;

    // Path data
    private PathNode environmentData;

    public Transform NodeTransform
    {
        get { return nodeTransform; }
    }

    /// <summary>
    /// False while no Health is assigned; BugNode itself never assigns one.
    /// </summary>
    public bool IsDestroyed
    {
        get { return health != null && health.isDead; }
    }

    public PathNode EnvironmentData
    {
        get { return environmentData; }
    }
  
    public virtual void Initialize(AIManager aManager)
    {
        aiManager = aManager;
        nodeTransform = transform;

        // Radar indicator
        if (uiIndicator != null && uiIndicator.Target != null && uiIndicator.Icon != null)
        {
            HiveManager.Instance.GameUI.OffscreenMarkerController.AddSonarMarker(uiIndicator.Target, uiIndicator.Icon);
        }

        environmentData = aiManager.CurrentPathEnvironment.GetNode(transform.position);
        flyerPathRunner = gameObject.GetComponent<PathRunner>();
        platformerPathRunner = gameObject.GetComponent<PlatformerPathRunner>();
        flyerPathRunner.PathRunnerInitialize(aiManager.CurrentPathEnvironment);
        platformerPathRunner.PathRunnerInitialize(aiManager.CurrentPathEnvironment);

        // Each runner's offset point is the node lifted by that runner's VerticalOffset, unless an
        // upward ray of the same length hits a collider on its CheckAgainst mask. In that case it
        // becomes that collider's transform position lowered by 0.8. Example: a node at y 2 with
        // offset 3 and no hit gives y 5; a hit on a collider centred at y 4 gives y 3.2.
        Vector3 position = transform.position;
        position.y += flyerPathRunner.VerticalOffset;
        RaycastHit2D raycast = Physics2D.Raycast(nodeTransform.position, Vector2.up, flyerPathRunner.VerticalOffset, (int)flyerPathRunner.CheckAgainst);
        if (raycast.collider != null) {
            position = raycast.collider.transform.position;
            position.y -= 0.8f;
        }
        flyerVerticalOffsetPosition = position;

        position = nodeTransform.position;
        position.y += platformerPathRunner.VerticalOffset;
        raycast = Physics2D.Raycast(nodeTransform.position, Vector2.up, platformerPathRunner.VerticalOffset, (int)platformerPathRunner.CheckAgainst);
        if (raycast.collider != null) {
            position = raycast.collider.transform.position;
            position.y -= 0.8f;
        }
        platformerVerticalOffsetPosition = position;
    }

    public void ConnectNode(BugNode aNode)
    {
        // Node-to-node links use a budget of 3000 expanded nodes and ask both runners to cache the
        // result in the environment, unlike FindPathTo's 125 uncached iterations.
        flyerPathRunner.FindPath(transform.position, flyerPathRunner.GetTargetPosition(aNode.gameObject), 3000, true);
        platformerPathRunner.FindPath(transform.position, platformerPathRunner.GetTargetPosition(aNode.gameObject), 3000, true);
    }

    public PATH_RESULT FindPathTo(GameObject aTarget, ENEMY_TYPE aPathType)
    {
        if (EnumUtilities.HasFlag(ENEMY_TYPE.Flying, aPathType)) {
            return flyerPathRunner.FindPath(transform.position, flyerPathRunner.GetTargetPosition(aTarget), 125, false);
        }

        return platformerPathRunner.FindPath(transform.position, platformerPathRunner.GetTargetPosition(aTarget), 125, false);
    }

    public Vector3 GetVerticalOffsetPosition(ENEMY_TYPE aType)
    {
        // Only an exact Flying or Ground value matches here; any other value, such as Any, yields
        // Vector3.zero, unlike the flag test in FindPathTo.
        switch (aType) {
            case ENEMY_TYPE.Flying:     return flyerVerticalOffsetPosition;
            case ENEMY_TYPE.Ground:     return platformerVerticalOffsetPosition;
        }
        return Vector3.zero;
    }

    protected PathRunner GetPathRunner(ENEMY_TYPE aType)
    {
        if (EnumUtilities.HasFlag(ENEMY_TYPE.Flying, aType)) {
            return flyerPathRunner;
        }
        else {
            return platformerPathRunner;
        }
    }
}
