using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
	/// <summary>
	/// Gateway to the installation path service: where the external applications the entries start are installed.
	/// </summary>
	internal static class InstallationPathManager
	{
		internal static bool EnsureConfigured(string name, bool prompt = true) => Kernel.InstallationPathService.EnsureConfigured(name, prompt);

		internal static string[] GetPaths(InstallationPathInfo installationPathInfo, bool fullPath, bool withDefault) => Kernel.InstallationPathService.GetPaths(installationPathInfo, fullPath, withDefault);
	}
}
