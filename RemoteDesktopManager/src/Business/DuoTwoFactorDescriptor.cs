using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Duo Security as a data source's second factor: configured through the Duo setup dialog for the user name
    /// it is initialized with.
    /// </summary>
    public class DuoTwoFactorDescriptor : BaseTwoFactorDescriptor
    {
        private TwoFactorUsageMode usageMode;

        public DuoTwoFactorDescriptor()
        {
            this.Name = BusinessResources.TwoFactorAuthenticationType_Duo;
            this.AuthenticationType = TwoFactorAuthenticationType.Duo;
        }

        /// <summary>
        /// The data source whose Duo settings a server-mode setup uses; null otherwise.
        /// </summary>
        public BaseConnectionDataSource DataSource { get; set; }

        public override bool SupportDataSourceMode => true;

        /// <summary>
        /// The Duo user name the setup starts from.
        /// </summary>
        public string UserName { get; private set; }

        /// <summary>
        /// Returns false without opening the setup dialog when info is null.
        /// </summary>
        public override bool Configure(TwoFactorInfo info)
        {
            if (info == null)
            {
                return false;
            }

            return UIService.ConfigureDuo(info, this.CanConfigureLater, this.usageMode);
        }

        public void Initialize(string userName)
        {
            this.UserName = userName;
        }

        public override void InitializeDataSourceMode(TwoFactorInfo info)
        {
            this.usageMode = TwoFactorUsageMode.DataSourceMode;
            info.AuthenticationType = TwoFactorAuthenticationType.Duo;
        }

        public override void InitializeServerMode(string userInfoID, TwoFactorInfo info)
        {
            this.usageMode = TwoFactorUsageMode.ServerMode;
            base.InitializeServerMode(userInfoID, info);
        }
    }
}
