/*
 * Client side of a jump session, which sends string data over a named virtual channel.
 */
namespace Daldevel.RemoteDesktopManager.Business
{

    public interface IJumpClient
    {
        void SendOnVirtualChannel(string channelName, string data);
    }
}
