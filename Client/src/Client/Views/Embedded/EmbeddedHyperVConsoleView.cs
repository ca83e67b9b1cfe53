using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;

namespace Client.Views.Embedded
{
    /// <summary>
    /// The console of a Hyper-V virtual machine in a tab: an RDP session to the host's virtual machine connection
    /// (VMConnect, port 2179) with the machine's ID as its pre-connection blob, as the Hyper-V entry's page sets up
    /// a Hyper-V RDP entry (the host, the machine ID and the entry's credentials).
    /// </summary>
    public class EmbeddedHyperVConsoleView : EmbeddedRDPView
    {
        public EmbeddedHyperVConsoleView(EmbeddedConnectionResult result) : base(result)
        {
        }

        public override bool Setup(Connection connection, OpenConnectionMode mode)
        {
            connection.RDP.RDPType = RDPType.HyperV;
            connection.RDP.HyperVInstanceID = connection.HyperV.MachineID;
            connection.Host = connection.HyperV.Host;
            connection.RDP.UserName = connection.HyperV.UserName;
            connection.RDP.Domain = connection.HyperV.Domain;
            connection.RDP.Password = connection.HyperV.Password;
            return base.Setup(connection, mode);
        }
    }
}
