using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// NoKey is 0, so a value that was never set means there is no key.
    /// </summary>
    [AngularModelGenerator]
    public enum PrivateKeyType
    {
        NoKey = 0,
        File = 1,
        Data = 2,
        Link = 3,
        MyDefault = 4,
        PrivateVault = 5,
    }
}
