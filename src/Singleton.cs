using UnityEngine;

/// <summary>
/// MonoBehaviour base whose Instance finds the live object of T: the cached one while it lives,
/// otherwise the first one in the scene.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T cached;

    public static T Instance
    {
        get
        {
            if (cached == null)
            {
                cached = Object.FindObjectOfType<T>();
            }
            return cached;
        }
    }
}
