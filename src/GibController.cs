using UnityEngine;

public class GibController : MonoBehaviour {

    [SerializeField]
    private GameObject[] standardGibs;

    [SerializeField]
    private GameObject[] robotGibs;

    /// <summary>
    /// Returns all defined gibs for a specific jumper.
    /// </summary>
    /// <param name="jumperType">Type of player to receive gibs for.</param>
    /// <returns></returns>
    public GameObject[] GetGibs(PlayerPalette.JUMPER_TYPE jumperType)
    {
        // Jumper types not listed here return null, which callers must handle.
        switch (jumperType)
        {
            case PlayerPalette.JUMPER_TYPE.Human:
                return standardGibs;
            case PlayerPalette.JUMPER_TYPE.Robot:
                return robotGibs;
        }
        return null;
    }
}
