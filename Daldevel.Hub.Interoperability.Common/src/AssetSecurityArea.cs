/*
 * Plain areas 1 to 3; unlike AssetLogArea, Element here is 3, not a flag mix.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum AssetSecurityArea : int
    {
        DataSource = 1,

        Repository = 2,

        Element = 3,
    }
}
