using System.Collections.Generic;

internal static class CacheTrimmer
{
    /// <summary>
    /// Removes about half of the entries from the given cache.
    /// </summary>
    internal static void TrimHalf<TKey, TValue>(Dictionary<TKey, TValue> cache) where TKey : notnull
    {
        // Removes count / 2 keys in enumeration order, which is not usage order. Example: 300
        // entries lose 150.
        int removeCount = cache.Count / 2;
        var keysToRemove = new List<TKey>(removeCount);
        foreach (var key in cache.Keys)
        {
            keysToRemove.Add(key);
            // When removeCount is 0 the first key is still added, so a cache of one entry is
            // emptied.
            if (keysToRemove.Count >= removeCount)
                break;
        }

        foreach (var key in keysToRemove)
            cache.Remove(key);
    }
}
