using Client.Windows.TwoFactorAuthentication;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The two-factor service's Linux piece (the shared part is the macOS program's TwoFactorService.cs): the GTK
    /// configuration window.
    /// </summary>
    public partial class TwoFactorService
    {
        /// <summary>
        /// The data source's two-factor settings in the configuration window, in data source mode; closed with its
        /// Close button (its OK), the settings are the data source's and the data sources are saved with the
        /// sensitive options, where they are kept.
        /// </summary>
        public void EditDataSourceMFA(BaseConnectionDataSource dataSource)
        {
            if (dataSource == null)
            {
                return;
            }

            using var window = new TwoFactorConfigurationWindow(dataSource, dataSource.TwoFactorInfo);
            if (window.Run() == (int)Gtk.ResponseType.Close)
            {
                dataSource.TwoFactorInfo = window.Info;
                Kernel.OptionService.SaveOptionsSensitive();
            }
        }
    }
}
