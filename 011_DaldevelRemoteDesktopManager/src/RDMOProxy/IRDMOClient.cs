namespace Daldevel.RemoteDesktopManager.RDMOProxy;

using Cloud.ApiWrapper;

/// <summary>
/// Cloud client holding the login state and its web client.
/// </summary>
public interface IRDMOClient
{
    bool IsLogged { get; set; }

    CloudWebClient WebClient { get; }

    Business.RDMODriveDataSourceInfo[] GetDriveDataSources();
}
