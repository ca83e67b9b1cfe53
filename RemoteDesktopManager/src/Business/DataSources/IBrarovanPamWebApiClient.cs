/*
 * Declares the client calls for PAM work against a server: checking credentials out and in,
 * reading accounts, team folders, passwords, certificates and one-time codes, and fetching logs,
 * gateways and the brokering tree. CheckoutPamCredential creates a checkout. Checkouts are then
 * looked up or cancelled by checkout id, while credentials are checked in by their credential id.
 */
using System;
using System.Collections.Generic;
using System.Security;
using Daldevel.Server.ApiWrapper.Models.Gateway;

namespace Daldevel.RemoteDesktopManager.Business.DataSources;

using Gateway = Daldevel.Server.ApiWrapper.Models.Gateway.Gateway;

public interface IBrarovanPamWebApiClient
{
    PamSubDataSource PamDataSource { get; }

    /// <summary>
    /// Takes the checkout's own id, unlike CheckInPamCredential, which takes the credential id.
    /// </summary>
    PamCheckout CancelCheckoutRequest(Guid checkoutId);

    bool CheckInPamCredential(Guid pamCredentialId);

    PamCheckout CheckoutPamCredential(PamCheckout checkout);
    PamHeartbeatResult CheckPamCredentialSynchronizationStatus(Guid id);

    PamCheckout[] GetActivePendingPamCheckouts();

    PamCheckout[] GetActivePendingPamCheckoutsByFolderId(Guid folderId);

    List<IPamAccountViewModel> GetAllPrivilegedAccounts(PamAccountQueryParameters parameters);

    DataSourceSettings GetDataSourceSettings();

    Gateway[] GetDaldevelGateways();

    OtpResult GetOTPInfo(Guid credentialPamId);

    IPamAccountViewModel GetPamAccount(Guid id);

    BrokeringTreeItem GetPamBrokeringTree();

    PamCertificateInfo GetPamCertificate(Guid id);

    PamCheckout GetPamCheckoutById(Guid checkoutId);

    PamCheckout[] GetPamCheckoutForCredential(Guid pamAccountId);

    PamUserSummary[] GetPamCheckoutReviewers(Guid pamAccountId);

    PamCheckout[] GetPamCheckoutSummary(Guid? pamVaultId);

    PamEntryNextAction GetPamCredentialNextAction(Guid pamAccountId, bool isForGrantCheckout = false);

    /// <summary>
    /// Unlike most members here, identifies the credential by a string rather than a Guid, as
    /// GetPamPassword does.
    /// </summary>
    PamCredentialForBrokering GetPamCredentialsForBrokeringById(string credentialPamId);

    LogsWithCount GetPamLogs(LogQueryParams parameters, bool includeConnectionLogs = true);

    PamEntryNextAction GetPamNextAction(Guid connectionId);

    PamEntryNextAction GetPamNextActionWithoutConnection(Guid privilegedAccountId);

    /// <summary>
    /// Hands the password back as a SecureString rather than a plain string.
    /// </summary>
    SecureString GetPamPassword(string credentialPamId);

    PamPagedResult<IPamAccountViewModel> GetPrivilegedAccounts(PamAccountQueryParameters parameters);

    PamPagedResult<PamTeamFolderViewModel> GetTeamFolders(PamTeamFolderQueryParameters parameters);
    Entities.BaseResultEntity ResetPamCredentialPassword(Guid id);
}
