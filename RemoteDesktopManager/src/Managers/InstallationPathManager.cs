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

		/// <summary>The paths of the application of that name, as the entry kinds declare it; none when no kind declares it.</summary>
		internal static string[] GetPaths(string name, bool fullPath, bool withDefault)
		{
			var installationPathInfo = ConnectionTypeManager.Descriptors.SelectMany(d => d.InstallationPathInfos).FirstOrDefault(i => i.ApplicationName == name || i.Key == name);
			return installationPathInfo == null ? Array.Empty<string>() : GetPaths(installationPathInfo, fullPath, withDefault);
		}
	}
}
