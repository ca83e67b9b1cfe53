/*
 * Contract for the PAM dashboard's access to a PAM data source. It covers login state and the
 * login and logout calls, the current user, and checkout handling through a PamCheckoutManager. It
 * also covers lookups of accounts, team folders, gateways, passwords, certificates, one-time codes
 * and brokering data by Guid.
 */
namespace Daldevel.RemoteDesktopManager.Managers;

using Daldevel.RemoteDesktopManager.Business;
using System;
using System.Security;
using Business;
using Business.DataSources;
using Business.Entities;
using PamDashboard;

public interface IPamDashboardManager
{
    PamCheckoutManager Checkout { get; }

    PamSubDataSource DataSource { get; }

    bool IsConnectUsingGatewayAvailable { get; }

    bool IsLogged { get; }

    bool IsLoginRequired { get; }

    UserEntity User { get; }

    DataSourceSettings GetDataSourceSettings();

    DaldevelGateway[] GetDaldevelGateways();

    OtpResult GetOTPInfo(Guid id);

    PamCredentialForBrokering GetPamAccountBrokering(Guid id);

    PamCertificateInfo GetPamCertificate(Guid id);

    SecureString GetPamPassword(Guid id);

    /// <summary>
    /// The folder id is nullable, so an account can be requested without one.
    /// </summary>
    IPamAccountViewModel GetPrivilegedAccount(Guid id, Guid? forlderId);

    PamPagedResult<IPamAccountViewModel> GetPrivilegedAccounts(PamAccountQueryParameters parameters);

    PamPagedResult<PamTeamFolderViewModel> GetTeamFolders(PamTeamFolderQueryParameters parameters);

    void Login();

    void Logout();
}
