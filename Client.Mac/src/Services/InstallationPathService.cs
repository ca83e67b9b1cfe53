using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

// In the macOS namespace, not in Services, beside the other Kernel services of this program (its Kernel property
// has the same name).
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// Where the outside applications are: the installation paths the entry kinds declare (InstallationPathInfos of
    /// the session, credential and VPN kinds), each kept in the option its SettingName names, with the kind's default
    /// path after it; and the system's applications by name (each program's own piece: InstallationPathService.Mac.cs,
    /// 021's InstallationPathService.Gtk.cs).
    /// </summary>
    public partial class InstallationPathService : IInstallationPathService
    {
        public string ServiceName => "InstallationPathService";

        /// <summary>
        /// No caller in this version and no name in the tree (D6).
        /// </summary>
        public string SkypeApplicationName => throw new NotSupportedException();

        /// <summary>
        /// Whether the application's file is found; if not, and prompt is set, the user is told it isn't installed.
        /// </summary>
        public bool EnsureConfigured(string name, bool prompt = true)
        {
            if (!string.IsNullOrEmpty(GetPath(name, true, true, true)))
            {
                return true;
            }

            if (prompt)
            {
                Kernel.UIService.ShowErrorMessage(string.Format(MsgResources.UnableToFindTheXApplicationMakeSureItSInstalled, name));
            }

            return false;
        }

        /// <summary>
        /// The first of the application's paths (GetPaths); with select, the first that exists on disk. Null when none.
        /// </summary>
        public string GetPath(string name, bool fullPath, bool withDefault, bool select)
        {
            var info = Infos().FirstOrDefault(i => i.ApplicationName == name || i.Key == name);
            var paths = info == null ? [] : GetPaths(info, fullPath, withDefault);
            return select ? paths.FirstOrDefault(p => File.Exists(p) || Directory.Exists(p)) : paths.FirstOrDefault();
        }

        /// <summary>
        /// The path set in the options (the property SettingName names), then, with withDefault, the kind's default;
        /// with fullPath, a folder is completed with the application's file name.
        /// </summary>
        public string[] GetPaths(InstallationPathInfo installationPathInfo, bool fullPath, bool withDefault)
        {
            var paths = new List<string>();
            var setting = string.IsNullOrEmpty(installationPathInfo.SettingName) ? null : OptionManager.Options.GetType().GetProperty(installationPathInfo.SettingName);
            paths.Add(setting?.GetValue(OptionManager.Options) as string);
            if (withDefault)
            {
                paths.Add(installationPathInfo.DefaultPath);
            }

            return paths.Where(p => !string.IsNullOrEmpty(p))
                .Select(p => fullPath && !installationPathInfo.IsDirectory && !string.IsNullOrEmpty(installationPathInfo.FileName)
                             && !p.EndsWith(installationPathInfo.FileName, StringComparison.OrdinalIgnoreCase) ? Path.Combine(p, installationPathInfo.FileName) : p)
                .Distinct().ToArray();
        }

        private static IEnumerable<InstallationPathInfo> Infos()
            => Kernel.ConnectionTypeService.Descriptors.Cast<IConnectionTypeDescriptor>()
                .Concat(CredentialTypeManager.Descriptors)
                .Concat(Kernel.VPNService.Descriptors)
                .SelectMany(d => d.InstallationPathInfos ?? []);
    }
}
