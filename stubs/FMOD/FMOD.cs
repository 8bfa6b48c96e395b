// Stand-in for FMOD, not the library.
using System.Collections.Generic;

namespace FMOD
{
    public enum RESULT { OK, ERR_INVALID_HANDLE, ERR_EVENT_NOTFOUND }

    public struct VECTOR { public float x, y, z; }

    public struct ATTRIBUTES_3D { public VECTOR position, velocity, forward, up; }
}

namespace FMOD.Studio
{
    public enum PLAYBACK_STATE { PLAYING, SUSTAINING, STOPPED, STARTING, STOPPING }
    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

    public class EventInstance
    {
        public readonly string path;
        public bool released, playing, paused, muted;
        public float volume = 1f;
        public int startCount;
        public FMOD.ATTRIBUTES_3D attributes;
        public STOP_MODE lastStopMode;
        public readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public EventInstance(string aPath) { path = aPath; }

        RESULT Ok() { return released ? RESULT.ERR_INVALID_HANDLE : RESULT.OK; }
        /// <summary>
        /// Only flags and counts the start, and no sound plays, unlike FMOD.
        /// </summary>
        public RESULT start() { if (released) return RESULT.ERR_INVALID_HANDLE; playing = true; startCount++; return RESULT.OK; }
        public RESULT stop(STOP_MODE mode) { if (released) return RESULT.ERR_INVALID_HANDLE; playing = false; lastStopMode = mode; return RESULT.OK; }
        public RESULT release() { RESULT r = Ok(); released = true; return r; }
        public RESULT setPaused(bool p) { if (!released) paused = p; return Ok(); }
        public RESULT getPaused(out bool p) { p = paused; return Ok(); }
        public RESULT setVolume(float v) { if (!released) volume = v; return Ok(); }
        public RESULT getVolume(out float v) { v = volume; return Ok(); }
        public RESULT setParameterValue(string name, float value) { if (!released) parameters[name] = value; return Ok(); }
        public RESULT getParameterValue(string name, out float value) { parameters.TryGetValue(name, out value); return Ok(); }
        public RESULT set3DAttributes(FMOD.ATTRIBUTES_3D a) { if (!released) attributes = a; return Ok(); }
        /// <summary>
        /// Only PLAYING or STOPPED is reported, and stop ends playback at once even with
        /// ALLOWFADEOUT, unlike FMOD, which also reports STARTING and STOPPING.
        /// </summary>
        public RESULT getPlaybackState(out PLAYBACK_STATE s) { s = playing ? PLAYBACK_STATE.PLAYING : PLAYBACK_STATE.STOPPED; return Ok(); }
        public bool isValid() { return !released; }
        public override string ToString() { return path; }
    }
}
