/*
 * In Awake, builds a static pool of the NPC prefabs marked CanBeRandom from the inspector's
 * NPCHashTable, and serves NPCs through static methods. The random GetNPC returns null when the
 * pool is empty or on one roll in four. Otherwise it removes the chosen NPC from the pool, so no
 * NPC is handed out twice until Awake rebuilds the pool. The enum overload looks up a prefab
 * directly, including those left out of the random pool. Awake must run before either method,
 * because both read the statics it sets.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

[Serializable]
public class NPCSupplier : MonoBehaviour {

    // NPCTable
    [SerializeField]
    private NPCHashTable allNPCTypes;

    // Generation related
    private static List<NPC> allNPCs;
    /// <summary>
    /// Static copy of the serialized table, so the static GetNPC(eNPC) can reach it.
    /// </summary>
    private static NPCHashTable npcTable;

    public enum eNPC
    {
        GenSurMal5,

        // Specific
        BenSevers,
        DavidGreenfield,
        JohnMikula,
        AndrewSevers,
        JillianStiles,
        MattStevens,
        MattDonatelli,
        MattRaithel,
        BradAustrin,
        VickyHedgecock,
        JamesSirna,
        KevinTodd,
        DamonBaker,
        JimmyHinson,
        FinnMorgan,
        JordanCovert,
        RobertKoh,
        SamWade,
        EricHibbeler,
        KevinOlson,
        AndyBeim,
        AngelitoVillamena,
        BenDonatelli,
        BrettSweeney,
        DanielAndersen,
        DavidHunt,
        DerekLynch,
        DavidBroyles,
        ElizaFlores,
        EllenMikula,
        ElliottCrocker,
        JackScholly,
        JamesPires,
        JennieRaithel,
        JohnAllen,
        JohnHunt,
        GeorgeCochrane,
        KathrynDonatelli,
        KirkDamman,
        MatthewSchilf,
        PaulDickerson,
        RalfPeter,
        RobertMccarthy,
        RobinRath,
        RyanCampbell,
        JordiEscobar,
        SueAdamson,
        SokloeumMoung,
        TienPham,
        TisoSpencer,
        WillScottCornell,
        BartAegisDefenders,
        SyrekReven,
        VadimDyachenko,


        // Generic
        GenEngFem1,
        GenEngFem2,
        GenEngMal1,
        GenEngMal2,
        GenEngSho1,
        GenEngSho2,

        GenMedFem1,
        GenMedFem2,
        GenMedFem3,
        GenMedFem4,
        GenMedFem5,

        GenMedMal1,
        GenMedMal2,
        GenMedMal3,
        GenMedMal4,
        GenMedMal5,

        GenSciFem1,
        GenSciFem2,
        GenSciFem3,
        GenSciFem4,
        GenSciFem5,

        GenSciMal1,
        GenSciMal2,
        GenSciMal3,
        GenSciMal4,
        GenSciMal5,

        GenSurFem1,
        GenSurFem2,
        GenSurFem3,
        GenSurFem4,
        GenSurFem5,

        GenSurMal1,
        GenSurMal2,
        GenSurMal3,
        GenSurMal4,

        // Generic Robot
        GenEngRob1,
        GenMedRob1,
        GenSciRob1,
        GenSurRob1,

        BrendanChapman,
        KellySofian,
        SarahBlankenship,
        Wyatt,

        FatBard,

        // Grave robber
        GraveRobber,
    }

    private static Dictionary<string, Sprite> portraitDictionary;

    void Awake()
    {
        allNPCTypes.InitializeHashtable();
        npcTable = allNPCTypes;

        allNPCs = new List<NPC>();

        // Enum order matters here: the loop casts 0 to Count-1 to eNPC, so the table needs an
        // entry for each of the first Count values.
        for (int i = 0; i < allNPCTypes.hashtable.Count; i++)
        {
            NPC tempNpc = allNPCTypes.hashtable[(eNPC)i].GetComponent<NPC>();

            if (tempNpc.CanBeRandom)
            {
                allNPCs.Add(tempNpc);
            }
        }
    }
    /// <summary>
    /// Returns a random NPC.
    /// </summary>
    public static GameObject GetNPC()
    {
        if (allNPCs.Count > 0)
        {
            // Rolls below 25 out of 0 to 100 leave the node without an NPC; 25 or higher picks one
            // from the pool.
            float eSpawnChance = NetRandom.Range(0f, 100f);

            if (eSpawnChance >= 25f)
            {
                int eSpawnRandom = NetRandom.Range(0, allNPCs.Count);
                NPC tempNPC = allNPCs[eSpawnRandom];
                // Removing the pick means later calls cannot return this NPC again.
                allNPCs.Remove(tempNPC);
                return tempNPC.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the given NPC.
    /// </summary>
    public static GameObject GetNPC(eNPC aNPC)
    {
        // Uses the full table, ignoring CanBeRandom and the random pool.
        return npcTable.hashtable[aNPC];
    }

    void OnApplicationQuit()
    {
        allNPCTypes.InitializeEditorLists();

        portraitDictionary = null;
    }

    void OnDestroy()
    {
        allNPCs.Clear();
        allNPCs.Clear();

        if (portraitDictionary != null)
        {
            portraitDictionary.Clear();
        }
    }
}
