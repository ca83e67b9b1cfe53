using System.Linq;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Hub.Interoperability.Common;

namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The two-factor service's macOS piece: the configuration sheet.
    /// </summary>
    public partial class TwoFactorService
    {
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
    }
}
