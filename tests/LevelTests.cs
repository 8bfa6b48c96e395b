using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class LevelTests : EngineTest
{
    GameInfoManager game;

    public LevelTests()
    {
        // HiveManager lives for the whole session: a new session per test.
        typeof(HiveManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        GameObject boot = new GameObject("GameInfoManager");
        game = boot.AddComponent<GameInfoManager>();
        GameObject net = new GameObject("NetController");
        net.SetActive(false);
        NetControllerImpl.Instance = net.AddComponent<NetControllerImpl>();
    }

    /// <summary>A placeholder prefab: a blank sprite of the given size in world units.</summary>
    static GameObject Blank(string name, float w = 0.8f, float h = 0.8f)
    {
        GameObject go = EngineHost.NewPrefab(name);
        go.AddComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D((int)(w * 100), (int)(h * 100)), new Rect(0, 0, w * 100, h * 100), new Vector2(0.5f, 0.5f));
        return go;
    }

    /// <summary>A palette whose tiles are all blank placeholders, with the components the generator looks up.</summary>
    static LevelPalette Palette(LevelPalette.PALETTE_TYPE type, params GameObject[] meshes)
    {
        LevelPalette palette = new GameObject("Palette " + type).AddComponent<LevelPalette>();
        palette.paletteType = type;
        foreach (FieldInfo f in typeof(LevelPalette).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            if (f.FieldType == typeof(GameObject)) f.SetValue(palette, Blank(f.Name));
            else if (f.FieldType == typeof(GameObject[])) f.SetValue(palette, new[] { Blank(f.Name) });
        }
        palette.backgroundTexture = Blank("background", 3.2f, 3.2f);
        palette.ColliderObject.AddComponent<BoxCollider2D>();
        palette.destructibleCollider.AddComponent<DestructibleTileDeath>();
        palette.staticMeshesValues = meshes;
        palette.meshCategories = new string[0];
        return palette;
    }

    static TextAsset List(string path) { return Resources.Load<TextAsset>(path); }

    static string Layout(LevelPalette palette, int seed, out LevelGenerator generator)
    {
        NetRandom.seed = seed;
        generator = new LevelGenerator { modulesWide = 3, modulesHigh = 2 };
        generator.LoadLevelPalette(palette);
        Assert.True(generator.ParseTextAssets(List("ModuleLists/CrystalCaverns/Caverns"), List("ObstacleLists/CrystalCaverns/Rocks")));
        generator.GenerateLevel(out GameObject start, out GameObject end);
        Assert.True(generator.FloodMap(start, end));
        return string.Join(",", generator.GetModuleNames) + ":" + string.Join(",", generator.thisLevel.GetComponentsInChildren<Transform>().Select(t => t.name + t.position));
    }

    [Fact]
    public void GeneratorBuildsOneLayoutPerSeedAndRefusesMissingLists()
    {
        LevelPalette palette = Palette(LevelPalette.PALETTE_TYPE.crystal);
        string first = Layout(palette, 7, out LevelGenerator generator);
        Assert.Equal(first, Layout(palette, 7, out _));
        Assert.NotEqual(first, Layout(palette, 5, out _));
        Assert.StartsWith("enterTile", generator.EntranceTile.name);
        Assert.StartsWith("exitTile", generator.ExitTile.name);
        Assert.NotEmpty(generator.thisLevel.GetComponentsInChildren<BoxCollider2D>());
        Assert.True(NetControllerImpl.Instance.HiveLoaded);

        LevelGenerator refused = new LevelGenerator();
        Assert.False(refused.ParseTextAssets(List("ModuleLists/None"), List("ObstacleLists/CrystalCaverns/Rocks")));
        Assert.False(refused.ParseModuleList(new TextAsset("")));
        Assert.False(refused.ParseObstacleList(new TextAsset("3\n2")));
    }
}
