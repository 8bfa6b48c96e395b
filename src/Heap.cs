/// <summary>
/// Binary heap with a fixed capacity; the item with the highest CompareTo comes out first. Items
/// keep their slot in HeapIndex so UpdateItem can move them after a change.
/// </summary>
public class Heap<T> where T : class, IHeapItem<T>
{
    private T[] items;
    private int count;

    public Heap(int aMaxSize)
    {
        items = new T[aMaxSize];
    }

    public int Count { get { return count; } }

    public void Add(T aItem)
    {
        if (count == items.Length)
            System.Array.Resize(ref items, items.Length * 2 + 1);
        aItem.HeapIndex = count;
        items[count++] = aItem;
        SortUp(aItem);
    }

    public T RemoveFirst()
    {
        T first = items[0];
        count--;
        items[0] = items[count];
        items[0].HeapIndex = 0;
        items[count] = default(T);
        if (count > 0)
            SortDown(items[0]);
        return first;
    }

    /// <summary>Moves an item up after its priority rose (a cheaper path was found).</summary>
    public void UpdateItem(T aItem)
    {
        SortUp(aItem);
    }

    public void Clear()
    {
        System.Array.Clear(items, 0, count);
        count = 0;
    }

    private void SortUp(T aItem)
    {
        while (aItem.HeapIndex > 0)
        {
            T parent = items[(aItem.HeapIndex - 1) / 2];
            if (aItem.CompareTo(parent) <= 0)
                break;
            Swap(aItem, parent);
        }
    }

    private void SortDown(T aItem)
    {
        while (true)
        {
            int left = aItem.HeapIndex * 2 + 1, right = left + 1, swapIndex = left;
            if (left >= count)
                return;
            if (right < count && items[right].CompareTo(items[left]) > 0)
                swapIndex = right;
            if (aItem.CompareTo(items[swapIndex]) >= 0)
                return;
            Swap(aItem, items[swapIndex]);
        }
    }

    private void Swap(T a, T b)
    {
        items[a.HeapIndex] = b;
        items[b.HeapIndex] = a;
        int index = a.HeapIndex;
        a.HeapIndex = b.HeapIndex;
        b.HeapIndex = index;
    }
}
