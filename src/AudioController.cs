/*
 * Static wrapper over FMOD Studio that plays one music track at a time, starts and stops sound
 * event instances, and sets their volume from game settings. PlayTrack fades out the running music
 * before it creates and starts the next track's event. It records the new track, so asking for the
 * same track again only logs. Volumes are settings percentages divided by 100. PauseSounds creates
 * the pause snapshot on first use and reuses that instance afterwards.
 */
using UnityEngine;
using FMODUnity;
using FMOD.Studio;

public static class AudioController {
    public enum AUDIO_TYPE { music = 0, sound = 1 }

    public enum MusicTrackList {
        None,
        Title,
        Campaign,
        Loadout,
        CrystalHive,
        LavaHive,
        IceHive,
        MushroomHive,
        QueenFight,
        MissionComplete,
        MissionFailed,
        Ambush,
        Story,
        Tutorial,
        Lore
    }

    #region Vars
    /// <summary>
    /// musicEvent is the track now playing; previousMusicEvent keeps the track being faded out
    /// after a switch.
    /// </summary>
    static EventInstance musicEvent;
    static EventInstance previousMusicEvent;
    static EventInstance pauseSnapshotEvent;

    [HideInInspector]
    public static MusicTrackList currentTrack;

    static string pauseSnapshot = "snapshot:/Pause";
    #endregion

    #region Properties

    public static EventInstance MusicEvent { get { return musicEvent; } }

    #endregion

    #region Public Methods

    public static void PlayTrack(MusicTrackList aNewTrack) {
        // currentTrack starts at None, the enum's default, so PlayTrack(None) before any music has
        // played changes nothing.
        if (aNewTrack != currentTrack) {
            if (musicEvent != null) {
                previousMusicEvent = musicEvent;
                previousMusicEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                Debug.Log("previous music: " + previousMusicEvent + " stopping!");
            }

            // The event path comes from the enum member's name, so Title becomes
            // "event:/Music/Title". Each member name has to match an FMOD event under Music.
            musicEvent = RuntimeManager.CreateInstance("event:/Music/" + aNewTrack.ToString());
            if (musicEvent != null) {
                UpdateVolume(musicEvent, AUDIO_TYPE.music);
                musicEvent.start();
            }

            currentTrack = aNewTrack;
        }
        // This logs on every call, including when the track is unchanged and nothing new starts.
        Debug.Log("Playing: " + aNewTrack);
    }

    public static void PauseMusic() {
        if (musicEvent != null)
            musicEvent.setPaused(true);
    }

    public static void ResumeMusic() {
        if (musicEvent != null)
            musicEvent.setPaused(false);
    }

    public static bool IsPaused() {
        bool isPaused = false;
        musicEvent.getPaused(out isPaused);

        return isPaused;
    }

    public static void PlayOneShot(string aPath, Vector3 aPosition = default(Vector3)) {
        // One-shots take the sound volume setting scaled to 0–1, so a setting of 75 plays at 0.75.
        RuntimeManager.PlayOneShot(aPath, aPosition, Singleton<GameInfoManager>.Instance.GameSettings.soundVolume / 100.0f);
    }

    public static void Start(EventInstance aInstance  , string aParameter = null, float aValue = 0.0f, FMOD.ATTRIBUTES_3D aAttributes = new FMOD.ATTRIBUTES_3D()) {
        UpdateVolume(aInstance, AUDIO_TYPE.sound);
        aInstance.start();
        // The 3D attributes and the parameter are applied after start, and only when a parameter
        // name is given.
        if (!string.IsNullOrEmpty(aParameter)) {
            Set3DAttributes(aInstance, aAttributes);
            SetParameterValue(aInstance, aParameter, aValue);
        }
    }

    /// <summary>
    /// This overload stops the instance and releases it, so the instance cannot be started again
    /// afterwards.
    /// </summary>
    public static void Stop(EventInstance aInstance, STOP_MODE aStopMode) {
        aInstance.stop(aStopMode);
        aInstance.release();
    }

    /// <summary>
    /// Unlike the overload above, this one leaves the instance unreleased. A parameter, when given,
    /// is set before the stop is issued.
    /// </summary>
    public static void Stop(EventInstance aInstance, string aParameter = null, float aValue = 0.0f, STOP_MODE aStopMode = STOP_MODE.IMMEDIATE) {
        if (!string.IsNullOrEmpty(aParameter)) {
            SetParameterValue(aInstance, aParameter, aValue);
        }
        aInstance.stop(aStopMode);
    }

    public static void SetParameterValue(EventInstance aInstance, string aParameter, float aValue) {
        aInstance.setParameterValue(aParameter, aValue);
    }

    public static void Set3DAttributes(EventInstance aInstance, FMOD.ATTRIBUTES_3D aAttributes = new FMOD.ATTRIBUTES_3D()) {
        // An attributes value equal to the default struct counts as not supplied and is skipped.
        if (!aAttributes.Equals(new FMOD.ATTRIBUTES_3D()))
			aInstance.set3DAttributes(aAttributes);
    }

    /// <summary>
    /// Music uses musicVolume; every other type uses soundVolume.
    /// </summary>
    public static void UpdateVolume(EventInstance aInstance, AUDIO_TYPE aType = AUDIO_TYPE.sound) {
        if (aType == AUDIO_TYPE.sound) {
            aInstance.setVolume(Singleton<GameInfoManager>.Instance.GameSettings.soundVolume / 100.0f);
        } else {
            aInstance.setVolume(Singleton<GameInfoManager>.Instance.GameSettings.musicVolume / 100.0f);
        }
    }

    public static void MuteSounds(bool aMute) {
        RuntimeManager.MuteAllEvents(aMute);
    }

    public static void PauseSounds(bool aPause) {
        if (aPause) {
            if (pauseSnapshotEvent == null) {
                pauseSnapshotEvent = RuntimeManager.CreateInstance(pauseSnapshot);
            }
            // The snapshot is only stopped and never released, so each pause restarts the same
            // instance.
            pauseSnapshotEvent.start();
        } else {
            if (pauseSnapshot != null && pauseSnapshotEvent != null) {
                pauseSnapshotEvent.stop(STOP_MODE.ALLOWFADEOUT);
            }
        }
    }
    #endregion
}
