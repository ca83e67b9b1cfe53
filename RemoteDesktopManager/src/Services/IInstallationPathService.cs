/*
 * Finds the install paths of external applications. Each lookup has flags for full paths, defaults
 * and selection, and EnsureConfigured can prompt by default.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
	public interface IInstallationPathService : IService
	{
		string SkypeApplicationName { get; }

		bool EnsureConfigured(string name, bool prompt = true);

		string GetFullPathForApplication(string applicationName);

		string GetPath(string name, bool fullPath, bool withDefault, bool select);

		string[] GetPaths(InstallationPathInfo installationPathInfo, bool fullPath, bool withDefault);
	}
}
