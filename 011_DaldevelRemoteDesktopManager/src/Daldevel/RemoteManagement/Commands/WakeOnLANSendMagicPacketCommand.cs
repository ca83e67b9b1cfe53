using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteManagement.Commands
{
    public class WakeOnLANSendMagicPacketCommand : IRemoteCommand<object, Daldevel.RemoteDesktopManager.Managers.WakeOnLANManager.SendMagicPacketParameters>
    {
        public string Name => RemoteCommands.WakeOnLANSendMagicPacket;

        /// <summary>
        /// Errors from SendMagicPacket propagate to the caller, and the result is always null.
        /// </summary>
        public object Execute(ConnectionContext context, Daldevel.RemoteDesktopManager.Managers.WakeOnLANManager.SendMagicPacketParameters parameters)
        {
            Daldevel.RemoteDesktopManager.Managers.WakeOnLANManager.SendMagicPacket(parameters);

            return null;
        }
    }
}
