using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
	public interface IClientTerminalBroadcastService : IService
	{
		bool IsBroadcasting(IEmbeddedContainerView container);
	}
}
