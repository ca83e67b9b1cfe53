/*
 * Tree model of a registry key for the UI: it holds its values and child keys in lists that are
 * created once and never replaced.
 */
using System.Collections.Generic;

namespace Client
{
    public class UIRegistryKey
    {
        public readonly List<UIRegistryKeyValue> RemoteRegistryKeyValues = new List<UIRegistryKeyValue>();
        public readonly List<UIRegistryKey> SubRemoteRegistryKeys = new List<UIRegistryKey>();
        public string FullPath { get; set; }
        public string Name { get; set; }
        public string Path { get; set; }
    }
}
