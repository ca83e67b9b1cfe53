/*
 * Reports whether a given embedded container view is broadcasting by asking the static
 * TerminalBroadcastManager.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Client;

namespace Daldevel.RemoteDesktopManager.Services
{
	public class ClientTerminalBroadcastService : IClientTerminalBroadcastService
	{
		public ClientTerminalBroadcastService()
		{

		}


		public string ServiceName
		{
			get { return "ClientTerminalBroadcastService"; }
		}

		public bool IsBroadcasting(Daldevel.RemoteDesktopManager.Managers.IEmbeddedContainerView container)
		{
			return TerminalBroadcastManager.IsBroadcasting(container);
		}
	}
}
