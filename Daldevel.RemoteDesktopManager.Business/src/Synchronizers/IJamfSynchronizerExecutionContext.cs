using Daldevel.RemoteDesktopManager.Business.Jamf;

namespace Daldevel.RemoteDesktopManager.Business.Synchronizers
{
    /// <summary>
    /// Host services the Jamf synchronizer uses: those of every synchronizer and the Jamf API client's.
    /// </summary>
    public interface IJamfSynchronizerExecutionContext : ISynchronizerExecutionContext, IJamfApiClientExecutionContext
    {
    }
}
