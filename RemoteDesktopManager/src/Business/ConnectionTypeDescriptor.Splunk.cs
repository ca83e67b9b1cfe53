/*
 * Describes a browser-category connection type that runs only embedded and keeps its host
 * credentials in the connection's Splunk settings. Each getter and setter maps directly onto the
 * matching user name or password field there, so a getter returns what its setter last stored.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
  public class SplunkConnectionTypeDescriptor : ConnectionTypeDescriptor
  {
    public SplunkConnectionTypeDescriptor()
      : base(BusinessResources.ConnectionType_Splunk, ConnectionType.Splunk, SvgNames.Splunk)
    {
      ConnectionCategory = ConnectionCategory.Browser;
      SupportEmbedded = true;
      SupportExternal = false;
      SupportConnectionOverrides = true;
      SupportCredentialRepository = true;
      SupportCredentials = true;
    }


    public override string[] Keywords => new string[] { "RMM" };

    /// <summary>
    /// The resolving mode is ignored; the stored password is returned unchanged.
    /// </summary>
    public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.WithMacro)
    {
      return connection.Splunk.Password;
    }

    public override string GetHostUserName(Connection connection)
    {
      return connection.Splunk.UserName;
    }

    public override bool SetHostPassword(Connection connection, string password)
    {
      // Stores any value, null included, then reports success.
      connection.Splunk.Password = password;
      return true;
    }

    public override void SetHostUserName(Connection connection, string userName)
    {
      connection.Splunk.UserName = userName;
    }
  }
}
