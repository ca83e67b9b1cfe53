/*
 * Runs a command-line session tool by passing the tool connection straight to the command-line
 * connector after the base bookkeeping. The started process is wrapped in the result, or null is
 * returned when the connector gives none.
 */
using Daldevel.RemoteDesktopManager.AddOn;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CommandLineSessionToolRunner : BaseSessionToolRunner
    {
        public override ToolExecuteResult Execute(Connection sessionToolConnection, Connection session, Managers.ConnectionEngine engine = null)
        {
            base.Execute(sessionToolConnection, session, engine);
            var result = Kernel.ConnectorFactory.ConnectorForConnectionTypeDescriptor(new CommandLineConnectionTypeDescriptor()).Connect(sessionToolConnection);

            if (result == null)
                return null;

            return new ToolExecuteResult(result.Process);
        }
    }
}
