/*
 * Default is 0, so an unset value means Default, not None, which is 1.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum AssetSupportEmbedded : int
    {
        Default = 0,

        None = 1,

        Optional = 2,

        Required = 3
    }
}
