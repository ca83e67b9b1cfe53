/*
 * Adapts Wake-on-LAN magic packet sending to the remote command interface. Execute ignores the
 * connection context, passes the parameters to WakeOnLANManager.SendMagicPacket, and returns null
 * because there is no result.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteManagement.Commands
{
    public class WakeOnLANSendMagicPacketCommand : IRemoteCommand<object, Daldevel.RemoteDesktopManager.Managers.SendMagicPacketParameters>
    {
        public string Name => RemoteCommands.WakeOnLANSendMagicPacket;

        public object Execute(ConnectionContext context, Daldevel.RemoteDesktopManager.Managers.SendMagicPacketParameters parameters)
        {
            Daldevel.RemoteDesktopManager.Managers.WakeOnLANManager.SendMagicPacket(parameters);

            return null;
        }
    }
}
