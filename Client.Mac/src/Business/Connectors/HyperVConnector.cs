using Daldevel.RemoteDesktopManager.Business.Connectors.Results;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    /// <summary>
    /// Hyper-V's main connection is only be used for storing parameters. There is no actual connection behind it. See HyperVConsoleConnector for actual connection routine
    /// </summary>
    public class HyperVConnector : BaseConnector
    {
        /// <summary>
        /// Connect always returns null, so callers must treat a null result as no session.
        /// </summary>
        public HyperVConnector()
        {
        }

        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            return null;
        }
    }
}
