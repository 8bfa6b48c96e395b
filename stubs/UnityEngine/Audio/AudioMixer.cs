// Stand-in for UnityEngine.Audio, not the engine. The game only imports the namespace.
namespace UnityEngine.Audio
{
    public class AudioMixer : Object { }
}
