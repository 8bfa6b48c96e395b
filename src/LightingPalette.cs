/*
 * Stores one lighting scheme as a light type plus an upper and lower color for each kind of
 * element: jumpers, NPCs, aliens, elites, gravel, background, doodads, hazards, doors and relics.
 * All values come from the inspector, and the class has no behaviour of its own.
 */
using UnityEngine;

public class LightingPalette : MonoBehaviour {

    public enum LightType { Normal, Dark, None, Queen }

    public LightType lightType;
    public Color32 jumperColorUpper;
    public Color32 jumperColorLower;
    public Color32 npcColorUpper;
    public Color32 npcColorLower;
    public Color32 alienColorUpper;
    public Color32 alienColorLower;
    public Color32 eliteColorUpper;
    public Color32 eliteColorLower;
    public Color32 gravelColorUpper;
    public Color32 gravelColorLower;
    public Color32 backgroundColorUpper;
    public Color32 backgroundColorLower;
    public Color32 doodadColorUpper;
    public Color32 doodadColorLower;
    public Color32 hazardColorUpper;
    public Color32 hazardColorLower;
    public Color32 doorColorUpper;
    public Color32 doorColorLower;
    public Color32 relicColorUpper;
    public Color32 relicColorLower;
}
