/*
 * Copies a dictionary into a new one with the same pairs; the copy uses the default key comparer,
 * not the source's.
 */
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static class DictionaryExtensions
    {
        public static Dictionary<TKey, TValue> ToDictionary<TKey, TValue>(this Dictionary<TKey, TValue> dict)
        { 
            return dict.ToDictionary(kv => kv.Key, kv => kv.Value);
        }
    }
}
