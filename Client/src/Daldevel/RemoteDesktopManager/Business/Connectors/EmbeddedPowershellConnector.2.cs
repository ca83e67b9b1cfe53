/*
 * Creates an embedded PowerShell view for PowerShell and PowerShell remote console connections. It
 * resolves the path of the pwsh command, checks that the connection can run with it, builds
 * arguments and a command, and prepares pipes before the view is created.
 */
using Client;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Client.Views.Embedded;
using RemoteDesktopManager.AddOn;
using Services.Helpers;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(PowerShellConnectionTypeDescriptor), true)]
    [ConnectorForConnectionTypeDescriptor(typeof(PowerShellRemoteConsoleConnectionTypeDescriptor), true)]
    public class EmbeddedPowershellConnector : EmbeddedConnector
    {
        private const string Command = "pwsh";

        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            Connection connection = result.Connection;

            string commandPath = TerminalHelper.GetCommandPath(Command);

            // A failed check returns null before any arguments or pipes are prepared.
            if (!PowerShellConnector.CanRun( connection, commandPath, true))
                return null;

            ProcessArgumentBuilder argumentBuilder = PowerShellConnector.BuildArguments(connection);

            // BuildCommand has to run before SetupPipes, since the key and certificate paths it
            // passes out are the ones SetupPipes receives.
            string command = PowerShellConnector.BuildCommand(
                connection,
                argumentBuilder,
                out string publicKeyPath,
                out string privateKeyPath,
                out string certificatePath)
                .ToString();

            PowerShellConnector.SetupPipes(
                connection,
                publicKeyPath,
                privateKeyPath,
                certificatePath,
                command);

            // The view gets the argument text, not the command string that went to SetupPipes.
            return new EmbeddedPowershellView(result, argumentBuilder.ToString());
        }
    }
}
