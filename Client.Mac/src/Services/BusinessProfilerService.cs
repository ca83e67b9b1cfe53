/*
 * Forwards business-layer debug log calls, with their profiler level, to the static ProfileManager
 * through an explicit interface implementation.
 */
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
	public class BusinessProfilerService : IBusinessProfilerService
	{
		public BusinessProfilerService()
		{

		}

		void IBusinessProfilerService.LogDebug(string text, ProfilerLevel level)
		{
			ProfileManager.LogDebug(text, level);
		}
	}
}
