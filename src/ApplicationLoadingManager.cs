using UnityEngine;
using System.Collections;

/// <summary>
/// Handles loading initialization data from the steam API and load the user's profile.
/// </summary>
public class ApplicationLoadingManager : MonoBehaviour
{
	/// <summary>
	/// Static, so the one-time setup is not repeated when this component is created again on a
	/// later scene load.
	/// </summary>
	private static bool initialized = false;
	private static bool inProgress = false;
	
	public static bool InProgress
	{
		get{ return inProgress; }
	}
	
	void Start()
	{
		// Set before the coroutine starts, so other code can wait for loading to finish.
		inProgress = true;
		StartCoroutine( Initialize() );
	}
	
	/// <summary>
    /// Performs one-timer tasks that only occur on load, and calls functions that can be reinitialized.
    /// </summary>
    /// <returns>The coroutine.</returns>
    private IEnumerator Initialize()
    {
		if( initialized == false )
		{
			// The flag is set before the yield, so a second Start that overlaps cannot begin setup
			// again.
			initialized = true;
			yield return StartCoroutine( SingleInitialization() );
		}
		
		yield return StartCoroutine( RepeatedInitialization() );
		
		inProgress = false;
    }
	
	/// <summary>
    /// Actions that only occur once in the lifetime of the game (although they can be reloaded).
    /// </summary>
    /// <returns>The coroutine.</returns>
    private IEnumerator SingleInitialization()
    {
        Singleton<SteamGameManager>.Instance.Initialize();

        // The profile must be loaded before GameSettings is read below for the cursor mode.
        SaveLoadUtilities.LoadData( DATA_TYPE.profile );

        // Set the app loading priority: https://docs.unity3d.com/ScriptReference/ThreadPriority.Low.html
        Application.backgroundLoadingPriority = ThreadPriority.Low;

        // Confined keeps the cursor inside the window without hiding it.
        Cursor.lockState = ( Singleton<GameInfoManager>.Instance.GameSettings.cursorLocked ) ? CursorLockMode.Confined : CursorLockMode.None;
        
        yield return null;
    }
	
	/// <summary>
    /// Actions that can be reloaded during the lifetime of the game.
    /// </summary>
    private IEnumerator RepeatedInitialization()
    {
        yield return StartCoroutine( ResetMaterialsLighting() );
    }

    private IEnumerator ResetMaterialsLighting()
    {
        if (Singleton<GameInfoManager>.Instance.GameSettings.lightingEnabled)
        {
            //Sprite lamp standard approach
            SetMaterialsSpritelamp();
            // The shaders are assigned first, and after that the palette colours are written onto
            // those materials.
            ResetSpriteLampLighting();
        }
        else
        {
            SetMaterialsNonSpritelamp();
        }
        
        yield return null;
    }

    /// <summary>
    /// Applies the bright lighting palette colours to all sprite lamp materials.
    /// </summary>
    private static void ResetSpriteLampLighting()
    {
        string keyupper = "_AboveAmbientColour";
        string keylower = "_BelowAmbientColour";        
        // All _SL materials take their ambient colours from a single palette asset.
        LightingPalette extralightPalette = Resources.Load<LightingPalette>("PalettesLighting/CrystalBright");

        //Find the materials, and load default color values
        foreach (Material mat in Resources.LoadAll<Material>(string.Empty))
        {
            // Only materials with _SL in their name are recoloured. The first matching prefix in
            // this chain decides the colours.
            if (mat.name.Contains("_SL"))
            {
                //Material names often define what type of material it should be
                if (mat.name.Contains("JMP-"))
                {
                    //Jumper
                    mat.SetColor(keyupper, extralightPalette.jumperColorUpper);
                    mat.SetColor(keylower, extralightPalette.jumperColorLower);
                }
                else if (mat.name.Contains("NPC-"))
                {
                    //NPC
                    mat.SetColor(keyupper, extralightPalette.npcColorUpper);
                    mat.SetColor(keylower, extralightPalette.npcColorLower);
                }
                else if (mat.name.Contains("ALN-"))
                {
                    //Alien
                    mat.SetColor(keyupper, extralightPalette.alienColorUpper);
                    mat.SetColor(keylower, extralightPalette.alienColorLower);
                }
                else if (mat.name.Contains("ELITE-"))
                {
                    //Elite
                    mat.SetColor(keyupper, extralightPalette.eliteColorUpper);
                    mat.SetColor(keylower, extralightPalette.eliteColorLower);
                }
                else if (mat.name.Contains("GRV-"))
                {
                    //Exploding props gravestone
                    mat.SetColor(keyupper, extralightPalette.gravelColorUpper);
                    mat.SetColor(keylower, extralightPalette.gravelColorLower);
                }
                else if (mat.name.Contains("DOO-"))
                {
                    //Doodad
                    mat.SetColor(keyupper, extralightPalette.doodadColorUpper);
                    mat.SetColor(keylower, extralightPalette.doodadColorLower);
                }
                else if (mat.name.Contains("HAZ-"))
                {
                    //Hazard
                    mat.SetColor(keyupper, extralightPalette.hazardColorUpper);
                    mat.SetColor(keylower, extralightPalette.hazardColorLower);
                }
                else if (mat.name.Contains("MSC-"))
                {
                    //Misc (uses the doodad color)
                    mat.SetColor(keyupper, extralightPalette.doodadColorUpper);
                    mat.SetColor(keylower, extralightPalette.doodadColorLower);
                }
                else if (mat.name.Contains("BG-"))
                {
                    //Background
                    mat.SetColor(keyupper, extralightPalette.backgroundColorUpper);
                    mat.SetColor(keylower, extralightPalette.backgroundColorLower);
                }                                
                else if (mat.name.Contains("DOOR-"))
                {
                    //Door
                    mat.SetColor(keyupper, extralightPalette.doorColorUpper);
                    mat.SetColor(keylower, extralightPalette.doorColorLower);
                }
                else if (mat.name.Contains("RELIC-"))
                {
                    //Relic
                    mat.SetColor(keyupper, extralightPalette.relicColorUpper);
                    mat.SetColor(keylower, extralightPalette.relicColorLower);
                }
            }
        }
    }

    /// <summary>
    /// This resets lighting shaders to the lighting shaders, in case they somehow got overriden
    /// </summary>
    public static void SetMaterialsSpritelamp()
    {
        //Load all materials find indexed materials that should be overriden
        System.Object[] materials = Resources.LoadAll(string.Empty, typeof(Material));

        //For each material
        foreach (System.Object matobj in materials)
        {           
            // The three Shader.Find lookups are run again for every material.
            Material mat = (Material)matobj;            
            //Check the material name. We need to check the material names because it is not only the DITHER shader that is used.)
            string matname = mat.name;
            Shader pub_ss;
            Shader pub_indexed;
            Shader pub_indexed_dither;

            pub_ss = Shader.Find("SpriteLamp/Standard_PerTexel");            
            pub_indexed = Shader.Find("SpriteLamp/PaletteIndexed");    
            pub_indexed_dither = Shader.Find("SpriteLamp/PaletteIndexed_Dithering");
            
            //Check if the material NEEDS lighting
            if (matname.Contains("_SL"))
            {
                //Check if we need dither, or if we're indexed, or if we're just default
                if (matname.Contains("_DITHER"))
                {
                    mat.shader = pub_indexed_dither;
                }
                else if (matname.Contains("_INDEXED"))
                {
                    mat.shader = pub_indexed;
                }
                else
                {
                    mat.shader = pub_ss;
                }
            }                        
        }
        Debug.Log("Set all _SL shaders to their designed defaults.");
    }

    /// <summary>
    /// This function resets all lighting to the legacy shader, mostly to be used for testing when we have performance problems
    /// </summary>
    public static void SetMaterialsNonSpritelamp()
    {
        //Load all materials find indexed materials that should be overriden
        System.Object[] materials = Resources.LoadAll(string.Empty, typeof(Material));

        //For each material
        foreach (System.Object matobj in materials)
        {           
            Material mat = (Material)matobj;
            
            //Check the material name. We need to check the material names because it is not only the DITHER shader that is used.)
            string matname = mat.name;
            Shader ss;
            Shader ss_indexed;
            Shader ss_indexed_dither;

            ss = Shader.Find("Sprites/Default");            
            ss_indexed = Shader.Find("Sprites/Default-Indexed");    
            ss_indexed_dither = Shader.Find("Sprites/Default-Indexed-Dither");
            
            //Check if the material needs any new lighting we were using
            if (!matname.Contains("Default_") && !matname.Contains("Particle_"))
            {
                //Check if we need dither, or if we're indexed, or if we're just default
                if (matname.Contains("_DITHER"))
                {
                    mat.shader = ss_indexed_dither;
                }
                else if (matname.Contains("_INDEXED"))
                {
                    mat.shader = ss_indexed;
                }                                
                else
                {
                    mat.shader = ss;
                }
            }                        
        }
        Debug.Log("Set all shaders to NON-SPRITELAMP shaders");
    }
}
