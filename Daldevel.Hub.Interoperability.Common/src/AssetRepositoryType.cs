/*
 * Repository types are 0, 1 and 3; value 2 names no member.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum AssetRepositoryType : int
    {
        SharedRepository = 0,
        PrivateVault = 1,
        Favorites = 3
    }
}
