// Stand-in for UnityEngine LayerMask over one fixed layer table, not the engine.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        /// <summary>
        /// Names come from this fixed 32-slot table, not from project settings as in Unity, so
        /// lookups know only these names.
        /// </summary>
        private static readonly string[] names = BuildNames();
        private static string[] BuildNames()
        {
            var n = new string[32];
            string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
            string[] game = { "Ground", "GroundDestructible", "Player", "Leader", "Corpse", "Pickup", "Backpack", "Chest", "RelicDoor", "NPC", "ExitDoor", "Nuke", "Ignore" };
            for (int i = 0; i < 32; i++) n[i] = "";
            Array.Copy(builtIn, n, builtIn.Length);
            Array.Copy(game, 0, n, 8, game.Length);
            return n;
        }
        [SerializeField] private int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask m) => m.m_Mask;
        public static implicit operator LayerMask(int i) => new LayerMask { m_Mask = i };
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? names[layer] : "";
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            return Array.IndexOf(names, layerName);
        }
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (var s in layerNames) { int l = NameToLayer(s); if (l != -1) m |= 1 << l; }
            return m;
        }
        public override string ToString() => m_Mask.ToString();
    }
}
