/*
 * Offline access levels as nested flags: Cache is 1, ReadOnly 2|1 = 3 and ReadWrite 4|3|1 = 7, so
 * HasFlag(Cache) is true for all three.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;
using System;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    [Flags]
    public enum OfflineMode
    {
        Disabled = 0,
        Cache = 1 << 0,
        ReadOnly = 1 << 1 | Cache,
        ReadWrite = 1 << 2 | ReadOnly | Cache,
    }
}
