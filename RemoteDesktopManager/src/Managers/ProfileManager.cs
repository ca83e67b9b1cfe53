/*
 * Routes profiling and debug logging to Kernel.ProfileService: the enabled flags, a level check
 * and two LogDebug overloads. The first overload logs at ConsoleAndFile by default. The second
 * also passes an indentation flag and a force flag. Viewer can be replaced through its setter.
 */
using Core;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
	static class ProfileManager
	{
		internal static string CLEAR => Kernel.ProfileService.CLEAR;

		internal static bool IsEnabled => Kernel.ProfileService.IsEnabled;

		internal static bool IsRemoteEnabled => Kernel.ProfileService.IsRemoteEnabled;

		internal static IProfilingViewer? Viewer { get => Kernel.ProfileService.Viewer; set => Kernel.ProfileService.Viewer = value; }

		internal static bool IsProfilerLevel(ProfilerLevel level) => Kernel.ProfileService.IsProfilerLevel(level);

		internal static void LogDebug(string text, ProfilerLevel level = ProfilerLevel.ConsoleAndFile) => Kernel.ProfileService.LogDebug(text, level);

		internal static void LogDebug(string text, ProfilerLevel level, bool indentMessage, bool force = false) => Kernel.ProfileService.LogDebug(text, level, indentMessage, force);
	}
}
