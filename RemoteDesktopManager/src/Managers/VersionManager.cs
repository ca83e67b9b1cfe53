/*
 * Compares the client version with the version reported by the current UI data source's server to
 * detect a mismatch and to decide whether that mismatch forces read-only mode.
 */
using System;

using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers;

public static class VersionManager
{
    /// <summary>
    /// For a server data source, returns true when the server is older by major version, or by
    /// minor version within the same major. A missing version also counts as a mismatch, and other
    /// data sources never do.
    /// </summary>
    public static bool MajorVersionMismatch(Version rdmVersion)
    {
        if (rdmVersion == null)
        {
            return true;
        }

        if (DataSourceManager.CurrentUIDataSource is RDMSConnectionDataSource source)
        {
            var serverVersion = source.ServerInfo?.Version;
            if (string.IsNullOrEmpty(serverVersion))
            {
                return true;
            }

            // Throws if the reported string cannot be parsed as a version.
            var versionInfo = new Version(serverVersion);
            return versionInfo.Major < rdmVersion.Major || (versionInfo.Major == rdmVersion.Major && versionInfo.Minor < rdmVersion.Minor);
        }

        return false;
    }

    /// <summary>
    /// Unlike MajorVersionMismatch, an unrecognized data source type leaves serverVersion null and
    /// so returns true.
    /// </summary>
    public static bool IsReadOnlyFromMajorVersionMismatch(Version rdmVersion)
    {
        if (rdmVersion == null)
        {
            return true;
        }

        var dataSource = DataSourceManager.CurrentUIDataSource;
        Version serverVersion = null;
        switch (dataSource)
        {
            case RDMSConnectionDataSource source:
                {
                    var version = source.ServerInfo?.Version;
                    if (string.IsNullOrEmpty(version))
                    {
                        return true;
                    }

                    serverVersion = new Version(version);
                }
                break;

            case HubConnectionDataSource:
                {
                    serverVersion = DaldevelHubDataSourceManager.GetVersion(dataSource.ID);
                }
                break;

            case HubPersonalConnectionDataSource:
                {
                    serverVersion = DaldevelHubPersonalLegacyDataSourceManager.ServerVersion;
                }
                break;
        }

        if (serverVersion == null)
        {
            return true;
        }

        // Beta clients become read-only only when the server is newer; other clients need exactly
        // equal major and minor versions. For example, server 5.2 with client 5.1 is read-only
        // either way, while server 5.0 with client 5.1 is read-only only for a non-beta client.
        if (RegistrationManager.IsBeta)
        {
            return serverVersion.Major > rdmVersion.Major || (serverVersion.Major == rdmVersion.Major && serverVersion.Minor > rdmVersion.Minor);
        }

        return serverVersion.Major != rdmVersion.Major || serverVersion.Minor != rdmVersion.Minor;
    }
}
