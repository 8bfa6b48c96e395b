// Stand-in for FMODUnity, not the library.
using System;
using System.Collections.Generic;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EventRefAttribute : Attribute { }

    public struct OneShot { public string path; public Vector3 position; public float volume; }

    public static class RuntimeManager
    {
        public static readonly List<EventInstance> Instances = new List<EventInstance>();
        public static readonly List<OneShot> Played = new List<OneShot>();
        public static bool Muted { get; private set; }

        static RuntimeManager() { EngineHost.Resetting += () => { Instances.Clear(); Played.Clear(); Muted = false; }; }

        public static EventInstance CreateInstance(string path)
        {
            Instances.RemoveAll(i => i.released);
            // Any path is accepted, unlike FMODUnity, which throws EventNotFoundException for an
            // event it cannot find.
            var e = new EventInstance(path);
            e.muted = Muted;
            Instances.Add(e);
            return e;
        }

        public static void PlayOneShot(string path, Vector3 position = default(Vector3), float volume = 1f)
        {
            // The one-shot is only recorded and no sound plays, unlike FMODUnity.
            Played.Add(new OneShot { path = path, position = position, volume = volume });
        }

        public static void MuteAllEvents(bool mute)
        {
            Muted = mute;
            foreach (var e in Instances) e.muted = mute;
        }
    }

    public static class RuntimeUtils
    {
        public static FMOD.ATTRIBUTES_3D To3DAttributes(this Vector3 pos)
        {
            return new FMOD.ATTRIBUTES_3D {
                position = new FMOD.VECTOR { x = pos.x, y = pos.y, z = pos.z },
                forward = new FMOD.VECTOR { z = 1f },
                up = new FMOD.VECTOR { y = 1f }
            };
        }
    }
}
