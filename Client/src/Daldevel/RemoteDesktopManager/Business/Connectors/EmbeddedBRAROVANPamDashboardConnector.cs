/*
 * Opens an embedded dashboard view for a connection entry only after a server login and access
 * checks succeed. CreateFrame builds a dynamic server data source from the entry's host and
 * credentials, logs in, checks the license and dashboard support, then hands the data source's Pam
 * object to a dashboard manager that NewFrame wraps in the view. Each failure ends with null,
 * usually after a message, except a user cancellation, which is rethrown to the caller.
 */
using Client;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Properties;
using Client.ViewModels;
using Client.Views;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.DataSources.ADO.Models;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.Daldevel_Server.Models.PAM;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.WinAPI.Enums;
using System;
using System.Reflection;
using IEmbeddedView = Client.Interfaces.IEmbeddedView;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
  [Obfuscation]
  // just list all the types that are handled by this connector
  [ConnectorForConnectionTypeDescriptor(typeof(BRAROVANPamDashboardConnectionTypeDescriptor), true)]
  [ConnectorForConnectionTypeDescriptor(typeof(BRAROVANPamDashboardConnectionTypeDescriptor), false)]
  public class EmbeddedBRAROVANPamDashboardConnector : EmbeddedConnector
  {
    public EmbeddedBRAROVANPamDashboardConnector(ConnectionEngine engine)
      : base(engine)
    {

    }

    protected override IEmbeddedView CreateFrame(ConnectionEngine engine, EmbeddedConnectionResult result)
    {
      // Without a connection entry there is no host or credentials to log in with, so no view is
      // made.
      if (result.Connection == null)
        return null;
      // The username prompt is forced whenever the entry stores no username.
      var dataSource = new RDMSConnectionDataSource()
      {
        Server = result.Connection.BrarovanPamDashboard.Host,
        UserName = result.Connection.BrarovanPamDashboard.Username,
        AlwaysAskUsername = string.IsNullOrEmpty(result.Connection.BrarovanPamDashboard.Username),
        UseWindowsAuthentication = result.Connection.BrarovanPamDashboard.UseWindowsAuthenticaiton,
        IsDynamicInstance = true,
      };

      try
      {
        // Any login result other than Success ends here with null and no message from this method.
        if (dataSource.Login(true) != ServerLoginResult.Success)
        {          
          return null;
        }

        var message = "";
        if (!LicenseManager.HasValidPAMLicense(dataSource.Engine, out message))
        {
          UIManager.ShowErrorMessage(message);
          // Throwing rather than returning null lets the catch below recognise and rethrow it, so
          // the user sees only the license message and not the generic connection error as well.
          throw new UserCancelConnectionException();
        }

        if (!dataSource.SupportPAMDashboard)
        {
          // Two cases: without PAM support the user lacks access, while PAM support without
          // dashboard support gets the message about a minimum server version.
          UIManager.ShowErrorMessage(!dataSource.SupportPAM ? Daldevel.RemoteDesktopManager.Properties.MsgResources.YouDoNotHaveAccessToThePamDashboard : String.Format(Daldevel.RemoteDesktopManager.Properties.MsgResources.ThisFeatureRequiresADaldevelServerVersionGreaterOrEqualThan, new Version(2022, 3, 0, 0)));
          return null;
        }
      }
      catch (Exception ex)
      {
        if (ErrorManager.IsException<UserCancelConnectionException>(ex))
          throw;

        // Other failures are logged at debug level and shown after the generic message with the
        // exception text, and no view is created.
        LogManager.LogDebug(ex);
        UIManager.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.UnableToConnectToDaldevelPasswordServer + "\r\n\r\n" + ex.Message);
        return null;
      }

      // Reached only when all checks have passed; the logged-in data source's Pam object backs the
      // dashboard.
      var dashboard = new PamDashboardManager(dataSource.Pam);
      return NewFrame(result, dashboard);
    }

    private static IEmbeddedView NewFrame(
      EmbeddedConnectionResult connectionResult,
      IPamDashboardManager dashboardManager)
    {
      return new EmbeddedBRAROVANPamDashboardView(connectionResult, dashboardManager);
    }
  }
}
