/*
 * Describes a file-storage connection type whose single identity, the LiveID in the connection's
 * SkyDrive settings, serves as both host user name and parameter. It runs built-in and embedded
 * but not external, and accepts credentials, including from a repository, without connection
 * overrides.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
  public class OneDriveExplorerConnectionTypeDescriptor : ConnectionTypeDescriptor
  {
    public OneDriveExplorerConnectionTypeDescriptor()
       : base(StaticResources.OneDrive, ConnectionType.OneDrive, SvgNames.OneDrive)
    {
      ConnectionCategory = ConnectionCategory.FileStorage;
      SupportConnectionOverrides = false;
      SupportEmbedded = true;
      SupportExternal = false;
      SupportBuiltIn = true;
      SupportCredentialRepository = true;
      SupportCredentials = true;
    }

    public override string GetHostUserName(Connection connection)
    {
      return connection.SkyDrive.LiveID;
    }

    public override string GetParameter(Connection connection)
    {
      return connection.SkyDrive.LiveID;
    }

    public override bool SetHostPassword(Connection connection, string password)
    {
      // Reports success but stores nothing, so the password is discarded.
      return true;
    }

    public override void SetHostUserName(Connection connection, string userName)
    {
      // An empty user name never clears a set LiveID: LiveID "a" with userName "" stays "a", while
      // an empty LiveID is overwritten.
      if (string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(connection.SkyDrive.LiveID))
      {
        return;
      }
      connection.SkyDrive.LiveID = userName;
    }
  }
}
