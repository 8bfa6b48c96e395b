using System.Collections.Generic;

public static class ListExtensions
{
    /// <summary>Reverses the list in place by swapping, without LINQ or a copy.</summary>
    public static void ReverseNonAlloc<T>(this List<T> aList)
    {
        for (int i = 0, j = aList.Count - 1; i < j; i++, j--)
        {
            T swap = aList[i];
            aList[i] = aList[j];
            aList[j] = swap;
        }
    }
}
