/*
 * Builds a tile level as Unity objects from text lists. A parse call reads module or single-room
 * strings and obstacle strings and sizes the tiles array, and LoadLevelPalette supplies the
 * prefabs. GenerateLevel lays a BuildPath string over the module grid and draws one module per
 * character with NetRandom. It places each module's character grid through LoadModuleFromString
 * and SetSpecificTile and its mesh string through LoadMeshesFromString, then puts a random
 * obstacle on each 'S' marker; GenerateSingleRoom does the same for one room. Both then add a
 * ground border, let SmoothLevel add corners, edge gravel and merged colliders, and tile a
 * background under one container, while in challenge mode RevertSeed and OverwriteSeed move
 * NetRandom off and back onto the static levelSeed around tile placement and smoothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;


/// <summary>
/// Tile coordinates are (column, row) into the tiles array, with rows growing downward:
/// SetSpecificTile places cell (x, y) at world (x * tileSizeX, -y * tileSizeY) plus
/// levelPositionOffset, and module coordinates are shifted by borderDepth before they reach the
/// array.
/// </summary>
public class LevelGenerator
{
    /// <summary>
    /// Number of modules across and down; every array sized by the parsers and every bounds check
    /// multiplies module tile sizes by these. BuildSnakePath raises either to 2 if smaller,
    /// changing them for all later calls. Single-room generation sizes tiles from one room only, so
    /// it depends on both staying 1.
    /// </summary>
    public int modulesWide = 1;
    public int modulesHigh = 1;

    /// <summary>
    /// Module list after the sixteen header entries, three entries per module: name, tile-character
    /// grid and mesh string, so module k occupies entries 3k, 3k+1 and 3k+2. A single-room list
    /// instead keeps every entry and uses five per room: name, width, height, grid, meshes.
    /// </summary>
    public string[] moduleStrings; //created by parsing module list
    /// <summary>
    /// Obstacle entries after the two size entries, in groups of three; only entry 3k+1 (grid) and
    /// 3k+2 (mesh string) of each group are read.
    /// </summary>
    public string[] obstacleStrings; //created by reading the obstacle text file
    /// <summary>
    /// Cells of ground added on each side of the level; the tiles array is borderDepth larger on
    /// every edge, and LoadModuleFromString and LoadMeshesFromString shift module content by this
    /// amount.
    /// </summary>
    public int borderDepth = 1;

    public LevelPalette palette;
    /// <summary>
    /// Added to the world position of every tile from SetSpecificTile and to the background origin;
    /// mesh positions from LoadMeshesFromString do not include it.
    /// </summary>
    public Vector3 levelPositionOffset = Vector3.zero;

    //These are indexes into the above two lists of strings,
    //to be read from file
    int moduleTilesWide;
    /// <summary>
    /// Tile size of one module. Set from the module list header, from the obstacle size when the
    /// obstacle list is parsed while tiles is still null, per room in GenerateSingleRoom and by
    /// GenerateSingleRoomFromString; array sizes and bounds checks are computed from the current
    /// values.
    /// </summary>
    int moduleTilesHigh;

    /// <summary>
    /// Each pair is a first module number and a count within the module list, read from the header;
    /// GenerateLevel draws a module number from a pair and multiplies it by 3 to reach its entries.
    /// Single-room parsing sets them all to zero.
    /// </summary>
    int miscListIndex;
    int miscListLength;
    int leftRightExitListIndex;
    int leftRightExitListLength;
    int topExitListIndex;
    int topExitListLength;
    int bottomExitListIndex;
    int bottomExitListLength;
    int topBottomExitListIndex;
    int topBottomExitListLength;
    int enterListIndex;
    int enterListLength;
    int exitListIndex;
    int exitListLength;
    /// <summary>
    /// Tile size of every obstacle grid, from the first two entries of the obstacle list;
    /// LoadModuleFromString rejects a grid whose length is not their product.
    /// </summary>
    int obstacleTilesWide;
    int obstacleTilesHigh;


    //instantiated levels components
    GameObject[,] tiles;
    /// <summary>
    /// One array of instantiated meshes per module in row-major order (index y * modulesWide + x),
    /// kept so ClearCurrentLevel can destroy them; single-room parsing allocates one slot.
    /// </summary>
    GameObject[][] meshes;
    /// <summary>
    /// Background copies from BuildBackground, destroyed by ClearCurrentLevel; the four blank-tile
    /// strips are not stored here.
    /// </summary>
    GameObject[] backgrounds;
    /// <summary>
    /// Name entry of the module placed in each slot, in the same row-major order as meshes.
    /// </summary>
    string[] moduleNames;
    /// <summary>
    /// Array coordinates, border offset included, of each 'S' marker placed by SetSpecificTile; the
    /// generators put an obstacle grid at each.
    /// </summary>
    List<Vector2> obstacleTiles = new List<Vector2>();
    /// <summary>
    /// Overlay objects that SetSpecificTile creates without storing them in tiles, so
    /// ClearCurrentLevel can still destroy them.
    /// </summary>
    List<GameObject> gravelList = new List<GameObject>();
    List<GameObject> stationaryEnemies = new List<GameObject>();
    List<GameObject> destructibleTiles = new List<GameObject>();
    List<GameObject> nodeTiles = new List<GameObject>();
    List<GameObject> exitDoors = new List<GameObject>();
    List<GameObject> entranceDoors = new List<GameObject>();
    List<GameObject> relicRoomDoors = new List<GameObject>();
    List<GameObject> bossSpawnerTiles = new List<GameObject>();
    List<GameObject> crawlerTiles = new List<GameObject>();
    List<DebrisSpawner> debrisSpawnerTiles = new List<DebrisSpawner>();
    List<LocationMarker> playerMarkers = new List<LocationMarker>();
    List<LevelModifier> levelModifiers = new List<LevelModifier>();
    List<LocationMarker> cameraMarkers = new List<LocationMarker>();
    /// <summary>
    /// Container every instantiated tile, mesh, collider and background is parented to.
    /// </summary>
    public GameObject thisLevel;
    Transform thisLevelTransform;

    /// <summary>
    /// Set by 'T' and 'E' tiles and by a RelicChest mesh, which picks the nearest relic door; the
    /// last assignment during a build wins.
    /// </summary>
    GameObject entranceTile;
    GameObject exitTile;

    /// <summary>
    /// Seed kept between RevertSeed and OverwriteSeed in challenge mode; being static it is shared
    /// by every generator and persists between builds. It is -1 until RevertSeed first stores a
    /// seed.
    /// </summary>
    public static int levelSeed = -1;

    public LevelPalette GetPaletteInUse
    {
        get { return palette; }
    }

    public int GetWidthOfModules
    {
        get { return moduleTilesWide; }
    }

    public int GetHeightOfModules
    {
        get { return moduleTilesHigh; }
    }

    public int GetWidthOfObstacles
    {
        get { return obstacleTilesWide; }
    }

    public int GetHeightOfObstacles
    {
        get { return obstacleTilesHigh; }
    }

    public float GetWidthOfTiles
    {
        get { return palette.tileSizeX; }
    }

    public string[] GetModuleNames
    {
        get { return moduleNames; }
    }

    public GameObject EntranceTile
    {
        get { return entranceTile; }
    }

    public GameObject ExitTile
    {
        get { return exitTile; }
    }

    /// <summary>
    /// Each collection getter returns the generator's own list rather than a copy, so callers see
    /// later additions and ClearCurrentLevel's clears.
    /// </summary>
    public List<GameObject> DestructibleTiles
    {
        get { return destructibleTiles; }
    }

    public List<GameObject> NodeTiles
    {
        get { return nodeTiles; }
    }

    public List<GameObject> RelicRoomDoors
    {
        get { return relicRoomDoors; }
    }

    public List<GameObject> EntranceDoors
    {
        get { return entranceDoors; }
    }

    public List<GameObject> ExitDoors
    {
        get { return exitDoors; }
    }

    public List<GameObject> BossSpawnerTiles
    {
        get { return bossSpawnerTiles; }
    }

    public List<GameObject> CrawlerTiles
    {
        get { return crawlerTiles; }
    }

    public List<DebrisSpawner> DebrisSpawnerTiles
    {
        get { return debrisSpawnerTiles; }
    }

    public List<LocationMarker> PlayerMarkers
    {
        get { return playerMarkers; }
    }

    public List<LocationMarker> CameraMarkers
    {
        get { return cameraMarkers; }
    }

    public List<LevelModifier> LevelModifiers
    {
        get { return levelModifiers; }
    }

    public List<GameObject> StationaryEnemies
    {
        get { return stationaryEnemies; }
    }

    /// <summary>
    /// Constructor for the level generator
    /// </summary>
    public LevelGenerator()
    {
        // Creating the generator creates its container object and, in challenge mode, puts
        // NetRandom on levelSeed before any draw.
        thisLevel = new GameObject("Level Container");
        thisLevelTransform = thisLevel.transform;
        OverwriteSeed();
    }

    /// <summary>
    /// Parses the two input text assets to build the levels
    /// </summary>
    public bool ParseTextAssets(TextAsset aModuleTextAsset, TextAsset aObstacleTextAsset)
    {
        // The obstacle list is parsed first: it sizes tiles only while tiles is null, and the
        // module parse then replaces that array with one sized for the whole module grid. A
        // missing obstacle list only logs a warning; the result returned is the module list's.
        ParseObstacleList(aObstacleTextAsset);
        return ParseModuleList(aModuleTextAsset);
    }

    /// <summary>
    /// Parses a text asset that has all the possible modules
    /// </summary>
    public bool ParseModuleList(TextAsset aModuleTextAsset)
    {
        if (aModuleTextAsset == null)
        {
            Debug.LogError("No module list filled in. Returning early.");
            return false;
        }

        // Entries are split on '\n' only; a trailing '\r' on numeric entries is accepted because
        // int.Parse allows trailing whitespace.
        string[] singleStringArray = aModuleTextAsset.text.Split('\n');

        if (singleStringArray.Length < 2)
        {
            Debug.LogError("No strings in module list. Returning early.");
            return false;
        }

        // Header layout: entry 0 is the module width in tiles, entry 1 its height, entries 2 to 15
        // seven index/length pairs, and module entries start at 16. A non-numeric header entry
        // makes int.Parse throw instead of returning false.
        moduleTilesWide = int.Parse(singleStringArray[0]);
        moduleTilesHigh = int.Parse(singleStringArray[1]);
        moduleStrings = new string[singleStringArray.Length - 16];
        System.Array.Copy(singleStringArray, 16, moduleStrings, 0, singleStringArray.Length - 16);

        // Pair order in the file is misc, left-right, bottom, top, top-bottom, enter, exit:
        // entries 6 and 7 feed the bottom-exit list and 8 and 9 the top-exit list, though they are
        // assigned out of order here.
        miscListIndex = int.Parse(singleStringArray[2]);
        miscListLength = int.Parse(singleStringArray[3]);
        leftRightExitListIndex = int.Parse(singleStringArray[4]);
        leftRightExitListLength = int.Parse(singleStringArray[5]);
        topExitListIndex = int.Parse(singleStringArray[8]);
        topExitListLength = int.Parse(singleStringArray[9]);
        bottomExitListIndex = int.Parse(singleStringArray[6]);
        bottomExitListLength = int.Parse(singleStringArray[7]);
        topBottomExitListIndex = int.Parse(singleStringArray[10]);
        topBottomExitListLength = int.Parse(singleStringArray[11]);
        enterListIndex = int.Parse(singleStringArray[12]);
        enterListLength = int.Parse(singleStringArray[13]);
        exitListIndex = int.Parse(singleStringArray[14]);
        exitListLength = int.Parse(singleStringArray[15]);

        // Module grid plus border on every side: 4 by 3 modules of 10 by 8 tiles with borderDepth
        // 1 give a 42 by 26 array.
        tiles = new GameObject[modulesWide * moduleTilesWide + borderDepth * 2, modulesHigh * moduleTilesHigh + borderDepth * 2];
        meshes = new GameObject[modulesWide * modulesHigh][];

        moduleNames = new string[modulesWide * modulesHigh];

        return true;
    }

    /// <summary>
    /// Parses a text asset that has obstacle strings
    /// </summary>
    public bool ParseObstacleList(TextAsset aObstacleTextAsset)
    {
        if (aObstacleTextAsset == null)
        {
            Debug.LogWarning("No obstacle list filled in. Returning early.");
            return false;
        }

        string[] singleStringArray = aObstacleTextAsset.text.Split('\n');

        // The first two entries hold only the obstacle size, so at least three are needed for any
        // obstacle.
        if (singleStringArray.Length <= 2)
        {
            Debug.LogWarning("No strings in obstacle list. Returning early.");
            return false;
        }

        return ParseObstacleList(singleStringArray);

    }

    /// <summary>
    /// Shared by the TextAsset and string-array overloads; the string-array path checks no length,
    /// so it needs at least two numeric entries.
    /// </summary>
    bool ParseObstacleList(string[] aObstacleStrings)
    {
        obstacleTilesWide = int.Parse(aObstacleStrings[0]);
        obstacleTilesHigh = int.Parse(aObstacleStrings[1]);
        obstacleStrings = new string[aObstacleStrings.Length - 2];
        System.Array.Copy(aObstacleStrings, 2, obstacleStrings, 0, aObstacleStrings.Length - 2);

        // Only a first parse sizes the array here, from the obstacle size; the module dimensions
        // take the same values so bounds checks agree with it until a module or room parse
        // replaces them.
        if (tiles == null)
        {
            tiles = new GameObject[obstacleTilesWide + borderDepth * 2, obstacleTilesHigh + borderDepth * 2];
            moduleTilesWide = obstacleTilesWide;
            moduleTilesHigh = obstacleTilesHigh;
        }
        return true;
    }

    public bool ParseSingleRoomTextAssets(TextAsset aSingleRoomTextAsset, TextAsset aObstacleTextAsset)
    {
        // Same order as ParseTextAssets: obstacles first, so the room list's result is the one
        // returned.
        ParseObstacleList(aObstacleTextAsset);
        return ParseSingleRoomList(aSingleRoomTextAsset);
    }

    public bool ParseSingleRoomTextAssets(string[] aSingleRoomStrings, string[] aObstacleStrings)
    {
        ParseObstacleList(aObstacleStrings);
        return ParseSingleRoomList(aSingleRoomStrings);
    }

    public bool ParseSingleRoomList(TextAsset aSingleRoomTextAsset)
    {
        if (aSingleRoomTextAsset == null)
        {
            Debug.LogError("No module list filled in. Returning early.");
            return false;
        }
        string[] singleStringArray = aSingleRoomTextAsset.text.Split('\n');
        return ParseSingleRoomList(singleStringArray);
    }

    /// <summary>
    /// A single-room list has no header, so every entry is kept and the module list pairs are
    /// zeroed; room sizes come from each room's own entries in GenerateSingleRoom.
    /// </summary>
    bool ParseSingleRoomList(string[] aModuleStrings)
    {
        moduleStrings = new string[aModuleStrings.Length];
        System.Array.Copy(aModuleStrings, 0, moduleStrings, 0, aModuleStrings.Length);

        miscListIndex = 0;
        miscListLength = 0;
        leftRightExitListIndex = 0;
        leftRightExitListLength = 0;
        topExitListIndex = 0;
        topExitListLength = 0;
        bottomExitListIndex = 0;
        bottomExitListLength = 0;
        topBottomExitListIndex = 0;
        topBottomExitListLength = 0;
        enterListIndex = 0;
        enterListLength = 0;
        exitListIndex = 0;
        exitListLength = 0;

        // One module slot, matching the 1 by 1 module grid a single room uses.
        meshes = new GameObject[1][];
        moduleNames = new string[1];

        return true;
    }

    /// <summary>
    /// Takes the parsed module strings and builds the level
    /// </summary>
    public void GenerateLevel(out GameObject aStartTile, out GameObject aEndTile)
    {
        NetRandom.LogFull("GenerateLevel:Start");

        int currentXCoord = 0;
        int currentYCoord = 0;
        int startModuleIndex = 0;
        int endModuleIndex = 0;
        // One character per module in row-major order, '0' to '6', naming the list each module is
        // drawn from; the start and end outputs are not used further here.
        string levelPath = BuildPath(out startModuleIndex, out endModuleIndex);
        int debugArrayIndex = 0;

        //build the floor and walls
        for (var indexY = 0; indexY < modulesHigh; ++indexY)
        {
            for (var indexX = 0; indexX < modulesWide; ++indexX)
            {
                int actualModuleIndex = 0;

                // '0' misc, '1' left-right, '2' bottom exit, '3' top exit, '4' top and bottom, '5'
                // enter, '6' exit; any other character leaves module number 0.
                char exitType = levelPath[debugArrayIndex];
                if (exitType == '0')
                {
                    actualModuleIndex = NetRandom.Range(miscListIndex, miscListIndex + miscListLength);
                }
                else if (exitType == '1')
                {
                    actualModuleIndex = NetRandom.Range(leftRightExitListIndex, leftRightExitListIndex + leftRightExitListLength);
                }
                else if (exitType == '2')
                {
                    actualModuleIndex = NetRandom.Range(bottomExitListIndex, bottomExitListIndex + bottomExitListLength);
                }
                else if (exitType == '3')
                {
                    actualModuleIndex = NetRandom.Range(topExitListIndex, topExitListIndex + topExitListLength);
                }
                else if (exitType == '4')
                {
                    actualModuleIndex = NetRandom.Range(topBottomExitListIndex, topBottomExitListIndex + topBottomExitListLength);
                }
                else if (exitType == '5')
                {
                    actualModuleIndex = NetRandom.Range(enterListIndex, enterListIndex + enterListLength);
                }
                else if (exitType == '6')
                {
                    actualModuleIndex = NetRandom.Range(exitListIndex, exitListIndex + exitListLength);
                }

                // Module number k becomes string index 3k + 1, its grid; the name sits one before
                // and the mesh string one after. For k = 4: name 12, grid 13, meshes 14.
                actualModuleIndex *= 3;
                actualModuleIndex++;
                moduleNames[debugArrayIndex] = moduleStrings[actualModuleIndex - 1];
                // Modules are laid side by side in tile units: module (2, 1) of 10 by 8 tiles
                // starts at tile (20, 8) before the border shift; its meshes get the same origin
                // in world units, with y negated because rows go down.
                LoadModuleFromString(moduleStrings[actualModuleIndex], currentXCoord, currentYCoord, moduleTilesWide, moduleTilesHigh);
                meshes[debugArrayIndex] = LoadMeshesFromString(moduleStrings[actualModuleIndex + 1], palette.tileSizeX * currentXCoord, palette.tileSizeY * -currentYCoord);

                currentXCoord += moduleTilesWide;
                debugArrayIndex++;
            }
            currentXCoord = 0;
            currentYCoord += moduleTilesHigh;
        }

        // An obstacle grid goes on every 'S' marker collected while placing modules; it replaces
        // the marker tile, since SetSpecificTile deletes what it overwrites.
        foreach (Vector2 coords in obstacleTiles)
        {
            // Marker coordinates already include the border and LoadModuleFromString adds it
            // again. With borderDepth 1, a marker at (20, 15) and 5 by 3 obstacles pass (17, 12)
            // and fill columns 18 to 22 and rows 13 to 15, centred on the marker's column with the
            // bottom row on the marker's row.
            currentXCoord = (int)coords.x - 3;
            currentYCoord = (int)coords.y - obstacleTilesHigh;

            // An obstacle number from the count of triples, turned into its grid index 3k + 1 as
            // for modules.
            int actualObstacleIndex = NetRandom.Range(0, obstacleStrings.Length / 3);
            actualObstacleIndex *= 3;
            actualObstacleIndex++;

            LoadModuleFromString(obstacleStrings[actualObstacleIndex], currentXCoord, currentYCoord, obstacleTilesWide, obstacleTilesHigh);
            LoadMeshesFromString(obstacleStrings[actualObstacleIndex + 1], palette.tileSizeX * currentXCoord, palette.tileSizeY * -currentYCoord);
        }

        // In challenge mode the border, corner and gravel draws run off the level seed, whose
        // position is held in levelSeed until OverwriteSeed restores it before the background.
        RevertSeed();

        // Borders go in before SmoothLevel because smoothing reads the edge cells for border
        // gravel and places the side colliders on corner border tiles.
        BuildBorders();
        var environment = SmoothLevel(false);
        OverwriteSeed();
        var background = BuildBackground();

        // Both outputs are the last entrance and exit tiles placed (the entrance may instead be a
        // relic chest's nearest door), or null if the chosen modules had none.
        aStartTile = entranceTile;
        aEndTile = exitTile;

        // Flags the network controller's HiveLoaded once all level objects exist.
        NetControllerImpl.Instance.HiveLoaded = true;
        NetRandom.LogFull("GenerateLevel:End");
    }

    public GameObject GenerateSingleRoom(int aWantedRoomIndex = -1, int aWantedObstacleListIndex = -1)
    {
        // Relic doors are gathered fresh for this room; a RelicChest mesh in it picks the nearest
        // of these as entranceTile.
        relicRoomDoors.Clear();

        // Rooms take five entries each: name, width, height, grid, meshes. Room r lands on grid
        // index 5r + 3; for r = 1 that is 8, with the name at 5, width 6, height 7 and meshes 9.
        int randomRoomIndex = aWantedRoomIndex == -1 ? NetRandom.Range(0, (moduleStrings.Length / 5)) : aWantedRoomIndex;
        randomRoomIndex *= 5;
        randomRoomIndex += 3;

        moduleNames[0] = moduleStrings[randomRoomIndex - 3];
        moduleTilesWide = int.Parse(moduleStrings[randomRoomIndex - 2]);
        moduleTilesHigh = int.Parse(moduleStrings[randomRoomIndex - 1]);

        // The array is replaced for this room's size plus border, so ClearCurrentLevel only
        // reaches tiles of the latest room.
        tiles = new GameObject[moduleTilesWide + borderDepth * 2, moduleTilesHigh + borderDepth * 2];

        // The grid goes in before the meshes so relic door tiles are already in relicRoomDoors
        // when a RelicChest mesh looks for its nearest door.
        LoadModuleFromString(moduleStrings[randomRoomIndex], 0, 0, moduleTilesWide, moduleTilesHigh);
        meshes[0] = LoadMeshesFromString(moduleStrings[randomRoomIndex + 1], 0, 0);

        foreach (Vector2 coords in obstacleTiles)
        {
            int currentXCoord = (int)coords.x - 3;
            int currentYCoord = (int)coords.y - obstacleTilesHigh;

            // A wanted index picks the triple it falls in: 6, 7 and 8 all become 2 and then grid
            // index 7. With -1 each marker draws its own obstacle.
            int actual = aWantedObstacleListIndex == -1 ? NetRandom.Range(0, obstacleStrings.Length / 3) : aWantedObstacleListIndex / 3;
            actual *= 3;
            actual++;

            LoadModuleFromString(obstacleStrings[actual], currentXCoord, currentYCoord, obstacleTilesWide, obstacleTilesHigh);
            LoadMeshesFromString(obstacleStrings[actual + 1], palette.tileSizeX * currentXCoord, palette.tileSizeY * -currentYCoord);
        }

        // Same seed bracket and finishing order as GenerateLevel.
        RevertSeed();
        BuildBorders();
        SmoothLevel(false);
        OverwriteSeed();
        BuildBackground();

        // The entrance set by a 'T' or 'E' tile or by a relic chest's nearest door; null if the
        // room has none.
        return entranceTile;
    }

    public GameObject GenerateTransition()
    {
        return null;
    }

    /// <summary>
    /// For the level editor
    /// </summary>
    public GameObject[,] GenerateSingleRoomFromString(string aModuleString, int aXCoord, int aYCoord, int aWidth, int aHeight)
    {
        // Editor path: sizes the array and module dimensions for one grid and places it with the
        // border offset, but builds no border, smoothing or meshes.
        tiles = new GameObject[aWidth + borderDepth * 2, aHeight + borderDepth * 2];
        moduleTilesWide = aWidth;
        moduleTilesHigh = aHeight;

        GameObject[,] actualRoom = LoadModuleFromString(aModuleString, aXCoord, aYCoord, aWidth, aHeight);

        return actualRoom;
    }

    /// <summary>
    /// Loads the character grid from a string
    /// </summary>
    public GameObject[,] LoadModuleFromString(string aModuleString, int aXCoord, int aYCoord, int aWidth, int aHeight)
    {
        // The grid must hold exactly width * height characters; otherwise nothing is placed and
        // null is returned, which the generators ignore.
        int size = aModuleString.Length;

        //There is an issue with the module string
        if (size != aWidth * aHeight)
        {
            Debug.LogError("There is an issue with module string: " + aModuleString);
            return null;
        }

        int xMax = aXCoord + aWidth;
        int yMax = aYCoord + aHeight;
        // Sized to the module, not the grid passed in, and indexed modulo the module size, so a
        // module placed at tile (20, 8) in 10 by 8 modules fills [0..9, 0..7].
        GameObject[,] actualRoom = new GameObject[moduleTilesWide, moduleTilesHigh];

        int i = 0;
        // In challenge mode tile-variant draws inside the loop happen off the level seed, whose
        // position is saved here and restored after the loop.
        RevertSeed();
        for (int y = aYCoord; y < yMax; ++y)
        {
            for (int x = aXCoord; x < xMax; ++x)
            {
                // We have gone beyond the current bounds of the level
                if (y < 0 || x < 0 || y >= modulesHigh * moduleTilesHigh || x >= modulesWide * moduleTilesWide)
                {
                    break;
                }

                // Bounds are checked against the module area without the border; the border is
                // added only when writing into tiles. Characters are consumed row by row, x
                // fastest.
                actualRoom[x % moduleTilesWide, y % moduleTilesHigh] = SetSpecificTile(aModuleString[i], x + borderDepth, y + borderDepth, true, aModuleString);
                ++i;
            }
        }
        OverwriteSeed();

        return actualRoom;
    }

    /// <summary>
    /// Creates the tile gameobject for a given character from the text asset
    /// </summary>
    /// <param name="aCharacter">The character from which a tile gameobject is read from</param>
    /// <param name="aXCoord">The X-coordinate where the tile must be placed</param>
    /// <param name="aYCoord">The Y-coordinate where the tile must be placed</param>
    /// <param name="aDeletePrevCharacter">If true, delete a tile if there is already one at the given coordinates</param>
    public GameObject SetSpecificTile(char aCharacter, int aXCoord, int aYCoord, bool aDeletePrevCharacter = true, string aContext = "(unknown)")
    {
        // With aDeletePrevCharacter false the existing tile stays and the new object is stacked on
        // it; the smoothing passes use this for corner and edge gravel.
        if (tiles[aXCoord, aYCoord] != null)
        {
            if (aDeletePrevCharacter)
            {
                Object.Destroy(tiles[aXCoord, aYCoord]);
                tiles[aXCoord, aYCoord] = null;
            }
        }

        // Rows go downward in the world, so y is negated.
        float coordinateX = (aXCoord) * palette.tileSizeX + levelPositionOffset.x;
        float coordinateY = -aYCoord * palette.tileSizeY + levelPositionOffset.y;
        // Base depth for tiles; overlays use a z 0.1 lower, the grid tile 1 lower, and door tiles
        // 0.4 higher.
        float coordinateZ = levelPositionOffset.z - .2f;

        GameObject currentTile = null;
        bool addGravel = true;


        int randomInt;

        switch (aCharacter)
        {
            // '0' clears the cell and creates nothing; the return is null.
            case '0': //skip this space
                tiles[aXCoord, aYCoord] = null;
                currentTile = null;
                addGravel = false;
                break;
            case '1': //ground tile
                // Overlayable marks ground that SmoothLevel may put corners and gravel against;
                // outside the editor it becomes Ground afterward.
                tiles[aXCoord, aYCoord] = currentTile = Object.Instantiate(palette.groundTile, new Vector3(coordinateX, coordinateY, coordinateZ), Quaternion.identity) as GameObject;
                tiles[aXCoord, aYCoord].tag = "Overlayable";
                currentTile.transform.parent = thisLevelTransform;
                break;
            // Random variant from the palette array; a separate collider object is linked to the
            // tile and initialized only after the link is set.
            case '2': //destructible dirt tile
                randomInt = NetRandom.Range(0, palette.destructibleDirtTile.Length);
                tiles[aXCoord, aYCoord] = currentTile = Object.Instantiate(palette.destructibleDirtTile[randomInt], new Vector3(coordinateX, coordinateY, coordinateZ), Quaternion.identity) as GameObject;
                currentTile.transform.parent = thisLevelTransform;
                destructibleTiles.Add(currentTile);

                GameObject tileCollider = Object.Instantiate(palette.destructibleCollider, new Vector3(coordinateX, coordinateY, coordinateZ), Quaternion.identity) as GameObject;
                tileCollider.transform.parent = thisLevelTransform;
                DestructibleTileDeath destructibleTileDeath = tileCollider.GetComponent<DestructibleTileDeath>();
                destructibleTileDeath.tile = currentTile;
                destructibleTileDeath.Initialize();
                break;
            case 'T':
                // Door tiles are recorded as both node tiles and entrance doors; a later 'T'
                // replaces entranceTile.
                tiles[aXCoord, aYCoord] = currentTile = Object.Instantiate(palette.enterTile, new Vector3(coordinateX, coordinateY, coordinateZ + 0.4f), Quaternion.identity) as GameObject;
                currentTile.transform.parent = thisLevelTransform;
                entranceTile = currentTile;
                nodeTiles.Add(currentTile);
                entranceDoors.Add(currentTile);
                addGravel = false;
                break;
            case 'X':
                tiles[aXCoord, aYCoord] = currentTile = Object.Instantiate(palette.exitTile, new Vector3(coordinateX, coordinateY, coordinateZ + 0.4f), Quaternion.identity) as GameObject;
                currentTile.transform.parent = thisLevelTransform;
                exitTile = currentTile;
                nodeTiles.Add(currentTile);
                exitDoors.Add(currentTile);
                addGravel = false;
                break;
            case 'B':
                tiles[aXCoord, aYCoord] = currentTile = Object.Instantiate(palette.blankTile, new Vector3(coordinateX, coordinateY, coordinateZ), Quaternion.identity) as GameObject;
                currentTile.transform.parent = thisLevelTransform;
                break;
            // The grid tile is not stored in tiles, so it neither blocks the flood fill nor
            // replaces the cell's tile.
            case 'G':
                currentTile = Object.Instantiate(palette.gridTile, new Vector3(coordinateX, coordinateY, coordinateZ - 1), Quaternion.identity) as GameObject;
                currentTile.transform.parent = thisLevelTransform;
                break;
            // Gravel overlays are kept out of tiles and tracked in gravelList; neighbour checks
            // and the flood fill see the cell as it was.
            case 'O':
                randomInt = NetRandom.Range(0, palette.topGravelOverlay.Length);
                currentTile = Object.Instantiate(palette.topGravelOverlay[randomInt], new Vector3(coordinateX, coordinateY, coordinateZ - 0.1f), Quaternion.identity) as GameObject;
                currentTile.transform.parent = thisLevelTransform;
                gravelList.Add(currentTile);
                break;
            case '/':
                randomInt = NetRandom.Range(0, palette.topCornerGravelOverlay.Length);
                currentTile = Object.Instantiate(palette.topCornerGravelOverlay[randomInt], new Vector3(coordinateX, coordinateY, coordinateZ - 0.1f), Quaternion.identity) as GameObject;
                currentTile.transform.parent = thisLevelTransform;
                gravelList.Add(currentTile);
                break;
            case '_':
                randomInt = NetRandom.Range(0, palette.bottomGravelOverlay.Length);
                currentTile = Object.Instantiate(palette.bottomGravelOverlay[randomInt], new Vector3(coordinateX, coordinateY + 0.145f, coordinateZ - 0.1f), Quaternion.identity) as GameObject;
                currentTile.transform.parent = thisLevelTransform;
                gravelList.Add(currentTile);
                break;
            case '*':
                randomInt = NetRandom.Range(0, palette.bottomCornerGravelOverlay.Length);
                currentTile = Object.Instantiate(palette.bottomCornerGravelOverlay[randomInt], new Vector3(coordinateX, coordinateY, coordinateZ - 0.1f), Quaternion.identity) as GameObject;
                currentTile.transform.parent = thisLevelTransform;
                gravelList.Add(currentTile);
                break;
            // Obstacle marker: its coordinates, border included, are queued for an obstacle grid.
            case 'S':
                tiles[aXCoord, aYCoord] = currentTile = Object.Instantiate(palette.obstacleMarkerTile, new Vector3(coordinateX, coordinateY, coordinateZ), Quaternion.identity) as GameObject;
                currentTile.transform.parent = thisLevelTransform;
                obstacleTiles.Add(new Vector2(aXCoord, aYCoord));
                break;
            case 'A':
                tiles[aXCoord, aYCoord] = currentTile = Object.Instantiate(palette.liquidHazardTopTile, new Vector3(coordinateX, coordinateY, coordinateZ), Quaternion.identity) as GameObject;
                currentTile.transform.parent = thisLevelTransform;
                break;
            case 'F':
                tiles[aXCoord, aYCoord] = currentTile = Object.Instantiate(palette.specialCornerLeft, new Vector3(coordinateX, coordinateY, coordinateZ), Quaternion.identity) as GameObject;
                currentTile.transform.parent = thisLevelTransform;
                break;
            case 'C':
                tiles[aXCoord, aYCoord] = currentTile = Object.Instantiate(palette.specialCornerRight, new Vector3(coordinateX, coordinateY, coordinateZ), Quaternion.identity) as GameObject;
                currentTile.transform.parent = thisLevelTransform;
                break;
            case 'Q':
                randomInt = NetRandom.Range(0, palette.destructibleSpawners.Length);
                tiles[aXCoord, aYCoord] = currentTile = Object.Instantiate(palette.destructibleSpawners[randomInt], new Vector3(coordinateX, coordinateY, coordinateZ), Quaternion.identity) as GameObject;
                currentTile.transform.parent = thisLevelTransform;
                nodeTiles.Add(currentTile);
                addGravel = false;
                break;
            // The Corner tag lets the gravel pass treat corner tiles as solid neighbours.
            case '<':
                randomInt = NetRandom.Range(0, palette.groundCornerTile.Length);
                tiles[aXCoord, aYCoord] = currentTile = Object.Instantiate(palette.groundCornerTile[randomInt], new Vector3(coordinateX, coordinateY, coordinateZ), Quaternion.identity) as GameObject;
                currentTile.transform.parent = thisLevelTransform;
                tiles[aXCoord, aYCoord].tag = "Corner";
                break;
            case '|':
                randomInt = NetRandom.Range(0, palette.leftSideGravelOverlay.Length);
                currentTile = Object.Instantiate(palette.leftSideGravelOverlay[randomInt], new Vector3(coordinateX, coordinateY, coordinateZ - 0.1f), Quaternion.identity) as GameObject;
                currentTile.transform.parent = thisLevelTransform;
                gravelList.Add(currentTile);
                break;
            case '!':
                randomInt = NetRandom.Range(0, palette.rightSideGravelOverlay.Length);
                currentTile = Object.Instantiate(palette.rightSideGravelOverlay[randomInt], new Vector3(coordinateX, coordinateY, coordinateZ - 0.1f), Quaternion.identity) as GameObject;
                currentTile.transform.parent = thisLevelTransform;
                gravelList.Add(currentTile);
                break;
            // '#' is tagged Overlayable like ground, so it gets corners, gravel and, once retagged
            // Ground, merged colliders.
            case '#':
                tiles[aXCoord, aYCoord] = currentTile = Object.Instantiate(palette.collisionlessTile, new Vector3(coordinateX, coordinateY, coordinateZ), Quaternion.identity) as GameObject;
                tiles[aXCoord, aYCoord].tag = "Overlayable";
                currentTile.transform.parent = thisLevelTransform;
                break;
            case 'W':
                tiles[aXCoord, aYCoord] = currentTile = Object.Instantiate(palette.crawlerSpawner, new Vector3(coordinateX, coordinateY, coordinateZ), Quaternion.identity) as GameObject;
                currentTile.transform.parent = thisLevelTransform;
                crawlerTiles.Add(currentTile);
                addGravel = false;
                break;
            case 'M':
                tiles[aXCoord, aYCoord] = currentTile = Object.Instantiate(palette.eliteDroneSpawner, new Vector3(coordinateX, coordinateY, coordinateZ), Quaternion.identity) as GameObject;
                currentTile.transform.parent = thisLevelTransform;
                crawlerTiles.Add(currentTile);
                addGravel = false;
                break;
            case 'Y':
                tiles[aXCoord, aYCoord] = currentTile = Object.Instantiate(palette.spikesFloor, new Vector3(coordinateX, coordinateY, coordinateZ), Quaternion.identity) as GameObject;
                currentTile.transform.parent = thisLevelTransform;
                break;
            case 'U':
                tiles[aXCoord, aYCoord] = currentTile = Object.Instantiate(palette.spikesWallLeft, new Vector3(coordinateX, coordinateY, coordinateZ), Quaternion.identity) as GameObject;
                currentTile.transform.parent = thisLevelTransform;
                break;
            case 'I':
                tiles[aXCoord, aYCoord] = currentTile = Object.Instantiate(palette.spikesWallRight, new Vector3(coordinateX, coordinateY, coordinateZ), Quaternion.identity) as GameObject;
                currentTile.transform.parent = thisLevelTransform;
                break;
            case 'H':
                tiles[aXCoord, aYCoord] = currentTile = Object.Instantiate(palette.spikesCeiling, new Vector3(coordinateX, coordinateY, coordinateZ), Quaternion.identity) as GameObject;
                currentTile.transform.parent = thisLevelTransform;
                break;
            // Relic doors are collected for the nearest-door search in LoadMeshesFromString; 'E'
            // also becomes entranceTile.
            case 'R':
                tiles[aXCoord, aYCoord] = currentTile = Object.Instantiate(palette.relicEnter, new Vector3(coordinateX, coordinateY, coordinateZ + 0.4f), Quaternion.identity) as GameObject;
                currentTile.transform.parent = thisLevelTransform;
                relicRoomDoors.Add(currentTile);
                break;
            case 'E':
                tiles[aXCoord, aYCoord] = currentTile = Object.Instantiate(palette.relicExit, new Vector3(coordinateX, coordinateY, coordinateZ + 0.4f), Quaternion.identity) as GameObject;
                currentTile.transform.parent = thisLevelTransform;
                entranceTile = currentTile;
                relicRoomDoors.Add(currentTile);
                break;
            case 'P':
                tiles[aXCoord, aYCoord] = currentTile = Object.Instantiate(palette.liquidHazardFullTile, new Vector3(coordinateX, coordinateY, coordinateZ), Quaternion.identity) as GameObject;
                currentTile.transform.parent = thisLevelTransform;
                break;
            case 'c':
                tiles[aXCoord, aYCoord] = currentTile = Object.Instantiate(palette.crusherSpawner, new Vector3(coordinateX, coordinateY, coordinateZ), Quaternion.identity) as GameObject;
                currentTile.transform.parent = thisLevelTransform;
                bossSpawnerTiles.Add(currentTile);
                addGravel = false;
                break;
            case '3':
                tiles[aXCoord, aYCoord] = currentTile = Object.Instantiate(palette.hardEdge, new Vector3(coordinateX, coordinateY, coordinateZ), Quaternion.identity) as GameObject;
                currentTile.transform.parent = thisLevelTransform;
                break;
            case 'h':
                tiles[aXCoord, aYCoord] = currentTile = Object.Instantiate(palette.harvesterSpawner, new Vector3(coordinateX, coordinateY, coordinateZ), Quaternion.identity) as GameObject;
                currentTile.transform.parent = thisLevelTransform;
                bossSpawnerTiles.Add(currentTile);
                addGravel = false;
                break;
            case 's':
                tiles[aXCoord, aYCoord] = currentTile = Object.Instantiate(palette.scorcherSpawner, new Vector3(coordinateX, coordinateY, coordinateZ), Quaternion.identity) as GameObject;
                currentTile.transform.parent = thisLevelTransform;
                bossSpawnerTiles.Add(currentTile);
                addGravel = false;
                break;
            case 't':
                tiles[aXCoord, aYCoord] = currentTile = Object.Instantiate(palette.caretakerSpawner, new Vector3(coordinateX, coordinateY, coordinateZ), Quaternion.identity) as GameObject;
                currentTile.transform.parent = thisLevelTransform;
                bossSpawnerTiles.Add(currentTile);
                addGravel = false;
                break;
            // Stationary enemies sit 0.42 higher and are also destroyed from their own list in
            // ClearCurrentLevel.
            case 'b':
                tiles[aXCoord, aYCoord] = currentTile = Object.Instantiate(palette.bombardierSpawner, new Vector3(coordinateX, coordinateY + .42f, coordinateZ), Quaternion.identity) as GameObject;
                currentTile.transform.parent = thisLevelTransform;
                stationaryEnemies.Add(currentTile);
                addGravel = false;
                break;
            case 'j':
                tiles[aXCoord, aYCoord] = currentTile = Object.Instantiate(palette.lurkerSpawner, new Vector3(coordinateX, coordinateY + .42f, coordinateZ), Quaternion.identity) as GameObject;
                currentTile.transform.parent = thisLevelTransform;
                stationaryEnemies.Add(currentTile);
                addGravel = false;
                break;
            case 'q':
                tiles[aXCoord, aYCoord] = currentTile = Object.Instantiate(palette.queenSpawner, new Vector3(coordinateX, coordinateY, coordinateZ), Quaternion.identity) as GameObject;
                currentTile.transform.parent = thisLevelTransform;
                bossSpawnerTiles.Add(currentTile);
                addGravel = false;
                break;
            // Unknown characters only log; the cell stays empty if a previous tile was deleted
            // above, and null is returned.
            default:
                Debug.LogWarning(string.Format("No tile associated to character '{0}' in the level palette (from '{1}')", aCharacter, aContext));
                break;
        }//end switch

        // SmoothLevel transforms the returned object directly, so the characters it passes must be
        // ones that create an object.
        return currentTile;
    }

    /// <summary>
    /// Returns the gameobject of the tile at the given indices
    /// </summary>
    private GameObject TileCheck(int x, int y)
    {
        // Out-of-range cells read as empty; the bounds are the full array including border.
        if(x >= moduleTilesWide * modulesWide + borderDepth * 2 || x < 0 || y >= moduleTilesHigh * modulesHigh + borderDepth * 2 || y < 0)
        {
            return null;
        }
        else 
        {
            return tiles[x,y];
        }        
    }

    /// <summary>
    /// If there is not a wall around the level, generates a wall
    /// </summary>
    private void BuildBorders()
    {
        // Fills the outer borderDepth rows and columns with ground; corner cells are written twice
        // and the second write replaces the first.
        int actualTilesWidth = moduleTilesWide * modulesWide;
        int actualTilesHeight = moduleTilesHigh * modulesHigh;

        // With borderDepth 1 and 20 interior rows, the top row is 0 and the bottom row 0 + 20 + 1
        // = 21, the last row of the 22-row array.
        for (int j = 0; j < borderDepth; ++j)
        {
            //Top
            for (int i = 0; i < actualTilesWidth + borderDepth * 2; ++i)
            {
                //Top
                SetSpecificTile('1', i, j);

                //Bottom
                SetSpecificTile('1', i, (j) + actualTilesHeight + 1);
            }

            //Everything else
            for (int i = 0; i < actualTilesHeight + borderDepth * 2; ++i)
            {
                //Left
                SetSpecificTile('1', j, i);

                //Right
                SetSpecificTile('1', (j) + actualTilesWidth + 1, i);
            }
        }
    }

    /// <summary>
    /// Flood fill - checks if the level's enter tile is connected to the exit tile
    /// </summary>
    public bool FloodMap(GameObject aEnterTile, GameObject aExitTile)
    {
        //Enter and exit tiles have not been filled in
        if (aEnterTile == null || aExitTile == null)
        {
            Debug.LogError("Enter or exit tiles have not been set. Returning early.");
            return false;
        }

        // One flag per array cell, so each open cell is expanded at most once.
        bool[,] visited = new bool[modulesWide * moduleTilesWide + borderDepth * 2, modulesHigh * moduleTilesHigh + borderDepth * 2];
        int x, y;

        Vector3 v = (aEnterTile.transform.position);
        // Grid indices come from dividing the entrance's world position by the tile size,
        // reversing SetSpecificTile's placement; Abs turns the negative world y back into a row.
        x = (int)(v.x / palette.tileSizeX);
        y = (int)(Mathf.Abs((aEnterTile.transform.position.y) / palette.tileSizeY));

        Stack<Vector2> stack = new Stack<Vector2>();
        // Depth-first search with an explicit stack. Neighbours are pushed without bounds checks
        // and stay in range because BuildBorders fills every edge cell and filled cells are never
        // expanded.
        stack.Push(new Vector2(x, y));

        while (stack.Count != 0)
        {
            Vector2 point = stack.Pop();
            GameObject currentTile = tiles[(int)point.x, (int)point.y];
            bool currentVisited = visited[(int)point.x, (int)point.y];

            // Reaching the exit tile's cell ends the search.
            if (currentTile == aExitTile)
            {
                Debug.Log("Found the exit");
                return true;
            }

            // Only empty unvisited cells and the entrance cell are expanded; the entrance needs
            // its own test because its cell is not null. Any other tile blocks, while gravel, grid
            // tiles and meshes are not in tiles and so count as open.
            if ((currentTile == null && !currentVisited) || currentTile == aEnterTile)
            {
                visited[(int)point.x, (int)point.y] = true;

                stack.Push(new Vector2(point.x + 1, point.y));   //Right
                stack.Push(new Vector2(point.x - 1, point.y));   //Left
                stack.Push(new Vector2(point.x, point.y + 1));   //Up
                stack.Push(new Vector2(point.x, point.y - 1));   //Down
            }
        }

        // The open region around the entrance was used up without reaching the exit.
        return false;
    }

    //private function that starts level generation in a snake pattern
    private string BuildSnakePath(out int aStart, out int aEnd)
    {
        // Alternative to BuildPath: a serpentine path that crosses each row in turn, with the same
        // character meanings.
        aStart = 0;
        aEnd = 0;

        // These clamps change the generator's own fields.
        if (modulesWide < 2) { modulesWide = 2; }
        if (modulesHigh < 2) { modulesHigh = 2; }

        string levelString = string.Empty;

        int i;
        // Appending the int 0 adds the character '0', so the string starts with one '0' per
        // module.
        for (i = 0; i < modulesWide * modulesHigh; ++i)
        {
            levelString += (0);
        }

        bool movingLeft = false;

        // A draw of 1 from Range(0, 2) starts with movingLeft true.
        int actual = 0;

        //Flip a coin
        if (NetRandom.Range(0, 2) == 1)
        {
            //Start on the right, go right to left
            actual = modulesWide - 1;
            movingLeft = true;
        }

        aStart = actual;

        // Each row gets an entry cell ('5' on the first row, '3' after), '1' for its other cells,
        // then its last written cell becomes '2' to drop down; the direction flips each row.
        for (int j = 0; j < modulesHigh; ++j)
        {
            if (movingLeft)
            {
                if (j != 0)
                {
                    actual = j * modulesHigh;
                    levelString = levelString.Remove(actual, 1);
                    levelString = levelString.Insert(actual, "3");
                }
                else
                {
                    actual = 0;
                    levelString = levelString.Remove(actual, 1);
                    levelString = levelString.Insert(actual, "5");
                }

                for (int k = 1; k < modulesWide; ++k)
                {
                    actual = (j * modulesHigh) + k;
                    levelString = levelString.Remove(actual, 1);
                    levelString = levelString.Insert(actual, "1");
                }
            }
            else
            {
                if (j != 0)
                {
                    actual = (j * modulesHigh) + (modulesWide - 1);
                    levelString = levelString.Remove(actual, 1);
                    levelString = levelString.Insert(actual, "3");
                }
                else
                {
                    actual = modulesWide - 1;
                    levelString = levelString.Remove(actual, 1);
                    levelString = levelString.Insert(actual, "5");
                }

                for (int k = modulesWide - 2; k >= 0; --k)
                {
                    actual = (j * modulesHigh) + k;
                    levelString = levelString.Remove(actual, 1);
                    levelString = levelString.Insert(actual, "1");
                }
            }
            levelString = levelString.Remove(actual, 1);
            levelString = levelString.Insert(actual, "2");
            movingLeft = !movingLeft;
        }
        // The last cell written becomes the exit. On a 3 by 3 grid with movingLeft starting false
        // the result is 215312613: row 0 enters on the right and drops on the left, row 1 runs
        // right and drops, row 2 runs left to the exit.
        levelString = levelString.Remove(actual, 1);
        levelString = levelString.Insert(actual, "6");

        aEnd = actual;

        return levelString;
    }

    //Clear all instantiated tiles
    public void ClearCurrentLevel()
    {
        // Cell counts use the current module fields, which must still match the array being
        // cleared.
        int totalTilesWide = moduleTilesWide * modulesWide + borderDepth * 2;
        int totalTilesHigh = moduleTilesHigh * modulesHigh + borderDepth * 2;

        // With nothing parsed yet the method returns before touching meshes and backgrounds as
        // well.
        if (tiles == null)
        {
            return;
        }

        //Destroy all gameobjects in the tiles list
        for (int i = 0; i < totalTilesHigh; ++i)
        {
            for (int j = 0; j < totalTilesWide; ++j)
            {
                var tileToDestroy = tiles[j, i];
                if (tileToDestroy != null)
                {
                    Object.Destroy(tileToDestroy);
                    tiles[j, i] = null;
                }
            }
        }

        if (meshes != null)
        {
            for (int i = 0; i < modulesWide * modulesHigh; ++i)
            {
                if (meshes[i] != null)
                {
                    foreach (GameObject mesh in meshes[i])
                    {
                        Object.Destroy(mesh);
                    }
                }
            }
        }

        if (backgrounds != null)
        {
            foreach (GameObject background in backgrounds)
            {
                Object.Destroy(background);
            }
        }


        // Overlays are not in tiles, so they are destroyed from their list.
        foreach (GameObject gravel in gravelList)
        {
            Object.Destroy(gravel);
        }

        foreach (GameObject enemy in stationaryEnemies)
        {
            Object.Destroy(enemy);
        }

        // Only these seven lists are emptied; entrance and exit doors, destructible, crawler and
        // debris spawner tiles and both marker lists keep their entries.
        gravelList.Clear();
        obstacleTiles.Clear();
        stationaryEnemies.Clear();
        nodeTiles.Clear();
        relicRoomDoors.Clear();
        bossSpawnerTiles.Clear();
        levelModifiers.Clear();
    }

    /// <summary>
    /// Helper function that constructs an array of gameobject meshes from a given string
    /// </summary>
    public GameObject[] LoadMeshesFromString(string aMeshString, float aCoordinateX, float aCoordinateY)
    {
        // Entries are separated by ';' and text after the last ';' is ignored, so a string ending
        // in ';' gives one slot per entry. Each entry is name, x, y, z, three rotation angles and
        // three scale values separated by commas, optionally followed by '|' and custom values.
        string[] separatedCustomLevels = aMeshString.Split(';');
        GameObject[] toReturn = new GameObject[separatedCustomLevels.Length - 1];

        for (int i = 0; i < separatedCustomLevels.Length - 1; ++i)
        {
            string[] toRead = separatedCustomLevels[i].Split('|');
            string[] identifiers = toRead[0].Split(',');

            // Numbers use the invariant culture, so '.' is the decimal separator whatever the
            // system locale. Positions are relative to the module: the border width and the module
            // origin are added, with the border subtracted in y because rows go down.
            float coordinateX = float.Parse(identifiers[1], CultureInfo.InvariantCulture) + (palette.tileSizeX * borderDepth) + aCoordinateX;
            float coordinateY = float.Parse(identifiers[2], CultureInfo.InvariantCulture) - palette.tileSizeY * borderDepth + aCoordinateY;

            // Names the palette does not resolve leave a null slot in the returned array.
            GameObject mesh = (GameObject)palette.GetMeshAtElement(identifiers[0]);
            if (mesh != null)
            {
                GameObject currentMesh = Object.Instantiate(mesh, new Vector3(coordinateX, coordinateY, float.Parse(identifiers[3], CultureInfo.InvariantCulture)), Quaternion.identity) as GameObject;

                currentMesh.transform.eulerAngles = new Vector3(float.Parse(identifiers[4], CultureInfo.InvariantCulture), float.Parse(identifiers[5], CultureInfo.InvariantCulture), float.Parse(identifiers[6], CultureInfo.InvariantCulture));
                currentMesh.transform.localScale = new Vector3(float.Parse(identifiers[7], CultureInfo.InvariantCulture), float.Parse(identifiers[8], CultureInfo.InvariantCulture), float.Parse(identifiers[9], CultureInfo.InvariantCulture));

                currentMesh.transform.parent = thisLevelTransform;
                toReturn[i] = currentMesh;

                //Check special tiles
                bool addGravel = true;
                // The tag decides which list the mesh is registered in, and some kinds are
                // initialized here.
                switch (currentMesh.tag)
                {
                    case ("EnemySpawner"):
                        nodeTiles.Add(currentMesh);
                        addGravel = false;
                        break;

                    case ("CameraMarker"):
                        cameraMarkers.Add(currentMesh.GetComponent<LocationMarker>());
                        addGravel = false;
                        break;
                    case ("DebrisSpawner"):
                        DebrisSpawner debrisSpawner = currentMesh.GetComponent<DebrisSpawner>();
                        debrisSpawner.Initialize();
                        debrisSpawnerTiles.Add(debrisSpawner);
                        addGravel = false;
                        break;
                    case ("RelicChest"):
                        // A relic chest makes the nearest relic door, by world distance, the
                        // entrance; with no doors entranceTile is left as it was.
                        if (relicRoomDoors != null && relicRoomDoors.Count > 0)
                        {
                            float dist = float.MaxValue;
                            GameObject closest = null;
                            for (int j = 0; j < relicRoomDoors.Count; ++j)
                            {
                                float newDist = Vector3.Distance(relicRoomDoors[j].transform.position, currentMesh.transform.position);
                                if (newDist < dist)
                                {
                                    closest = relicRoomDoors[j];
                                    dist = newDist;
                                }
                            }
                            entranceTile = closest;
                        }

                        TreasureChest treasureChest = currentMesh.GetComponent<TreasureChest>();
                        // Outside the editor scene chests, level features and NPC nodes are
                        // initialized with shared level data; in the editor they stay
                        // uninitialized.
                        if (SceneManager.GetActiveScene().name != "EditorScene")
                        {
                            treasureChest.Initialize(HiveManager.Instance.LevelSharedData.RelicTreasure);
                        }
                        break;
                    case ("RandomLevelFeature"):
                        RandomLevelFeature levelFeature = currentMesh.GetComponent<RandomLevelFeature>();
                        if (SceneManager.GetActiveScene().name != "EditorScene")
                        {
                            levelFeature.Initialize();
                        }
                        break;
                    case ("LevelModifier"):
                        LevelModifier levelModifier = currentMesh.GetComponent<LevelModifier>();
                        if (levelModifier != null)
                        {
                            levelModifiers.Add(levelModifier);
                        }
                        addGravel = false;
                        break;
                    case ("NPCNode"):
                        NPCNode npcNode = currentMesh.GetComponent<NPCNode>();
                        if (SceneManager.GetActiveScene().name != "EditorScene")
                        {
                            npcNode.Initialize(HiveManager.Instance.LevelSharedData.RelicNPC);
                        }
                        break;
                    case ("PlayerMarker"):
                        playerMarkers.Add(currentMesh.GetComponent<LocationMarker>());
                        addGravel = false;
                        break;
                    case ("Nuke"):
                        NukeController nukeController = currentMesh.GetComponent<NukeController>();
                        nukeController.Initialize();
                        nodeTiles.Add(toReturn[i]);
                        break;
                    case ("ExcludeFromSector"):
                        addGravel = false;
                        break;
                    default:
                        break;
                }

                //Add any custom values
                if (toRead.Length > 1)
                {
                    // Custom values follow the first '|' and are split on '>' into pieces.
                    string[] allChildren = toRead[1].Split('>');
                    int initializeModifierNumber = 0;
                    // When the mesh root has CustomValues, the first piece is its value string and
                    // child pieces start at 1; otherwise every piece is read as a child. Each
                    // CustomValues runs SetupAllValues, InitializeAllValues and SetupGameObject in
                    // that order.
                    CustomValues parentModifier = currentMesh.GetComponent<CustomValues>();
                    if (parentModifier != null)
                    {
                        parentModifier.SetupAllValues();
                        parentModifier.InitializeAllValues(allChildren[initializeModifierNumber++]);
                        parentModifier.SetupGameObject();
                    }

                    for (int j = initializeModifierNumber; j < allChildren.Length; ++j)
                    {
                        // A child piece is a child name and a value string split on '|'; pieces
                        // without a non-empty value are skipped.
                        string[] allValues = allChildren[j].Split('|');
                        if (allValues.Length <= 1 || string.IsNullOrEmpty(allValues[1]))
                        {
                            continue; //no values to set
                        }

                        // Only direct children are searched, and the first with a matching name is
                        // set up.
                        foreach (Transform trans in currentMesh.transform)
                        {
                            if (trans.name == allValues[0])
                            {
                                CustomValues modifier = trans.gameObject.GetComponent<CustomValues>();
                                modifier.SetupAllValues();
                                modifier.InitializeAllValues(allValues[1]);
                                modifier.SetupGameObject();

                                break;
                            }
                        }
                    }
                }
            }
        }
        return toReturn;
    }

    /// <summary>
    /// Builds and returns a path through the modules
    /// </summary>
    private string BuildPath(out int aStartModule, out int aEndModule)
    {
        // Builds the module path from the top row down: horizontal runs of '1', '2' where the path
        // drops, '3' where it arrives from above, '4' for a module entered from above that also
        // drops, then '5' and '6' for the entrance and exit.
        string actualLevelPath = string.Empty;

        int i, j;
        for (i = 0; i < modulesWide * modulesHigh; ++i)
        {
            // Appending the int 0 adds the character '0', one per module.
            actualLevelPath += (0);
        }

        //if the level is a 1x1, we're done already
        if (modulesWide == 1 && modulesHigh == 1)
        {
            // A single module is given list '1'; both outputs are 1 here.
            actualLevelPath = "1";
            aStartModule = 1;
            aEndModule = 1;
            return actualLevelPath;
        }

        // Starting column in the top row.
        int actual = NetRandom.Range(1, modulesWide - 1);
        actualLevelPath = actualLevelPath.Remove(actual, 1);
        actualLevelPath = actualLevelPath.Insert(actual, "1");
        aStartModule = actual;
        aEndModule = -1;

        // 1 or 2 walks left, 3 or 4 walks right, 5 drops to the next row.
        int dir = NetRandom.Range(1, 5);

        //Build the path
        for (j = 0; j < modulesHigh;)
        {
            if (dir == 1 || dir == 2)
            {
                // Walks while actual stays in row j, marking each cell '1' and recording it as the
                // end so far; a fresh draw of 4 stops the walk, leaving actual one cell past the
                // last mark.
                while (actual >= j * modulesWide && actual < j * modulesWide + modulesWide)
                {
                    dir = NetRandom.Range(1, 5);
                    actualLevelPath = actualLevelPath.Remove(actual, 1);
                    actualLevelPath = actualLevelPath.Insert(actual, "1");
                    aEndModule = actual;
                    actual--;

                    if (dir == 4)
                    {
                        break;
                    }
                }
                // Every walk is followed by a drop.
                dir = 5;
            }
            else if (dir == 3 || dir == 4)
            {
                while (actual >= j * modulesWide && actual < j * modulesWide + modulesWide)
                {
                    dir = NetRandom.Range(1, 5);
                    actualLevelPath = actualLevelPath.Remove(actual, 1);
                    actualLevelPath = actualLevelPath.Insert(actual, "1");
                    aEndModule = actual;
                    actual++;

                    if (dir == 4)
                    {
                        break;
                    }
                }
                dir = 5;
            }
            else if (dir == 5)
            {
                // On the last row the drop only ends the loop; the adjustments after j++ are not
                // used afterward.
                if (j == modulesHigh - 1)
                {
                    j++;
                    dir = NetRandom.Range(1, 6);

                    if (dir == 1 || dir == 2)
                    {
                        actual--;
                        if (actual >= j * modulesWide && actual < j * modulesWide + modulesWide)
                        {
                            dir = 1;
                        }
                        else
                        {
                            actual += 2;
                            dir = 3;
                        }
                    }
                    else if (dir == 3 || dir == 4)
                    {
                        actual++;
                        if (actual >= j * modulesWide && actual < j * modulesWide + modulesWide)
                        {
                            dir = 3;
                        }
                        else
                        {
                            actual -= 2;
                            dir = 1;
                        }
                    }
                }
                else
                {
                    // A walk that ran off the row leaves actual one cell outside it; this steps
                    // back in.
                    if (actual < j * modulesWide)
                    {
                        actual++;
                    }
                    else if (actual >= j * modulesWide + modulesWide)
                    {
                        actual--;
                    }

                    if (actual - modulesWide >= 0)
                    {
                        // A cell whose upper neighbour drops into it gets '4' (in from above and
                        // out below), any other cell '2'.
                        if (actualLevelPath[actual - modulesWide] == '2' || actualLevelPath[actual - modulesWide] == '4')
                        {
                            actualLevelPath = actualLevelPath.Remove(actual, 1);
                            actualLevelPath = actualLevelPath.Insert(actual, "4");
                        }
                        else
                        {
                            actualLevelPath = actualLevelPath.Remove(actual, 1);
                            actualLevelPath = actualLevelPath.Insert(actual, "2");
                        }
                    }
                    else
                    {
                        actualLevelPath = actualLevelPath.Remove(actual, 1);
                        actualLevelPath = actualLevelPath.Insert(actual, "2");
                    }

                    // The cell directly below becomes the arrival '3' and the new end.
                    actual += modulesWide;

                    actualLevelPath = actualLevelPath.Remove(actual, 1);
                    actualLevelPath = actualLevelPath.Insert(actual, "3");
                    aEndModule = actual;
                    j++;
                    // Next horizontal direction; if the neighbour step leaves the row, actual
                    // moves to the other side and the direction flips. A 5 keeps dir 5 and drops
                    // again from this cell, which then becomes '4'.
                    dir = NetRandom.Range(1, 6);

                    if (dir == 1 || dir == 2)
                    {
                        actual--;
                        if (actual >= j * modulesWide && actual < j * modulesWide + modulesWide)
                        {
                            dir = 1;
                        }
                        else
                        {
                            actual += 2;
                            dir = 3;
                        }
                    }
                    else if (dir == 3 || dir == 4)
                    {
                        actual++;
                        if (actual >= j * modulesWide && actual < j * modulesWide + modulesWide)
                        {
                            dir = 3;
                        }
                        else
                        {
                            actual -= 2;
                            dir = 1;
                        }
                    }
                }
            }
        }

        //randomize the module start dependent on if there is already a 1 in it's position or not.
        if (actualLevelPath[aStartModule] != '1')
        {
            // A drop from the start cell overwrote its '1', so the entrance moves to a neighbour,
            // or to the other side when the first choice is off the grid: start 0 drawn left
            // becomes 1.
            dir = NetRandom.Range(1, 4);

            if (dir == 1 || dir == 2)
            {
                if (aStartModule - 1 < 0)
                {
                    aStartModule = aStartModule + 1;
                    actualLevelPath = actualLevelPath.Remove(aStartModule, 1);
                    actualLevelPath = actualLevelPath.Insert(aStartModule, "5");
                }
                else
                {
                    aStartModule = aStartModule - 1;
                    actualLevelPath = actualLevelPath.Remove(aStartModule, 1);
                    actualLevelPath = actualLevelPath.Insert(aStartModule, "5");
                }
            }
            else if (dir == 3 || dir == 4)
            {
                if (aStartModule + 1 >= modulesWide)
                {
                    aStartModule = aStartModule - 1;
                    actualLevelPath = actualLevelPath.Remove(aStartModule, 1);
                    actualLevelPath = actualLevelPath.Insert(aStartModule, "5");
                }
                else
                {
                    aStartModule = aStartModule + 1;
                    actualLevelPath = actualLevelPath.Remove(aStartModule, 1);
                    actualLevelPath = actualLevelPath.Insert(aStartModule, "5");
                }
            }
        }
        else
        {
            // The start cell kept its '1' and becomes the entrance.
            actualLevelPath = actualLevelPath.Remove(aStartModule, 1);
            actualLevelPath = actualLevelPath.Insert(aStartModule, "5");
        }

        // An end entered from above needs a top opening, so the exit moves one cell sideways
        // within the last row, right if the left cell leaves the row and left if the right cell
        // passes the string's end; otherwise the end cell itself becomes the exit.
        if (actualLevelPath[aEndModule - modulesWide] == '2' || actualLevelPath[aEndModule - modulesWide] == '4')
        {
            dir = NetRandom.Range(1, 4);

            if (dir == 1 || dir == 2)
            {
                if (aEndModule - 1 < ((modulesHigh - 1) * modulesWide))
                {
                    aEndModule = aEndModule + 1;
                    actualLevelPath = actualLevelPath.Remove(aEndModule, 1);
                    actualLevelPath = actualLevelPath.Insert(aEndModule, "6");
                }
                else
                {
                    aEndModule = aEndModule - 1;
                    actualLevelPath = actualLevelPath.Remove(aEndModule, 1);
                    actualLevelPath = actualLevelPath.Insert(aEndModule, "6");
                }
            }
            else if (dir == 3 || dir == 4)
            {
                if (aEndModule + 1 >= actualLevelPath.Length)
                {
                    aEndModule = aEndModule - 1;
                    actualLevelPath = actualLevelPath.Remove(aEndModule, 1);
                    actualLevelPath = actualLevelPath.Insert(aEndModule, "6");
                }
                else
                {
                    aEndModule = aEndModule + 1;
                    actualLevelPath = actualLevelPath.Remove(aEndModule, 1);
                    actualLevelPath = actualLevelPath.Insert(aEndModule, "6");
                }
            }
        }
        else
        {
            actualLevelPath = actualLevelPath.Remove(aEndModule, 1);
            actualLevelPath = actualLevelPath.Insert(aEndModule, "6");
        }

        // Example on 3 by 2 modules: start column 1, walk right and draw 4 after marking 1, drop
        // from 2 to 5, draw 1 to step to 4, walk left marking 4 and 3 and stop on a 4. The path is
        // 012113; the start becomes '5' and the end at 3 has '0' above, so it becomes '6', giving
        // 052613.
        return actualLevelPath;
    }

    //adds corner tiles and gravel, and colliders outside the editor
    public List<GameObject> SmoothLevel(bool aEditor)
    {
        // After this the list holds only the gravel this method creates, which ClearCurrentLevel
        // destroys.
        gravelList.Clear();
        List<GameObject> toReturn = new List<GameObject>();

        int actualModulesHigh = modulesHigh * moduleTilesHigh;
        int actualModulesWide = modulesWide * moduleTilesWide;

        // First pass: an empty interior cell with solid neighbours on two adjacent sides and none
        // on the other two gets a corner tile turned to face the gap, plus corner gravel.
        for (int i = borderDepth; i < actualModulesHigh + borderDepth; ++i)
        {
            for (int j = borderDepth; j < actualModulesWide + borderDepth; ++j)
            {
                //Check for a null tile, if we have one, we might want to add a faux corner where the hole is
                if (tiles[j, i] == null)
                {
                    char theCorner = '<';
                    char theCornerGravel = '/';
                    char theBottomCornerGravel = '*';

                    // Row i + 1 is below in the world and i - 1 above, so currentTile is the cell
                    // below and lowerTile the one above. Right and below filled gives 90 degrees,
                    // right and above 180, left and below 0, left and above 270.
                    GameObject currentTile = TileCheck(j, i + 1);
                    GameObject lowerTile = TileCheck(j, i - 1);
                    GameObject leftTile = TileCheck(j - 1, i);
                    GameObject rightTile = TileCheck(j + 1, i);

                    //North West Check
                    if (rightTile != null && leftTile == null && currentTile != null && lowerTile == null)
                    {
                        // Both neighbours must still be Overlayable, so this runs before ground is
                        // retagged; the non-null TileCheck results guarantee the direct indexing
                        // is in range.
                        if (tiles[j + 1, i].CompareTag("Overlayable") && tiles[j, i + 1].CompareTag("Overlayable"))
                        {
                            GameObject tile1 = SetSpecificTile(theCorner, j, i);
                            tile1.transform.Rotate(Vector3.forward * 90);

                            // false keeps the new corner tile under its gravel.
                            GameObject gravelTile1 = SetSpecificTile(theCornerGravel, j, i, false);
                            gravelTile1.transform.Rotate(Vector3.forward * 90);
                            gravelTile1.transform.Translate(Vector3.down * .2f);
                            gravelTile1.transform.Translate(Vector3.left * .2f);

                            toReturn.Add(tile1);
                            toReturn.Add(gravelTile1);
                        }
                    }
                    //South West Check
                    else if (rightTile != null && leftTile == null && currentTile == null && lowerTile != null)
                    {
                        if (tiles[j + 1, i].CompareTag("Overlayable") && tiles[j, i - 1].CompareTag("Overlayable"))
                        {
                            GameObject tile2 = SetSpecificTile(theCorner, j, i);
                            tile2.transform.Rotate(Vector3.forward * 180);

                            GameObject gravelTile2 = SetSpecificTile(theBottomCornerGravel, j, i, false);
                            gravelTile2.transform.Rotate(Vector3.forward * 180);
                            gravelTile2.transform.Translate(Vector3.down * -.1f);
                            gravelTile2.transform.Translate(Vector3.left * .1f);

                            toReturn.Add(tile2);
                            toReturn.Add(gravelTile2);
                        }
                    }
                    //North East Check
                    else if (rightTile == null && leftTile != null && currentTile != null && lowerTile == null)
                    {
                        if (tiles[j - 1, i].CompareTag("Overlayable") && tiles[j, i + 1].CompareTag("Overlayable"))
                        {
                            GameObject tile3 = SetSpecificTile(theCorner, j, i);

                            GameObject gravelTile3 = SetSpecificTile(theCornerGravel, j, i, false);
                            gravelTile3.transform.Translate(Vector3.down * .2f);
                            gravelTile3.transform.Translate(Vector3.left * .2f);

                            toReturn.Add(tile3);
                            toReturn.Add(gravelTile3);
                        }
                    }
                    //South East Check
                    else if (rightTile == null && leftTile != null && currentTile == null && lowerTile != null)
                    {
                        if (tiles[j - 1, i].CompareTag("Overlayable") && tiles[j, i - 1].CompareTag("Overlayable"))
                        {
                            GameObject tile4 = SetSpecificTile(theCorner, j, i);
                            tile4.transform.Rotate(Vector3.forward * 270);

                            GameObject gravelTile4 = SetSpecificTile(theBottomCornerGravel, j, i, false);
                            gravelTile4.transform.Rotate(Vector3.forward * 270);
                            gravelTile4.transform.Translate(Vector3.down * -.1f);
                            gravelTile4.transform.Translate(Vector3.left * .1f);

                            toReturn.Add(tile4);
                            toReturn.Add(gravelTile4);
                        }
                    }
                }
            }
        }

        //tile coordinates
        for (int i = borderDepth; i < actualModulesHigh + borderDepth; ++i)
        {
            // Second pass: each Overlayable tile gets gravel on every side whose neighbour is
            // empty or neither Overlayable nor Corner.
            for (int j = borderDepth; j < actualModulesWide + borderDepth; ++j)
            {
                if (tiles[j, i] != null && tiles[j, i].CompareTag("Overlayable"))
                {
                    GameObject currentTile = TileCheck(j, i + 1);
                    GameObject lowerTile = TileCheck(j, i - 1);
                    GameObject leftTile = TileCheck(j - 1, i);
                    GameObject rightTile = TileCheck(j + 1, i);

                    char topGravel = 'O';
                    char bottomGravel = '_';
                    char leftGravel = '|';
                    char rightGravel = '!';

                    // Open column j + 1 gives '|' turned 90 degrees, open j - 1 gives '!' turned
                    // 270, open row i + 1 (below) gives 'O' turned 180, open i - 1 (above) gives
                    // '_'.
                    if (rightTile == null || (!rightTile.CompareTag("Overlayable") && !rightTile.CompareTag("Corner")))
                    {
                        GameObject gravel = SetSpecificTile(leftGravel, j, i, false);
                        gravel.transform.Rotate(Vector3.forward * 90);
                        gravel.transform.Translate(Vector3.down * .2f);
                        toReturn.Add(gravel);
                    }

                    if (leftTile == null || (!leftTile.CompareTag("Overlayable") && !leftTile.CompareTag("Corner")))
                    {
                        GameObject gravel = SetSpecificTile(rightGravel, j, i, false);
                        gravel.transform.Rotate(Vector3.forward * 270);
                        gravel.transform.Translate(Vector3.down * .2f);
                        toReturn.Add(gravel);
                    }

                    if (currentTile == null || (!currentTile.CompareTag("Overlayable") && !currentTile.CompareTag("Corner")))
                    {
                        GameObject gravel = SetSpecificTile(topGravel, j, i, false);
                        gravel.transform.Rotate(Vector3.forward * 180);
                        gravel.transform.Translate(Vector3.up * .15f);
                        toReturn.Add(gravel);
                    }

                    if (lowerTile == null || (!lowerTile.CompareTag("Overlayable") && !lowerTile.CompareTag("Corner")))
                    {
                        GameObject gravel = SetSpecificTile(bottomGravel, j, i, false);
                        gravel.transform.Translate(Vector3.up * -.15f);
                        toReturn.Add(gravel);
                    }
                }
            }
        }

        //border coordinates
        for (int i = 0; i < borderDepth; ++i)
        {
            // Third pass for the border, which the second pass does not reach: each border cell
            // facing an open cell on the level's edge rows or columns gets gravel on its inner
            // side.
            for (int j = 0; j < actualModulesWide + borderDepth * 2; ++j)
            {
                //top
                if (tiles[j, i + 1] == null || (!tiles[j, i + 1].CompareTag("Overlayable") && !tiles[j, i + 1].CompareTag("Corner")))
                {
                    // Top border row i gets 'O' when row i + 1 beneath it is open.
                    GameObject gravel = SetSpecificTile('O', j, i, false);
                    gravel.transform.Rotate(Vector3.forward * 180);
                    gravel.transform.Translate(Vector3.up * .15f);
                    toReturn.Add(gravel);
                }

                //bottom
                if (tiles[j, i + actualModulesHigh] == null || (!tiles[j, i + actualModulesHigh].CompareTag("Overlayable") && !tiles[j, i + actualModulesHigh].CompareTag("Corner")))
                {
                    // The bottom check reads row i + actualModulesHigh, the last interior row when
                    // borderDepth is 1, and the gravel goes on the border row after it.
                    GameObject gravel = SetSpecificTile('_', j, i + actualModulesHigh + 1, false);
                    gravel.transform.Translate(Vector3.up * -.15f);
                    toReturn.Add(gravel);
                }
            }

            for (int j = 0; j < actualModulesHigh + borderDepth * 2; ++j)
            {
                //left
                if (tiles[i + 1, j] == null || (!tiles[i + 1, j].CompareTag("Overlayable") && !tiles[i + 1, j].CompareTag("Corner")))
                {
                    // Left border gets '!' and right border '|', swapped relative to the interior
                    // pass, while the rotations match the side faced.
                    GameObject gravel = SetSpecificTile('!', i, j, false);
                    gravel.transform.Rotate(Vector3.forward * 90);
                    gravel.transform.Translate(Vector3.down * .2f);
                    toReturn.Add(gravel);
                }

                //Right
                if (tiles[i + actualModulesWide, j] == null || (!tiles[i + actualModulesWide, j].CompareTag("Overlayable") && !tiles[i + actualModulesWide, j].CompareTag("Corner")))
                {
                    GameObject gravel = SetSpecificTile('|', i + actualModulesWide + 1, j, false);
                    gravel.transform.Rotate(Vector3.forward * 270);
                    gravel.transform.Translate(Vector3.down * .2f);
                    toReturn.Add(gravel);
                }
            }
        }




        // Outside the editor Overlayable becomes Ground, which the collider pass below looks for;
        // after this the corner and gravel checks no longer match these tiles.
        for (int i = 0; i < actualModulesHigh + borderDepth * 2; ++i)
        {
            for (int j = 0; j < actualModulesWide + borderDepth * 2; ++j)
            {
                if (tiles[j, i] != null && tiles[j, i].CompareTag("Overlayable") && !aEditor)
                {
                    tiles[j, i].tag = "Ground";
                }
            }
        }

        // Colliders only outside the editor: each interior row's runs of adjacent Ground tiles
        // share one BoxCollider2D, then four strips cover the border.
        if (!aEditor)
        {

            //foreach x row
            for (int i = 1; i < actualModulesHigh + 1; ++i)
            {
                // Per-row run state: the open collider, its x offset and its width.
                BoxCollider2D actualCollider = null;
                float currentDimensionX = 0.0f;
                float yOffset = 0.8f;

                //foreach tile in the row
                for (int j = 1; j < actualModulesWide + 1; ++j)
                {
                    GameObject currentTile = tiles[j, i];
                    // The last column extends or opens a run and is then treated as empty, which
                    // closes any run at the row's end.
                    if (j == actualModulesWide)
                    {
                        if (currentTile != null && currentTile.CompareTag("Ground"))
                        {
                            if (actualCollider == null)
                            {
                                GameObject collider = (GameObject)Object.Instantiate(palette.ColliderObject, tiles[j, i].transform.position, Quaternion.identity);
                                actualCollider = collider.GetComponent<BoxCollider2D>();
                                collider.transform.parent = thisLevelTransform;
                            }
                            else if (actualCollider != null)
                            {
                                currentDimensionX += 0.4f;
                                yOffset += 0.8f;
                            }
                        }
                        currentTile = null;
                    }

                    // An empty or non-Ground cell closes the open run, writing its accumulated
                    // offset and width.
                    if (currentTile == null || !currentTile.CompareTag("Ground"))
                    {
                        if (actualCollider != null)
                        {
                            SetColliderWidthDimensions(actualCollider, currentDimensionX, yOffset);
                            currentDimensionX = 0.0f;
                            yOffset = 0.8f;
                            actualCollider = null;
                        }
                        continue;
                    }
                    else if (actualCollider == null)
                    {
                        // A run starts with a collider placed on its first tile.
                        GameObject collider = (GameObject)Object.Instantiate(palette.ColliderObject, tiles[j, i].transform.position, Quaternion.identity);
                        actualCollider = collider.GetComponent<BoxCollider2D>();
                        collider.transform.parent = thisLevelTransform;
                    }
                    else
                    {
                        // Each further tile adds 0.4 to the offset and 0.8 to the width: a run of
                        // 3 tiles ends with offset.x 0.8 and size.x 2.4.
                        currentDimensionX += 0.4f;
                        yOffset += 0.8f;
                    }
                }
            }

            //sides
            GameObject topCollider = (GameObject)Object.Instantiate(palette.ColliderObject, tiles[0, 0].transform.position, Quaternion.identity);
            BoxCollider2D currentCollider = topCollider.GetComponent<BoxCollider2D>();
            // Top strip from border cell (0, 0): with 40 interior columns, offset.x 16 and width
            // 32.8.
            SetColliderWidthDimensions(currentCollider, 0.4f * actualModulesWide, 0.8f * (actualModulesWide + 1));
            topCollider.transform.parent = thisLevelTransform;

            GameObject bottomCollider = (GameObject)Object.Instantiate(palette.ColliderObject, tiles[0, actualModulesHigh + 1].transform.position, Quaternion.identity);
            currentCollider = bottomCollider.GetComponent<BoxCollider2D>();
            SetColliderWidthDimensions(currentCollider, 0.4f * actualModulesWide, 0.8f * (actualModulesWide + 1));
            bottomCollider.transform.parent = thisLevelTransform;

            GameObject leftCollider = (GameObject)Object.Instantiate(palette.ColliderObject, tiles[0, 0].transform.position, Quaternion.identity);
            currentCollider = leftCollider.GetComponent<BoxCollider2D>();
            // Side strips use the height setter, whose offset is negated because the strip extends
            // downward from (0, 0) or the top right border cell.
            SetColliderHeightDimensions(currentCollider, 0.4f * actualModulesHigh, 0.8f * (actualModulesHigh + 1));
            leftCollider.transform.parent = thisLevelTransform;

            GameObject rightCollider = (GameObject)Object.Instantiate(palette.ColliderObject, tiles[actualModulesWide + 1, 0].transform.position, Quaternion.identity);
            currentCollider = rightCollider.GetComponent<BoxCollider2D>();
            SetColliderHeightDimensions(currentCollider, 0.4f * actualModulesHigh, 0.8f * (actualModulesHigh + 1));
            rightCollider.transform.parent = thisLevelTransform;
        }

        return toReturn;
    }

    /// <summary>
    /// Replaces only the x parts of offset and size, keeping the collider's y values.
    /// </summary>
    private void SetColliderWidthDimensions(BoxCollider2D aCollider, float aXOffset, float aWidth)
    {
        Vector2 currentOffset = aCollider.offset;
        currentOffset.x = aXOffset;
        aCollider.offset = currentOffset;

        var currentSize = aCollider.size;
        currentSize.x = aWidth;
        aCollider.size = currentSize;
    }

    /// <summary>
    /// Replaces only the y parts; the offset is negated so a positive value moves the box down.
    /// </summary>
    private void SetColliderHeightDimensions(BoxCollider2D aCollider, float aYOffset, float aHeight)
    {
        Vector2 currentOffset = aCollider.offset;
        currentOffset.y = -aYOffset;
        aCollider.offset = currentOffset;

        var currentSize = aCollider.size;
        currentSize.y = aHeight;
        aCollider.size = currentSize;
    }

    /// <summary>
    /// Tiles copies of the palette's background across the level's full extent including border,
    /// then adds four blank-tile strips outside it.
    /// </summary>
    public List<GameObject> BuildBackground()
    {
        List<GameObject> toReturn = new List<GameObject>();

        GameObject type = palette.backgroundTexture;

        // Level extent in world units, border included.
        float trueWidth = (modulesWide * moduleTilesWide + borderDepth * 2) * palette.tileSizeX;
        float trueHeight = (modulesHigh * moduleTilesHigh + borderDepth * 2) * palette.tileSizeY;

        float backgroundWidth;
        float backgroundHeight;

        backgroundWidth = type.GetComponent<Renderer>().bounds.size.x;
        backgroundHeight = type.GetComponent<Renderer>().bounds.size.y;

        // Enough copies to cover the extent, rounding up: 33.6 units wide with 10-unit backgrounds
        // gives 4 columns.
        int xCoordDim = Mathf.CeilToInt(trueWidth / backgroundWidth);
        int yCoordDim = Mathf.CeilToInt(trueHeight / backgroundHeight);

        // Tile positions are centres, so the level's left edge is half a tile left of its origin;
        // the first background centre sits half a background past that edge.
        float adjustedCoordinateX = backgroundWidth / 2f + levelPositionOffset.x - palette.tileSizeX / 2f;
        float adjustedCoordinateY = backgroundHeight / 2f + levelPositionOffset.y - palette.tileSizeY / 2f;

        // Stored so ClearCurrentLevel can destroy them.
        backgrounds = new GameObject[(xCoordDim) * (yCoordDim)];

        int val = 0;
        for (int i = 0; i < yCoordDim; ++i)
        {
            for (int j = 0; j < xCoordDim; ++j)
            {
                // Rows go down; z 0.5 is above the tiles' base depth of offset.z - 0.2.
                backgrounds[val] = Object.Instantiate(type, new Vector3(backgroundWidth * j + adjustedCoordinateX,
                                                                                    backgroundHeight * -i - adjustedCoordinateY,
                                                                                    .5f), Quaternion.identity) as GameObject;

                backgrounds[val].transform.parent = thisLevelTransform;
                toReturn.Add(backgrounds[val]);
                val++;
            }
        }

        //Fill in the rest of the gaps with space texture
        GameObject spaceFill = (GameObject)Object.Instantiate(palette.blankTile, Vector3.zero, Quaternion.identity);
        // Each strip's scale is in tile units and it is then shifted by about half its scaled size
        // so its inner edge meets the level; this one lies to the left.
        spaceFill.transform.localScale = (Vector3.up * (((trueHeight) / palette.tileSizeY) + 20 * palette.tileSizeY)) + (Vector3.right * (20 * palette.tileSizeX)) + (Vector3.forward * 1);
        spaceFill.transform.Translate(Vector3.down * ((spaceFill.transform.localScale.y * palette.tileSizeY) / 2f - palette.tileSizeX / 2f - (16 * palette.tileSizeX)));
        spaceFill.transform.Translate(Vector3.left * ((spaceFill.transform.localScale.x * palette.tileSizeX) / 2f + palette.tileSizeX / 2f));
        spaceFill.transform.parent = thisLevelTransform;
        toReturn.Add(spaceFill);

        // Right-hand strip, shifted past trueWidth.
        spaceFill = (GameObject)Object.Instantiate(palette.blankTile, Vector3.zero, Quaternion.identity);
        spaceFill.transform.localScale = (Vector3.up * (((trueHeight) / palette.tileSizeY) + 20 * palette.tileSizeY)) + (Vector3.right * (20 * palette.tileSizeX)) + (Vector3.forward * 1);
        spaceFill.transform.Translate(Vector3.down * ((spaceFill.transform.localScale.y * palette.tileSizeY) / 2f - palette.tileSizeX / 2f));
        spaceFill.transform.Translate(Vector3.right * ((spaceFill.transform.localScale.x * palette.tileSizeX) / 2f + trueWidth - palette.tileSizeX / 2f));
        spaceFill.transform.parent = thisLevelTransform;
        toReturn.Add(spaceFill);

        // Strip above the level.
        spaceFill = (GameObject)Object.Instantiate(palette.blankTile, Vector3.zero, Quaternion.identity);
        spaceFill.transform.localScale = (Vector3.right * (((trueWidth) / palette.tileSizeX) + 20 * palette.tileSizeX)) + (Vector3.up * (20 * palette.tileSizeY)) + (Vector3.forward * 1);
        spaceFill.transform.Translate(Vector3.up * ((spaceFill.transform.localScale.y * palette.tileSizeY) / 2f + palette.tileSizeY / 2f));
        spaceFill.transform.Translate(Vector3.right * ((spaceFill.transform.localScale.x * palette.tileSizeX) / 2f - palette.tileSizeX / 2f));
        spaceFill.transform.parent = thisLevelTransform;
        toReturn.Add(spaceFill);

        // Strip below the level, shifted down past trueHeight.
        spaceFill = (GameObject)Object.Instantiate(palette.blankTile, Vector3.zero, Quaternion.identity);
        spaceFill.transform.localScale = (Vector3.right * (((trueWidth) / palette.tileSizeX) + 20 * palette.tileSizeY)) + (Vector3.up * (20 * palette.tileSizeY)) + (Vector3.forward * 1);
        spaceFill.transform.Translate(Vector3.down * ((spaceFill.transform.localScale.y * palette.tileSizeY) / 2f - palette.tileSizeY / 2f + trueHeight));
        spaceFill.transform.Translate(Vector3.right * ((spaceFill.transform.localScale.x * palette.tileSizeX) / 2f - palette.tileSizeX / 2f - (16 * palette.tileSizeX)));
        spaceFill.transform.parent = thisLevelTransform;
        toReturn.Add(spaceFill);

        // The returned list has the backgrounds and the four strips; only the backgrounds are kept
        // in the field.
        return toReturn;
    }

    /// <summary>
    /// Loads a palette used for construction of the level.
    /// Override all textures with input defined for the level
    /// </summary>
    public void LoadLevelPalette(LevelPalette aPalette)
    {
        // The palette must be loaded before any generation, since placement, mesh lookup and
        // background all read it; Initialize runs on every load.
        palette = aPalette;
        palette.Initialize();
    }

    #region Level Seeding Control

    /// <summary>
    /// In challenge mode puts NetRandom on levelSeed; otherwise does nothing.
    /// </summary>
    public static void OverwriteSeed()
    {
        if (Singleton<GameInfoManager>.Instance.IsChallengeMode)
        {
            NetRandom.OverwriteSeed(levelSeed);
        }
    }

    /// <summary>
    /// In challenge mode saves NetRandom's current seed in levelSeed before NetRandom.RevertSeed,
    /// so the next OverwriteSeed resumes from here; otherwise does nothing.
    /// </summary>
    public static void RevertSeed()
    {
        if (Singleton<GameInfoManager>.Instance.IsChallengeMode)
        {
            levelSeed = NetRandom.seed;
            NetRandom.RevertSeed();
        }
    }
    #endregion

    GameObject GetCurrentSector(Vector3 aPoint)
    {
        return null;
    }
}
