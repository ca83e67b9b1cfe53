/*
 * An unset value is 0, ConnectDontWarnMe; the name matches an AssetPropertyType member.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum AuthentificationLevel : int
    {
        ConnectDontWarnMe = 0,
        DontConnect = 1,
        WarnMe = 2
    }
}
