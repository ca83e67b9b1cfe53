/*
 * Declares BackupConnectionType, the kinds of backup target, and AutoUpdateType, the update
 * release choices. Neither enum sets values explicitly except through an alias, so each member's
 * number is its declaration position from 0.
 */
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager
{
    public enum BackupConnectionType
    {
        None,
        File,
        Html,
        Online,
        Single,
        ServerBackup,
        FileExport,
        DaldevelCloud,
        DaldevelServer,
        Unknown,
        undefined,
        DaldevelAccount,
        FileSystem,
        Local,
        URL,
        RDMOBackup,
        Default,
        LocalBackup,
        OnlineBackup,
        RDMO,
        Wallix,
        /// <summary>
        /// Undefined and the lowercase undefined share the value 10.
        /// </summary>
        Undefined = undefined,
    }

    /// <summary>
    /// Which update releases the application offers.
    /// </summary>
    public enum AutoUpdateType
    {
        /// <summary>
        /// Numbered from Default (0) to ZAlwaysUpdate (11).
        /// </summary>
        Default,
        MajorOnly,
        All,
        Beta,
        OnceAMonth,
        AutoDownload,
        AutoDownloadAndInstall,
        StableReleaseOnly,
        DailyBetaReleaseOnly,
        NotificationOnly,
        DownloadAndInstall,
        ZAlwaysUpdate,
    }
}
