using UnityEngine;

/// <summary>
/// Singleton whose instance is set by the owner (instance = this) and cleared on destroy; Instance
/// falls back to the first live object of T when none is set.
/// </summary>
public class FiniteSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Object.FindObjectOfType<T>();
            }
            return instance;
        }
        set { instance = value; }
    }
}
