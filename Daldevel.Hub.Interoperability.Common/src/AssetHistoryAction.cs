/*
 * Four history actions numbered from 1, so the default value 0 names none.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum AssetHistoryAction : int
    {
        Insert = 1,

        Restore = 2,

        Update = 3,

        Delete = 4,
    }
}
