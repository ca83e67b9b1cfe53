using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Stand-in for the jump host's side of the RDP virtual channel, through which a session run on a
    /// jump host sends its records back to the client that started it. That channel is opened through
    /// the Windows Terminal Services API, which this platform lacks: the message is written to the
    /// debug log instead.
    /// </summary>
    public static class VirtualChannelManager
    {
        public static void SendMessage(string channelName, JumpMessage message)
        {
            LogManager.LogDebug($"{channelName}: {SerializationManager.SaveObjectToString(message)}");
        }
    }
}
