using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Picks the added items in random order without repeats; once all are picked the bag refills.
/// </summary>
public class ShuffleBag<T>
{
    private List<T> items = new List<T>();
    private int remaining;

    public void Add(T aItem)
    {
        items.Add(aItem);
        remaining = items.Count;
    }

    public T Pick()
    {
        if (remaining < 1)
            remaining = items.Count;
        int index = Random.Range(0, remaining);
        T picked = items[index];
        // Picked items move behind the remaining ones.
        items[index] = items[remaining - 1];
        items[remaining - 1] = picked;
        remaining--;
        return picked;
    }
}
