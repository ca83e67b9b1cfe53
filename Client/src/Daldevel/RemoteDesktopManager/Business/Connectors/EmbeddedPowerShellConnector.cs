/*
 * Runs a PowerShell session inside an embedded view for both the local and the remote console
 * connection types. CreateFrame resolves the shell executable's path and asks PowerShellConnector
 * whether the entry can run. It then builds the arguments and command and sets up pipes with the
 * password, credential and argument values before creating the view with the argument text.
 */
using Client;
using Client.Interfaces;
using Client.Views;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Services.Helpers;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
  [ConnectorForConnectionTypeDescriptor(typeof(PowerShellConnectionTypeDescriptor), true)]
  [ConnectorForConnectionTypeDescriptor(typeof(PowerShellRemoteConsoleConnectionTypeDescriptor), true)]
  public class EmbeddedPowershellConnector : EmbeddedConnector
  {
    /// <summary>
    /// Executable name that TerminalHelper.GetCommandPath resolves to a full path.
    /// </summary>
    private const string Command = "pwsh";

    public EmbeddedPowershellConnector(ConnectionEngine engine)
      : base(engine)
    {

    }

    protected override IEmbeddedView CreateFrame(ConnectionEngine engine, EmbeddedConnectionResult result)
    {
      var connection = result.Connection;
      var commandPath = TerminalHelper.GetCommandPath(Command);

      // When CanRun refuses, no pipes are prepared and no view opens.
      if (!PowerShellConnector.CanRun(engine, connection, commandPath))
        return null;

      var convert = PowerShellConnector.BuildArguments(connection);
      var connector = new PowerShellConnector(base.Engine);

      string pass, cred, arg;
      // BuildCommand also yields the password, credential and argument strings, and SetupPipes
      // needs those together with the command text, so it must come after BuildCommand and before
      // the view is returned.
      var cmd = connector.BuildCommand(connection,convert, out pass, out cred, out arg).ToString();
      PowerShellConnector.SetupPipes(connection, pass, cred, arg, cmd);
      return new EmbeddedPowershellView(result, convert.ToString());
    }
  }
}
