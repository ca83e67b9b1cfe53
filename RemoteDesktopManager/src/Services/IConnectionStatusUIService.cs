/*
 * Declares one status check for a connection; automaticCheckOutPossible defaults to true when
 * omitted.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IConnectionStatusUIService : IService
    {
    	bool ProcessStatus(Connection connection, bool automaticCheckOutPossible = true);
    }
}
