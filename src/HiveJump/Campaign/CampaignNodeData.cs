/*
 * Holds the serializable state of one campaign map node: its owning faction, what the player knows
 * about it (visibility, known connections, scans), any bombardment or trap, troop and mech status,
 * and hive growth. The copy constructor and CopyData copy the same fields: the first builds a new
 * instance, the second overwrites an existing one.
 */
using UnityEngine;

namespace HiveJump.Campaign
{
    [System.Serializable]
    public class CampaignNodeData
    {
        public int nodeId;

        public Faction faction;
        public bool isVisible = false;
        public bool connectionsKnown = false;
        public bool scanned = false;
        public bool psyScanned = false;
        public bool bombarded = false;
        public Faction lastOwner;
        public bool isTrapped = false;
        public string baseName;
        public string fixedName;

        public int troopCount;
        public bool isMechOnline;

        /// <summary>
        /// No initializer on maximumHiveLevel, so both hive values start at 0 until assigned.
        /// </summary>
        public int hiveLevel = 0;
        public int maximumHiveLevel;

        public bool hasQueen = false;

        public bool hiveAttack = false;
        /// <summary>
        /// Declared explicitly because adding the copy constructor removes C#'s implicit
        /// parameterless one.
        /// </summary>
        public CampaignNodeData() { }

        /// <summary>
        /// Field-by-field copy; a null argument throws NullReferenceException on the first read.
        /// </summary>
        public CampaignNodeData(CampaignNodeData otherNodeData)
        {
            nodeId = otherNodeData.nodeId;

            faction = otherNodeData.faction;
            isVisible = otherNodeData.isVisible;
            connectionsKnown = otherNodeData.connectionsKnown;
            scanned = otherNodeData.scanned;
            psyScanned = otherNodeData.psyScanned;
            bombarded = otherNodeData.bombarded;
            lastOwner = otherNodeData.lastOwner;
            isTrapped = otherNodeData.isTrapped;

            baseName = otherNodeData.baseName;

            troopCount = otherNodeData.troopCount;
            isMechOnline = otherNodeData.isMechOnline;

            hiveLevel = otherNodeData.hiveLevel;
            maximumHiveLevel = otherNodeData.maximumHiveLevel;
            hasQueen = otherNodeData.hasQueen;
        }

        /// <summary>
        /// Overwrites this instance in place, so every existing reference to it sees the copied
        /// values.
        /// </summary>
        public void CopyData(CampaignNodeData otherNodeData)
        {
            nodeId = otherNodeData.nodeId;

            faction = otherNodeData.faction;
            isVisible = otherNodeData.isVisible;
            connectionsKnown = otherNodeData.connectionsKnown;
            scanned = otherNodeData.scanned;
            psyScanned = otherNodeData.psyScanned;
            bombarded = otherNodeData.bombarded;
            lastOwner = otherNodeData.lastOwner;
            isTrapped = otherNodeData.isTrapped;

            baseName = otherNodeData.baseName;

            troopCount = otherNodeData.troopCount;
            isMechOnline = otherNodeData.isMechOnline;

            hiveLevel = otherNodeData.hiveLevel;
            maximumHiveLevel = otherNodeData.maximumHiveLevel;
            hasQueen = otherNodeData.hasQueen;
        }
    }
}
