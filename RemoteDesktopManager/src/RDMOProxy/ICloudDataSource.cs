/*
 * Cloud-backed data source: server name, an authentication-required flag, login and logoff.
 */
namespace Daldevel.RemoteDesktopManager.RDMOProxy;

using Cloud.ApiWrapper;

public interface ICloudDataSource
{
    bool RequiresCloudAuthentication { get; }

    string Server { get; }

    void Login();

    void Logoff(bool resetCredentials = true, bool applicationClosing = false);
}
