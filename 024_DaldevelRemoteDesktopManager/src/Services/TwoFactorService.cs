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
    /// with a constructor taking nothing) and the data source's two-factor check through the method it is set to.
    /// </summary>
    public class TwoFactorService : ITwoFactorService
    {
        private BaseTwoFactorDescriptor[] descriptors;

        public string ServiceName => "TwoFactorService";

        public BaseTwoFactorDescriptor[] Descriptors => descriptors ??= DescriptorLoader.CreateAll<BaseTwoFactorDescriptor>();

        public BaseTwoFactorDescriptor Find(TwoFactorAuthenticationType authenticationType)
            => Descriptors.FirstOrDefault(d => d.AuthenticationType == authenticationType);

        public BaseTwoFactorDescriptor FindByName(string name)
            => Descriptors.FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// The data source's two-factor settings in the configuration sheet, as its settings page opens it (data
        /// source mode, the data source's own kind of model: the sheet's own Save changes its settings in place); once
        /// closed, the data sources are saved with the sensitive options, where they are kept.
        /// </summary>
        public void EditDataSourceMFA(BaseConnectionDataSource dataSource)
        {
            var type = dataSource?.GetType();
            var modelType = type == null ? null : typeof(Client.Scaffolds.IConnectionDataSourceModel).Assembly.GetTypes().FirstOrDefault(t =>
                typeof(Client.Scaffolds.IConnectionDataSourceModel).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(new[] { type }) != null);
            if (modelType == null)
            {
                return;
            }

            var controller = new TwoFactorConfigurationViewController(SecurityManager.DefaultManager, TwoFactorAuthenticationType.None);
            controller.InitializeDataSourceMode((Client.Scaffolds.IConnectionDataSourceModel)modelType.GetConstructor(new[] { type }).Invoke(new object[] { dataSource }));
            controller.RunSheetForController();
            Kernel.OptionService.SaveOptionsSensitive();
        }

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
