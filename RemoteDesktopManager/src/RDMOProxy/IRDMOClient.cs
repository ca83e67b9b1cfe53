namespace Daldevel.RemoteDesktopManager.RDMOProxy;

using Cloud.ApiWrapper;

/// <summary>
/// Cloud client holding the login state and its web client.
/// </summary>
public interface IRDMOClient
{
    /// <summary>
    /// The e-mail of the account last signed in.
    /// </summary>
    string Email { get; }

    bool IsLogged { get; set; }

    CloudWebClient WebClient { get; }

    Business.RDMODriveDataSourceInfo[] GetDriveDataSources();
}
