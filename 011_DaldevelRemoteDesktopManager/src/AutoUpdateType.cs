using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager
{
    public enum BackupConnectionType
    {
        None,
        File,
        Html,
        Online
    }

    /// <summary>
    /// Which update releases the application offers.
    /// </summary>
    public enum AutoUpdateType
    {
        Default,
        MajorOnly,
        All,
        Beta,
        OnceAMonth
    }
}
