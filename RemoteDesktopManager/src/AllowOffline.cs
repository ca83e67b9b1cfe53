/*
 * Shared-model offline-access settings numbered by position: Default is 0, which is also the value
 * of an unset field, and Always is 19.
 */
namespace Daldevel.RemoteDesktopManager
{
    [SharedModel]
    public enum AllowOffline
    {
        Default,
        True,
        False,
        Inherited,
        OnlyMyConnection,
        Yes,
        No,
        Inherit,
        LookInParents,
        Enabled,
        Disabled,
        AllowsOffline,
        NotAllowOffline,
        Forbidden,
        Allow,
        Unsupported,
        Connection,
        ReadWrite,
        Prohibited,
        Always,
    }
}
