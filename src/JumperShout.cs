/*
 * Plays a spoken shout for a jumper and returns a matching line of text. Start loads five text
 * assets of shout lines, so it must run before Shout. Each Shout call picks a voice variety and a
 * voice group, and maps the emotional state and length to a numeric parameter for an FMOD event.
 * It then picks a random line for that state. Each started event is stopped after a short delay,
 * and both held events are stopped on destroy.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using FMODUnity;

public class JumperShout : MonoBehaviour 
{
	/// <summary>
	/// The numeric value also drives the voice parameter: Shout adds 0.1 or 0.6 to it, and a result
	/// of 9 or above takes the death-shout path.
	/// </summary>
	public enum EMOTIONAL_STATE
	{
		random = 0,
		confident = 1,
		taunting = 2,
		panicked = 3,
		silly = 4,
		stoic = 5,
		dead = 9,
	}

	private FMOD.Studio.EventInstance currentShout;
	private FMOD.Studio.EventInstance deathShout;
	private int currentJumperSex;
	/// <summary>
	/// Holds the resolved state, so when random was asked for, it holds the drawn state instead.
	/// </summary>
	private EMOTIONAL_STATE currentEmotionalState;
	private int voiceVarietyModifier;
	private TextAsset confidentShoutsAsset;
	private TextAsset panickedShoutsAsset;
	private TextAsset sillyShoutsAsset;
	private TextAsset stoicShoutsAsset;
	private TextAsset tauntingShoutsAsset;
	private string[] confidentShouts;
	private string[] panickedShouts; 
	private string[] sillyShouts;
	private string[] stoicShouts;
	private string[] tauntingShouts;

	private string maleVoice1path = "event:/Shouts/SHOUT_M1";
	private string maleVoice2path = "event:/Shouts/SHOUT_M2";

	private string femaleVoice1path = "event:/Shouts/SHOUT_F1";
	private string femaleVoice2path = "event:/Shouts/SHOUT_F1";

	private string robotVoice1path = "event:/Shouts/SHOUT_R1";
	private string robotVoice2path = "event:/Shouts/SHOUT_R1";
    

	void Start()
	{
		confidentShoutsAsset = Resources.Load("Shouts/confident") as TextAsset;
		// The pattern lists \r\n first, so a Windows line break gives one split rather than an
		// extra empty line.
		confidentShouts = Regex.Split(confidentShoutsAsset.text, "\r\n|\r|\n");
		panickedShoutsAsset = Resources.Load("Shouts/panicked") as TextAsset;
		panickedShouts = Regex.Split(panickedShoutsAsset.text, "\r\n|\r|\n");
		sillyShoutsAsset = Resources.Load("Shouts/silly") as TextAsset;
		sillyShouts = Regex.Split(sillyShoutsAsset.text, "\r\n|\r|\n");
		stoicShoutsAsset = Resources.Load("Shouts/stoic") as TextAsset;
		stoicShouts = Regex.Split(stoicShoutsAsset.text, "\r\n|\r|\n");
		tauntingShoutsAsset = Resources.Load("Shouts/taunting") as TextAsset;
		tauntingShouts = Regex.Split(tauntingShoutsAsset.text, "\r\n|\r|\n");	
	}

	public string Shout(EMOTIONAL_STATE emotionalState, bool lengthy, bool isRunabout = false)
	{  
		string jumperShout = string.Empty;

		currentEmotionalState = emotionalState;
		RandomizeVoiceVariety(emotionalState, isRunabout);
		// Example: panicked (3) with lengthy true gives 3.6, and the short form gives 3.1; dead
		// gives 9.1 or 9.6.
		float jumperShoutNum = (int)currentEmotionalState;
		UnityEngine.Debug.Log("TYPE: " + currentEmotionalState);
		
		if (lengthy) jumperShoutNum += 0.6f;
		else jumperShoutNum += 0.1f;

		// RandomizeVoiceVariety sets codes 0 to 2 for normal jumpers and 3 for runabouts; code 2
		// picks a male or a female path by voiceVarietyModifier.
		switch(currentJumperSex)
		{
			case 0:
				if (voiceVarietyModifier > 0) PlayVoiceClip(jumperShoutNum, femaleVoice1path);
				else PlayVoiceClip(jumperShoutNum, femaleVoice2path);
				break;

			case 1:
				if (voiceVarietyModifier > 0) PlayVoiceClip(jumperShoutNum, maleVoice1path);
				else PlayVoiceClip(jumperShoutNum, maleVoice2path);
				break;
			
			case 2:
				if (voiceVarietyModifier > 0) PlayVoiceClip(jumperShoutNum, maleVoice1path);
				else PlayVoiceClip(jumperShoutNum, femaleVoice1path);
				break;
            					
			case 3:
				if (voiceVarietyModifier > 0) PlayVoiceClip(jumperShoutNum, robotVoice1path);
				else PlayVoiceClip(jumperShoutNum, robotVoice2path);
				break;

			default:
				UnityEngine.Debug.LogWarning("No such sex exists for jumpers");
				break;
		}
		
		// Dead, and any value without a line list, falls to the default and returns an empty
		// string.
		switch(currentEmotionalState)
		{
			case EMOTIONAL_STATE.confident:
				jumperShout = confidentShouts[UnityEngine.Random.Range(0, confidentShouts.Length)];
				break;
			case EMOTIONAL_STATE.panicked:
				jumperShout = panickedShouts[UnityEngine.Random.Range(0, panickedShouts.Length)];
			    break;
			case EMOTIONAL_STATE.silly:
				jumperShout = sillyShouts[UnityEngine.Random.Range(0, sillyShouts.Length)];
				break;
			case EMOTIONAL_STATE.stoic:
				jumperShout = stoicShouts[UnityEngine.Random.Range(0, stoicShouts.Length)];
				break;
			case EMOTIONAL_STATE.taunting:
				jumperShout = tauntingShouts[UnityEngine.Random.Range(0, tauntingShouts.Length)];
				break;
			default:
				jumperShout = string.Empty;
				break;
		}

        UnityEngine.Debug.Log("Returning shout string: " + jumperShout);
        return jumperShout;
	}

	private void PlayVoiceClip(float shoutType, string shoutVoice)
	{     
		// Death shouts get their own instance field and a shorter cleanup wait, so a death line
		// does not replace the instance held in currentShout.
		if (shoutType >= 9 )
        {
            deathShout = FMODUnity.RuntimeManager.CreateInstance(shoutVoice);
            AudioController.Start(deathShout, "talk", shoutType, transform.position.To3DAttributes());
            StartCoroutine(CleanupDeathSound());
        }
        else
        {
            currentShout = FMODUnity.RuntimeManager.CreateInstance(shoutVoice);
            AudioController.Start(currentShout, "talk", shoutType, transform.position.To3DAttributes());
            StartCoroutine(CleanupShoutSound());
        }

        UnityEngine.Debug.Log("Shouting: type: " + shoutType + " voice: " + shoutVoice + " loc: " + transform.position);
	}

	private void RandomizeVoiceVariety(EMOTIONAL_STATE emotionalState, bool isRunabout)
	{
		// Chooses between the two paths of the voice group in Shout; runabouts always get the
		// robot group, code 3.
		voiceVarietyModifier = NetRandom.Range(0, 2);

		// randomize EMOTIONAL_STATE if it's set to random
		if (emotionalState == EMOTIONAL_STATE.random)
		currentEmotionalState = (EMOTIONAL_STATE)(NetRandom.Range(1, 6)); // excludes random as choice

		// randomize the sex
		if (!isRunabout) currentJumperSex = NetRandom.Range(0, 3);
		else currentJumperSex = 3;
	}

	private System.Collections.IEnumerator CleanupDeathSound()
	{
		yield return NetWaitFor.Seconds(this, 1f);
		UnloadFMODEvent(deathShout);
	}

	/// <summary>
	/// When the two seconds end, stops whatever instance currentShout holds at that moment, letting
	/// it fade out.
	/// </summary>
	private System.Collections.IEnumerator CleanupShoutSound()
	{
		yield return NetWaitFor.Seconds(this, 2f);
		UnloadFMODEvent(currentShout);
	}

	private void UnloadFMODEvent(FMOD.Studio.EventInstance eventToUnload)
	{
		if(eventToUnload != null)
        {
            AudioController.Stop(eventToUnload, "talk", 0f, FMOD.Studio.STOP_MODE.ALLOWFADEOUT);   
		}
	}

	/// <summary>
	/// Stops both held instances so that no shout keeps playing after this object is gone.
	/// </summary>
	void OnDestroy()
	{
		UnloadFMODEvent(currentShout);
		UnloadFMODEvent(deathShout);
	}
}
