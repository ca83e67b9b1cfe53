using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.RemoteDesktopManager.Services;

// In the macOS namespace, not in Services, beside the other Kernel services of this program (its Kernel property
// has the same name).
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The two-factor methods Kernel hands out (every BaseTwoFactorDescriptor class of the core and of this program
    /// with a constructor taking nothing) and the data source's two-factor check through the method it is set to; the
    /// data source's settings are edited in each program's own window (TwoFactorService.Mac.cs, 021's TwoFactorService.Gtk.cs).
    /// </summary>
    public partial class TwoFactorService : ITwoFactorService
    {
        private BaseTwoFactorDescriptor[] descriptors;

        public string ServiceName => "TwoFactorService";

        public BaseTwoFactorDescriptor[] Descriptors => descriptors ??= DescriptorLoader.CreateAll<BaseTwoFactorDescriptor>();

        public BaseTwoFactorDescriptor Find(TwoFactorAuthenticationType authenticationType)
            => Descriptors.FirstOrDefault(d => d.AuthenticationType == authenticationType);

        public BaseTwoFactorDescriptor FindByName(string name)
            => Descriptors.FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// No two-factor method set passes; else the set method's own data source check decides (one without such a
        /// check, or unknown here, refuses).
        /// </summary>
        public bool ValidateDataSourceMode(TwoFactorInfo info, BaseConnectionDataSource dataSource)
        {
            if (info == null || info.AuthenticationType == TwoFactorAuthenticationType.None)
            {
                return true;
            }

            return Find(info.AuthenticationType)?.ValidateDataSourceMode(info) ?? false;
        }

        /// <summary>
        /// No caller in this version; the server checks its own two-factor methods and the tree shows no client check
        /// for them.
        /// </summary>
        public bool ValidateServerMode(TwoFactorInfo info) => throw new NotSupportedException();
    }
}
