using UnityEngine;

/// <summary>
/// Knows all of the relic prefabs and can instantly give them out to things like the altars in the game,
/// eliminating the need for individual scripts to know of them.
/// </summary>

public class RelicSupplier : MonoBehaviour
{
    #region API Functions
    [SerializeField]
    private GameObject[] allRelics;

    public GameObject[] Relics { get { return allRelics; } }

    /// <summary>
    /// The upper bound is exclusive, so every index is valid. An empty array makes the index out of
    /// range.
    /// </summary>
    public GameObject GetRandomRelic()
    {
        return allRelics[NetRandom.Range(0, allRelics.Length)];
    }
    #endregion
}
