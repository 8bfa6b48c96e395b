using System.Collections.Generic;

/// <summary>A dictionary holding a list of values per key.</summary>
public class MultiDictionary<TKey, TValue> : Dictionary<TKey, List<TValue>>
{
    public void Add(TKey aKey, TValue aValue)
    {
        List<TValue> values;
        if (!TryGetValue(aKey, out values))
        {
            values = new List<TValue>();
            this[aKey] = values;
        }
        values.Add(aValue);
    }
}
