/*
 * Holds the Scorcher boss's runtime state: its grid node, facing and turning, per-node and in-lava
 * counters, and the lava shield, and it launches fireballs. Initialize picks the shield size by
 * player count, enters the shield state, places the boss on the bottom-middle node and prepares a
 * fireball pool. The shield state is re-entered through ActivateShieldState. It is left through
 * the callback Health invokes, which turns off emission, the enraged UI and the lava particles.
 * Turning is a two-step handshake: BeginTurn starts the animation and EndTurn applies the new
 * facing.
 */
using UnityEngine;

public class ScorcherSharedData : BossSharedData
{
    [System.Serializable]
    private class FireballAttributes
    {
        [SerializeField]
        private GameObject prefab;
        [SerializeField]
        private int amount;
        [SerializeField]
        private float force;
        [SerializeField]
        private float angle;
        [SerializeField]
        private float angleVariance;

        private ObjectPool pool;

        public GameObject Prefab { get { return prefab; } }
        public int Amount { get { return amount; } }
        public float Force { get { return force; } }
        public float Angle { get { return angle; } }
        public float AngleVariance { get { return angleVariance; } }
        public ObjectPool Pool { get { return pool; } set { pool = value; } }
    }

    [SerializeField]
    private ScorcherAction[] actions;

    [SerializeField, Tooltip("The maximum number of actions the Scorcher can do before moving")]
    private int maxActionsPerNode = 2;
    [SerializeField, Tooltip("The maximum number of movements that can be made before having to exit lava")]
    private int maxMovesInLava = 1;    
    [SerializeField, Tooltip("The shield amount the Scorcher will gain when entering lava for a 1Player run")]
    private float shieldAmount1P = 250f;
    [SerializeField, Tooltip("The shield amount the Scorcher will gain when entering lava for a 2Player run")]
    private float shieldAmount2P = 250f;
    [SerializeField, Tooltip("The shield amount the Scorcher will gain when entering lava for a 3Player run")]
    private float shieldAmount3P = 250f;
    [SerializeField, Tooltip("The shield amount the Scorcher will gain when entering lava for a 4Player run")]
    private float shieldAmount4P = 250f;
    [SerializeField, Range(0f, 1f), Tooltip("The emissive strength when the Scorcher enters lava and gains a shield")]
    private float lavaShieldEmissive = 0.8f;

    [SerializeField]
    private GameObject lavaParticles;

    [SerializeField]
    private LayerMask hazardCollisionLayers;

    [SerializeField]
    private FireballAttributes fireballAttributes;
    [SerializeField]
    private GameObject armorCollider;
    [SerializeField]
    private SpriteRenderer mainRenderer;

    /// <summary>
    /// Exposed alongside the limits maxActionsPerNode and maxMovesInLava. The CurrentNode setter
    /// zeroes currentActionsOnNode.
    /// </summary>
    private int currentActionsOnNode;
    private int currentMovesInLava;

    /// <summary>
    /// Starts facing left, which matches leftScale's negative x.
    /// </summary>
    private bool isFacingLeft = true;
    private bool isTurning;
    private bool isTurningLeft;

    private Animator[] masterAnimators;

    private ScorcherAction currentAction;
    private ScorcherNode previousNode;
    private ScorcherNode currentNode;
    private ScorcherNode[] nodes;

    private Vector3 leftScale = new Vector3(-1f, 1f, 1f);
    private Vector3 rightScale = new Vector3(1f, 1f, 1f);

    private float lavaShieldAmount;

    private BossUIController bossUI;
    private Health health;

    /// <summary>
    /// Setting a node zeroes the per-node action count, so each move gives a fresh allowance.
    /// </summary>
    public ScorcherNode CurrentNode { get { return currentNode; } set { currentActionsOnNode = 0; currentNode = value; } }
    public ScorcherNode PreviousNode { get { return previousNode; } set { previousNode = value; } }
    public ScorcherNode[] Nodes { get { return nodes; } }
    public ScorcherAction CurrentAction { get { return currentAction; } set { currentAction = value; } }
    public ScorcherAction[] Actions { get { return actions; } }
    public int MaxActionsPerNode { get { return maxActionsPerNode; } }
    public int CurrentActionsOnNode { get { return currentActionsOnNode; } set { currentActionsOnNode = value; } }
    public Animator[] MasterAnimators { get { return masterAnimators; } }
    public float LavaShieldAmount { get { return lavaShieldAmount; } }
    public int MaxMovesInLava { get { return maxMovesInLava; } }
    public int CurrentMovesInLava { get { return currentMovesInLava; } set { currentMovesInLava = value; } }
    public LayerMask HazardCollisionLayers { get { return hazardCollisionLayers; } }
    public bool IsTurning { get { return isTurning; } }
    public bool IsFacingLeft { get { return isFacingLeft; } }

    public override void Initialize(AIManager aAIManager, BossSpawner aBossSpawner)
    {
        base.Initialize(aAIManager, aBossSpawner);

        health = GetComponent<Health>();

        // Player counts outside 1 to 4 leave lavaShieldAmount at zero.
        switch (Singleton<GameInfoManager>.Instance.PlayerDescriptionCount)
        {
            case 1:
                lavaShieldAmount = shieldAmount1P;
                break;

            case 2:
                lavaShieldAmount = shieldAmount2P;
                break;

            case 3:
                lavaShieldAmount = shieldAmount3P;
                break;

            case 4:
                lavaShieldAmount = shieldAmount4P;
                break;
        }

        // health, bossUI and lavaShieldAmount must be set before this call, because
        // ActivateShieldState uses all three.
        bossUI = aBossSpawner.BossUI;
        ActivateShieldState();

        nodes = FindObjectsOfType<ScorcherNode>();
        masterAnimators = GetComponent<MasterAnimator>().animators;

        foreach (ScorcherNode node in nodes)
        {
            node.Initialize();

            // The node in the middle column and bottom row is the start. previousNode is set to
            // the same node, since there is no earlier one. If several nodes match, the last one
            // found wins.
            if (node.Column == ScorcherNode.COLUMN.middle && node.Row == ScorcherNode.ROW.bottom)
            {
                currentNode = node;
                previousNode = node;
                transform.position = currentNode.transform.position;
            }
        }

        fireballAttributes.Pool = HiveManager.Instance.GetPool(fireballAttributes.Prefab);
        if(fireballAttributes.Pool == null)
        {
            GameObject poolCreator = new GameObject("Lava fireball projectile pool");
            fireballAttributes.Pool = poolCreator.AddComponent<ObjectPool>();
            fireballAttributes.Pool.Initialize<Projectile>(fireballAttributes.Prefab, fireballAttributes.Prefab.GetComponent<PoolableObject>().poolSize, false);
        }

        armorCollider.SetActive(true);
    }

    /// <summary>
    /// Clears damage-over-time effects. The first call creates the shield with
    /// DeactivateShieldState as Health's callback, and later calls only refill it.
    /// </summary>
    public void ActivateShieldState()
    {
        health.RemoveAllDOTs();
        mainRenderer.material.SetFloat("_EmissiveStrength", lavaShieldEmissive);

        if (health.ShieldInitialized)
        {
            health.FillShield();
        }
        else
        {
            health.InitializeShield(lavaShieldAmount, DeactivateShieldState);
        }

        bossUI.ActivateEnragedState(true);

        lavaParticles.SetActive(true);
    }

    public void DeactivateShieldState()
    {
        mainRenderer.material.SetFloat("_EmissiveStrength", 0f);
        bossUI.ActivateEnragedState(false);

        lavaParticles.SetActive(false);
    }

    /// <summary>
    /// Only records the requested direction. Facing and scale change in EndTurn, and IsTurning
    /// stays true in between.
    /// </summary>
    public void BeginTurn(bool aTurnLeft)
    {
        isTurning = true;
        isTurningLeft = aTurnLeft;

        foreach (Animator animator in masterAnimators)
        {
            animator.SetTrigger("Turn");
        }
    }

    /// <summary>
    /// Flips the boss through its x scale, (-1,1,1) for left, and returns every animator to Idle.
    /// </summary>
    public void EndTurn()
    {
        if (isTurningLeft)
        {
            isFacingLeft = true;
            transform.localScale = leftScale;
        }
        else
        {
            isFacingLeft = false;
            transform.localScale = rightScale;
        }

        foreach (Animator animator in masterAnimators)
        {
            animator.SetTrigger("Idle");
        }

        isTurning = false;
    }

    public void LaunchFireballs(Vector3 aPosition)
    {
        for(int i = 0; i < fireballAttributes.Amount; i++)
        {
            // Each fireball's angle is Angle plus a random offset within ±AngleVariance, converted
            // to radians. For example, Angle 90 with variance 15 spreads the shots between 75 and
            // 105 degrees.
            float angleVariance = NetRandom.Range(-fireballAttributes.AngleVariance, fireballAttributes.AngleVariance);
            float angle = fireballAttributes.Angle + angleVariance;
            FixedVector2 direction = FixedVector2.InDirection(angle * FixedMath.Deg2Rad);

            Projectile projectile = fireballAttributes.Pool.GetObjectComponent<Projectile>();
            projectile.transform.position = aPosition;
            projectile.Launch(fireballAttributes.Force, direction, gameObject);
        }        
    }

    /// <summary>
    /// Besides the base reset, stops every falling platform in the scene from falling.
    /// </summary>
    public override void Reset()
    {
        base.Reset();

        FallingPlatformHazard[] fallingPlatforms = FindObjectsOfType<FallingPlatformHazard>();

        foreach(FallingPlatformHazard platform in fallingPlatforms)
        {
            platform.DisableFalling();
        }
    }
}
