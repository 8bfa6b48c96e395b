/*
 * Controls a rescuable crew member. It plays an optional positional FMOD sound, runs its Dialoguer
 * conversation and counts the rescue in stats and Steam achievements. It can also drop items, and
 * at the end it beams out and destroys itself. BeamOut spawns the beam effect, hides the sprite
 * after 0.25 seconds and destroys the object after beamOutDelay. Every teardown path goes through
 * UnloadFMODEvent, which stops the sound and, for FatBard, resumes the music.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Serializable holder for one dialogue portrait sprite, editable in the inspector.
/// </summary>
[Serializable]
public class DialoguePortrait
{
    [SerializeField]
    private Sprite sprite;
    public Sprite Sprite { get { return sprite; } set { sprite = value; } }
}

public class NPC : MonoBehaviour {

    [SerializeField]
    private NPCSupplier.eNPC character;

    public NPCSupplier.eNPC Character { get { return character; } }

    [SerializeField]
    private DialoguerDialogues dialogueKey;

    [SerializeField]
    private GameObject beamOut;
    [SerializeField]
    private Material effectsMaterialColor;
    [SerializeField]
    private Color effectsLightColor;

    [SerializeField]
    private bool hasItem;

    [SerializeField]
    private GameObject item;

    [SerializeField]
    private int numberOfItems;

    [SerializeField]
    private bool shouldKneelToTalk;

    [SerializeField]
    private bool canBeRandom = true;
    public bool CanBeRandom { get { return canBeRandom; } }

    public bool HasItem { get { return hasItem; } }
    
	public bool ShouldKneelToTalk {get { return shouldKneelToTalk; } }

    /// <summary>
    /// Height in world units added to the NPC's position when dropping items.
    /// </summary>
    [SerializeField]
    private float lootSpawnOffsetY = 0.3f;

    /// <summary>
    /// Seconds from BeamOut until the beam effect starts and the NPC is destroyed; it is longer
    /// than the 0.25 s sprite hide.
    /// </summary>
    private float beamOutDelay = 1f;

    // FMOD
    [Header("FMOD")]
    [FMODUnity.EventRef]
    [SerializeField]
    private string npcSoundPath;
    private FMOD.Studio.EventInstance npcSound;

    //This is to prevent interaction when we start dropping stuff
    private bool isInteractive = true;

    // Set once the rescue has been counted in the stats and achievements.
    private bool rescueCounted = false;

    void Start()
    {
        if (!string.IsNullOrEmpty(npcSoundPath))
        {
            npcSound = FMODUnity.RuntimeManager.CreateInstance(npcSoundPath);
            AudioController.Start(npcSound);
            AudioController.Set3DAttributes(npcSound, FMODUnity.RuntimeUtils.To3DAttributes(transform.position));

            // The Fat Bard's own sound replaces the level music, so the music is paused.
            if (character == NPCSupplier.eNPC.FatBard)
            {
                AudioController.PauseMusic();
            }
        }
    }

    // Starts the conversation when the rescue node is called.
    public void StartCoversation()
    {
        if (isInteractive)
        {
            Dialoguer.StartDialogue(dialogueKey);
            gameObject.GetComponent<BoxCollider2D>().enabled = false;
            // ConversationCompleted removes both handlers. ConversationCancelled removes only its
            // own handler and re-enables the collider.
            Dialoguer.events.onEnded += ConversationCompleted;
            Dialoguer.events.onInstantlyEnded += ConversationCancelled;

            // The stats and achievements are counted when the talk starts, not when it finishes,
            // so a cancelled talk still counts; a rescue is counted once.
            if (rescueCounted)
            {
                return;
            }
            rescueCounted = true;
            HiveManager.Instance.StatsManager.IncrementNPCsSaved();
            // Every player in the session gets the npcSaved stat, not only the one who talked.
            foreach (PlayerDescription players in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
            {
                players.Player.GetComponent<PlayerStats>().AddStat(PlayerStats.StatType.npcSaved);
            }

            SteamStats.Instance.IncrementStat("collected_NPCs", 1);
            // Two stats rise by one: the overall NPC count and a per-character stat named from the
            // enum value.
            SteamStats.Instance.IncrementStat(SteamStats.GetStatName(SteamStats.STAT_TYPE.npc, character.ToString()), 1);

            // achievements
            string statName = SteamStats.GetStatName(SteamStats.STAT_TYPE.npc, character.ToString());
            SteamAchievements.Instance.globalStats.ListCheck(statName, SteamAchievements.Instance.globalStats.collectibleNpcsAll);
            SteamAchievements.Instance.globalStats.ListCheck(statName, SteamAchievements.Instance.globalStats.collectibleNpcsDev);
        }
    }

    // Conversation stuff
    public void ContinueConversation()
    {
        Dialoguer.ContinueDialogue();
    }

    // If we suddenly end the conversation, let go of the NPC
    private void ConversationCancelled()
    {
        Dialoguer.events.onInstantlyEnded -= ConversationCancelled;
        gameObject.GetComponent<BoxCollider2D>().enabled = true;
    }

    // This is called when the conversation ends normally
    private void ConversationCompleted()
    {
        Dialoguer.events.onEnded -= ConversationCompleted;
        Dialoguer.events.onInstantlyEnded -= ConversationCancelled;
    }

	// If we have an item, drop it
	public void DropItem()
	{		
		if(hasItem && item != null)
        {
            // isInteractive is false only while DropObjects runs, so StartCoversation ignores
            // calls made from within the drop.
            isInteractive = false;
            Vector3 dropPosition = new Vector3(transform.position.x, transform.position.y + lootSpawnOffsetY, transform.position.z);
            // Drops numberOfItems copies of the item prefab at the raised point; the 0.25 and true
            // arguments are passed straight to LootDropper.
            Singleton<LootDropper>.Instance.DropObjects(dropPosition, numberOfItems, item, 0.25f, true);
            isInteractive = true;
        }
    }

    // This is called once the conversation is completed.
    public void BeamOut()
    {
        GameObject newBeamOut = (GameObject)Instantiate(beamOut, this.gameObject.transform.position, Quaternion.identity);
        BeamOut beamOutComponent = newBeamOut.GetComponent<BeamOut>();
        beamOutComponent.ColorizeBeamEffects(effectsMaterialColor, effectsLightColor);
        // Both coroutines start together: with defaults, the sprite hides at 0.25 s and the object
        // is destroyed at 1 s.
        StartCoroutine(HideNPC());
        StartCoroutine(StartBeam(beamOutComponent));
    }

    IEnumerator HideNPC()
    {
        yield return NetWaitFor.Seconds(this, 0.25f);
        gameObject.GetComponentInChildren<SpriteRenderer>().enabled = false;

        UnloadFMODEvent();
    }

    IEnumerator StartBeam(BeamOut tempBeamOut)
    {
        // Set before waiting, so no conversation can start during the beam-out.
        isInteractive = false;
        yield return NetWaitFor.Seconds(this, beamOutDelay);
        tempBeamOut.StartBeamOut();
        // Destroying the object runs OnDisable and OnDestroy, which call UnloadFMODEvent again
        // after HideNPC already did.
        Destroy(this.gameObject);
    }

    void OnDestroy()
    {
        UnloadFMODEvent();
    }

    void OnDisable()
    {
        UnloadFMODEvent();
    }

    private void UnloadFMODEvent()
    {
        if (npcSound != null)
        {
            AudioController.Stop(npcSound);
        }

        // Runs on every call, which can happen several times per NPC (HideNPC, OnDisable,
        // OnDestroy).
        if (character == NPCSupplier.eNPC.FatBard)
        {
            AudioController.ResumeMusic();
        }
    }
}
