namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Note: See Documentation for RegConnectRegistry if using with Remote Registry functions.
    /// </summary>
    public enum RemoteRegistryHive : uint
    {
        /// <summary>
        /// Values are the predefined Windows registry root handles, hence uint; 0x80000004 is not
        /// listed.
        /// </summary>
        HKEY_CLASSES_ROOT = 0x80000000,
        HKEY_CURRENT_USER = 0x80000001,
        HKEY_LOCAL_MACHINE = 0x80000002,
        HKEY_USERS = 0x80000003,
        HKEY_CURRENT_CONFIG = 0x80000005
    }
}
