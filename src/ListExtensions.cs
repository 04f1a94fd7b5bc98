using System.Collections.Generic;

public static class ListExtensions
{
    /// <summary>
    /// Removes the item at index and returns it.
    /// </summary>
    public static T Pop<T>(this List<T> list, int index)
    {
        T item = list[index];
        list.RemoveAt(index);
        return item;
    }
}
