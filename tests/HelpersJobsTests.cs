/*
 * Exercises path finding on a small tile grid, pooled projectile and loot physics, Bezier tangent
 * defaults, custom value parsing and seeded loot drops against the engine. Tiles are Ground-tagged
 * boxes placed at (x, -y), so grid row y sits at world y = -y and rows grow downwards. Pooled
 * objects are built from prefabs with fixed-point rigidbodies, given to a pool of size one and
 * spawned before use. The loot test resets the engine and the hive inside each drop, so runs with
 * the same seed start from equal state.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class HelpersJobsTests : EngineTest
{
    static GameObject Tile(int x, int y, string tag = "Ground")
    {
        GameObject go = new GameObject("Tile");
        go.tag = tag;
        go.layer = LayerMask.NameToLayer("Ground");
        // Negated y puts row 0 on top; a tile at grid (1, 2) is at world (1, -2).
        go.transform.position = new Vector3(x, -y, 0f);
        go.AddComponent<BoxCollider2D>();
        return go;
    }

    // 8 x 5 grid, row 0 on top: floor on row 4, a wall two tiles high at column 3, and a sealed
    // pocket at (7, 3).
    static PathEnvironment Grid()
    {
        List<Transform> tiles = new List<Transform>();
        for (int x = 0; x < 8; x++) tiles.Add(Tile(x, 4).transform);
        // Pairs of x and y: (3, 2) and (3, 3) form the wall above the floor, while (6, 2), (6, 3),
        // (7, 2), the floor below and the grid's right edge enclose cell (7, 3).
        int[] walls = { 3, 2, 3, 3, 6, 2, 6, 3, 7, 2 };
        for (int i = 0; i < walls.Length; i += 2) tiles.Add(Tile(walls[i], walls[i + 1]).transform);
        return new PathEnvironment(8, 5, 1f, 1f, 1, 1, tiles.ToArray(), new List<GameObject>());
    }

    static T Runner<T>(PathEnvironment env) where T : PathRunner
    {
        T runner = new GameObject("Runner").AddComponent<T>();
        // checkAgainst must hold the Ground mask before PathRunnerInitialize reads the
        // environment.
        Set(runner, "checkAgainst", (LayerMask)LayerMask.GetMask("Ground"));
        runner.PathRunnerInitialize(env);
        return runner;
    }

    [Fact]
    public void PathRunnersGoAroundTheWallAndFailOnASealedTarget()
    {
        PathEnvironment env = Grid();
        PathRunner flyer = Runner<PathRunner>(env);
        // Grid (1, 2) to (5, 2): the path must start and end there, use only walkable nodes and
        // cross column 3 above row 2, over the wall.
        Assert.Equal(PATH_RESULT.Success, flyer.FindPath(new Vector2(1, -2), new Vector2(5, -2)));
        List<PathNode> path = flyer.DuplicatedCurrentPath;
        Assert.Equal(new Vector2(1, -2), path[0].Location);
        Assert.Equal(new Vector2(5, -2), path[path.Count - 1].Location);
        Assert.All(path, n => Assert.True((n.Type & NODE_TYPE.Walkable) != 0));
        Assert.Contains(path, n => n.GridX == 3 && n.GridY < 2);
        // (7, -3) is the enclosed cell, which no path reaches.
        Assert.Equal(PATH_RESULT.Failure, flyer.FindPath(new Vector2(1, -2), new Vector2(7, -3)));

        PlatformerPathRunner walker = Runner<PlatformerPathRunner>(env);
        // A walker must jump to climb the two-high wall; a jump check distance of 4 lets it reach
        // the far side.
        Set(walker, "jumpDistanceCheck", 4f);
        Assert.Equal(PATH_RESULT.Success, walker.FindPath(new Vector2(1, -3), new Vector2(5, -3)));
        path = walker.DuplicatedCurrentPath;
        Assert.Equal(new Vector2(5, -3), path[path.Count - 1].Location);
        // Row 1 at column 3 is the cell on top of the wall, so the walker goes over it.
        Assert.Contains(path, n => n.GridX == 3 && n.GridY == 1);
        // Set returns its target, so calls chain; a costly upward jump and a cheap downward one
        // must show in the node costs.
        Set(Set(walker, "jumpUpCost", 50), "jumpDownCost", 1);
        walker.FindPath(new Vector2(1, -3), new Vector2(5, -3));
        // Crossing column 3 means jumping up, so that node's cost carries the 50.
        Assert.True(walker.DuplicatedCurrentPath.Find(n => n.GridX == 3).BaseCost >= 50, "climbing the wall costs an upward jump");
        Assert.Equal(PATH_RESULT.Failure, walker.FindPath(new Vector2(1, -3), new Vector2(7, -3)));
        // World (2, -3) is grid (2, 3), standing on floor row 4 next to the wall.
        Assert.True(walker.IsInNavigablePosition(new GameObject { transform = { position = new Vector3(2, -3, 0) } }), "on the floor beside the wall");
    }

    /// <summary>
    /// A gravity of zero leaves out Phys2dCollision; timeToDestroy of 100 keeps pooled objects
    /// alive through the tests' frames, and the projectile gets the sprite, particles and effect
    /// length it uses on impact.
    /// </summary>
    static GameObject Prefab<T>(string name, float gravity) where T : PooledTimedDestroy
    {
        GameObject prefab = EngineHost.NewPrefab(name);
        prefab.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
        if (gravity > 0f) prefab.AddComponent<Phys2dCollision>();
        Rigidbody2DExtended body = prefab.AddComponent<Rigidbody2DExtended>();
        body.CollisionLayers = LayerMask.GetMask("Ground");
        Set(Get(body, "attributes"), "gravityScale", gravity);
        T pooled = prefab.AddComponent<T>();
        Set(pooled, "timeToDestroy", 100f);
        prefab.layer = LayerMask.NameToLayer("Pickup");
        if (pooled is PulseRifleProjectile)
        {
            Set(pooled, "mySprite", prefab.AddComponent<SpriteRenderer>());
            Set(pooled, "collisionParticle", prefab.AddComponent<ParticleSystem>());
            Set(pooled, "effectLength", 100f);
        }
        return prefab;
    }

    /// <summary>
    /// A pool of one object, spawned straight away so the returned instance is active.
    /// </summary>
    static PooledTimedDestroy Pooled<T>(string name, float gravity) where T : PooledTimedDestroy
    {
        GameObject prefab = Prefab<T>(name, gravity);
        ObjectPool pool = new GameObject(name + " pool").AddComponent<ObjectPool>();
        pool.Initialize(prefab, 1);
        return pool.SpawnObject().GetComponent<PooledTimedDestroy>();
    }

    [Fact]
    public void ProjectileHitsTheWallAndLootFallsOntoTheFloor()
    {
        GameObject wall = Tile(5, 0);
        GameObject floor = Tile(0, 4);
        // Stretched along x so the loot lands on it wherever it drifts.
        floor.transform.localScale = new Vector3(20f, 1f, 1f);

        PulseRifleProjectile bullet = (PulseRifleProjectile)Pooled<PulseRifleProjectile>("Bullet", 0f);
        bullet.transform.position = new Vector3(0f, 0f, 0f);
        List<Collider2D> bulletHits = new List<Collider2D>();
        bullet.Rigidbody.onCollision += bulletHits.Add;
        bullet.ShouldExplode = true;
        // Fired from the origin towards the wall tile at x = 5; ShouldExplode is set before the
        // launch.
        bullet.Launch(300f, Vector3.right, null);

        PooledTimedDestroy loot = Pooled<PooledTimedDestroy>("Loot", 1f);
        loot.transform.position = new Vector3(-3f, -1f, 0f);
        List<Collider2D> lootHits = new List<Collider2D>();
        loot.Rigidbody.onCollision += lootHits.Add;
        // A fixed-point force up and to the right; after ten frames the loot must be higher than
        // where it started.
        loot.Rigidbody.AddForce(new FixedVector2(30, 150));

        EngineHost.RunFrames(10);
        Assert.True(loot.transform.position.y > -1f, "loot is thrown upwards first");
        EngineHost.RunFrames(170);

        Assert.Equal(wall.GetComponent<Collider2D>(), bulletHits[0]);
        Assert.True(bullet.HitSomething);
        Assert.InRange(bullet.transform.position.x, 4f, 4.5f);
        Assert.Equal(floor.GetComponent<Collider2D>(), lootHits[lootHits.Count - 1]);
        // -3.25 is where a box 0.5 high rests on a unit-high tile centred at y = -4; the vertical
        // velocity is exactly zero once it rests.
        Assert.InRange(loot.transform.position.y, -3.3f, -3.2f);
        Assert.True(loot.transform.position.x > -3f);
        Assert.Equal((Fixed32)0, loot.Rigidbody.Velocity.y);
    }

    [Fact]
    public void BezierPointWithoutTangentsGetsZeroLengthOnes()
    {
        // No tangents are assigned; after a frame both tangents sit on the point itself, with zero
        // length.
        BezierPoint point = new GameObject("Point").AddComponent<BezierPoint>();
        point.transform.position = new Vector3(2f, 3f, 0f);
        EngineHost.RunFrame();
        Assert.Equal(point.transform.position, point.UpTangent.position);
        Assert.Equal(point.transform.position, point.DownTangent.position);
    }

    [Fact]
    public void CustomValuesParseEveryType()
    {
        TestCustomValues values = new GameObject("Values").AddComponent<TestCustomValues>();
        // Setup, then parsing, then applying; the unknown key and the trailing '/' are skipped,
        // and the space in "hello world" is kept.
        values.SetupAllValues();
        values.InitializeAllValues("ValueA:-7/ValueB:2.5/ValueC:True/ValueD:(1.5, -2.0)/ValueE:(1.0, 2.0, 3.5)/ValueF:hello world/Unknown:1/");
        values.SetupGameObject();
        Assert.Equal(-7, values.TestValueA);
        Assert.Equal(2.5f, values.TestValueB);
        Assert.True(values.TestValueC);
        Assert.Equal(new Vector2(1.5f, -2f), values.TestValueD);
        Assert.Equal(new Vector3(1f, 2f, 3.5f), values.TestValueE);
        Assert.Equal("hello world", values.TestValueF);
    }

    static List<Vector2> Drop(int seed)
    {
        // Each call starts from a fresh engine and an empty hive, so only the seed differs between
        // runs.
        EngineHost.Reset();
        HiveManager.Instance.Clear();
        GameObject prefab = Prefab<PooledTimedDestroy>("Gem", 0f);
        // Three objects pooled for the three drops made below.
        prefab.GetComponent<PoolableObject>().poolSize = 3;
        LootManager manager = new GameObject("Loot").AddComponent<LootManager>();
        StringHashTable table = (StringHashTable)Get(manager, "lootTable");
        table.keyList.Add("Gem");
        table.valueList.Add(prefab);
        new GameObject("Dropper").AddComponent<LootDropper>();
        // The seed is set before Initialize and the drop, the points where random numbers are
        // drawn.
        NetRandom.seed = seed;
        manager.Initialize();
        Singleton<LootDropper>.Instance.DropObjects(new Vector3(1f, 1f, 0f), 3, prefab);
        List<Vector2> result = new List<Vector2>();
        // No frame runs after the drop, so dropped objects are still at (1, 1) and only their
        // starting velocities differ.
        foreach (PooledTimedDestroy p in Object.FindObjectsOfType<PooledTimedDestroy>())
            if (p.gameObject.activeInHierarchy && p.transform.position == new Vector3(1f, 1f, 0f))
                result.Add((Vector2)LootManager.GetRigidbody(p.gameObject).Velocity);
        return result;
    }

    [Fact]
    public void SameSeedDropsTheSameLoot()
    {
        // The same seed gives the same three velocities in the same order; another seed gives a
        // different list.
        List<Vector2> first = Drop(1234);
        Assert.Equal(3, first.Count);
        Assert.Equal(first, Drop(1234));
        Assert.NotEqual(first, Drop(99));
    }
}
