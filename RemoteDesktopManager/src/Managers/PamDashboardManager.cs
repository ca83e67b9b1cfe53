/*
 * Serves the PAM dashboard for one PAM sub data source. Almost every query is passed straight to
 * that data source, or to its parent for settings and gateways. It also decides whether connecting
 * through a gateway is allowed. The base class reports a session that is always logged in.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using System.Linq;
using System.Security;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class PamDashboardManager : IPamDashboardManager
    {
        public PamDashboardManager(PamSubDataSource dataSource)
        {
            // The checkout manager is built from the same data source, so checkouts and queries
            // work on the same PAM source.
            Checkout = new Managers.PamDashboard.PamCheckoutManager(dataSource);
            DataSource = dataSource;
        }

        public Managers.PamDashboard.PamCheckoutManager Checkout { get; }
        public PamSubDataSource DataSource
        {
            get;
        }

        /// <summary>
        /// True only when the current engine data source and the PAM parent are of the same kind,
        /// RDMS or Hub. The gateway must be supported, and the server and user name must match; any
        /// other combination gives false.
        /// </summary>
        public bool IsConnectUsingGatewayAvailable
        {
            get
            {
                if (EngineCurrencyManager.DataSourceEngine.DataSource is RDMSConnectionDataSource rdmDataSource
                    && DataSource.Parent is RDMSConnectionDataSource rdmPamDataSource)
                {
                    return rdmDataSource.DaldevelGateway.IsSupported
                        && rdmDataSource.Server == rdmPamDataSource.Server
                        && rdmDataSource.LoggedUserName == rdmPamDataSource.LoggedUserName;
                }

                if (EngineCurrencyManager.DataSourceEngine.DataSource is HubConnectionDataSource hubDataSource
                    && DataSource.Parent is HubConnectionDataSource hubPamDataSource)
                {
                    return hubDataSource.DaldevelGateway.IsSupported
                        && hubDataSource.Server == hubPamDataSource.Server
                        && hubDataSource.UserName == hubPamDataSource.UserName;
                }

                return false;
            }
        }

        /// <summary>
        /// The base class is always logged in and never asks for a login, and Login and Logout do
        /// nothing; subclasses can override all four.
        /// </summary>
        public virtual bool IsLogged => true;

        public virtual bool IsLoginRequired => false;

        public UserEntity User => DataSource.User;

        public DataSourceSettings GetDataSourceSettings()
        {
            return DataSource.Parent.GetDataSourceSettings();
        }

        /// <summary>
        /// Returns null when there is no parent or no gateway object on it.
        /// </summary>
        public DaldevelGateway[] GetDaldevelGateways()
        {
            return DataSource.Parent
                ?.DaldevelGateway
                ?.GetGateways()
                .ToArray();
        }

        public OtpResult GetOTPInfo(System.Guid id)
        {
            return DataSource.GetOTPInfo(id);
        }

        /// <summary>
        /// The id is passed as a string here, while several other lookups take the Guid itself.
        /// </summary>
        public PamCredentialForBrokering GetPamAccountBrokering(System.Guid id)
        {
            return DataSource.GetPamCredentialsForBrokeringById(id.ToString());
        }

        public PamCertificateInfo GetPamCertificate(System.Guid id)
        {
            return DataSource.GetPamCertificate(id);
        }

        /// <summary>
        /// The password is returned as a SecureString and is never turned into plain text here.
        /// </summary>
        public SecureString GetPamPassword(System.Guid id)
        {
            return DataSource.GetPamPassword(id.ToString());
        }

        public IPamAccountViewModel GetPrivilegedAccount(System.Guid id, System.Guid? folderId)
        {
            return DataSource.GetPamAccount(id, folderId);
        }

        public PamPagedResult<IPamAccountViewModel> GetPrivilegedAccounts(PamAccountQueryParameters parameters)
        {
            return DataSource.GetPrivilegedAccounts(parameters);
        }

        public PamPagedResult<PamTeamFolderViewModel> GetTeamFolders(PamTeamFolderQueryParameters parameters)
        {
            return DataSource.GetTeamFolders(parameters);
        }

        public virtual void Login()
        {
        }

        public virtual void Logout()
        {
        }
    }
}
