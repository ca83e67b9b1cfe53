/*
 * Resolves credentials from a PasswordBox account store, with the descriptor marked deprecated.
 * The descriptor lets the user browse for an entry, whose Id becomes a dynamic value, and picks a
 * resolver by mode: Web mode goes to the inherited web form filler path, other modes to
 * CredentialPasswordBoxResolver. That resolver initializes the shared Kernel.PasswordBoxService
 * with the credential connection, loads the account list, chooses an entry either by prompting or
 * by the stored UUID, and copies its username and password into the resolver. InjectDynamicValue
 * writes a browsed Id into the connection so that a later Execute uses it without prompting.
 */
using System;
using System.Collections.Generic;
using Daldevel.PasswordBoxManagement;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class PasswordBoxCredentialResolverConnectionTypeDescriptor : WebFormFillerCredentialResolverConnectionTypeDescriptor
    {
        public PasswordBoxCredentialResolverConnectionTypeDescriptor() : base(BusinessResources.CredentialResolverConnectionType_PasswordBox, CredentialResolverConnectionType.PasswordBox, 
            ImageResources.CredentialPasswordBoxSmall, ImageResources.CredentialPasswordBoxLarge)
        {
            IsDeprecated = true;
        }

        /// <summary>
        /// Initialization must succeed before the service can show its entry picker; an
        /// uninitialized service or an empty pick both give a false result, and a pick gives the
        /// account's Id as the value and its Name as the description.
        /// </summary>
        public override CredentialDynamicParameterBrowseResult BrowseDynamicValue(Connection connection, Connection credentials, string credentialDynamicValue, string credentialDynamicDescription)
        {
            Kernel.PasswordBoxService.Init(credentials.Credentials);
            if (!Kernel.PasswordBoxService.IsInitialized)
            {
                return new CredentialDynamicParameterBrowseResult(false);
            }

            var account = Kernel.PasswordBoxService.SelectPasswordBoxEntry(credentials.Credentials);

            if (account != null)
            {
                return new CredentialDynamicParameterBrowseResult(true, account.Id, account.Name);
            }

            return new CredentialDynamicParameterBrowseResult(false);
        }

        public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
        {
            if (credentialsConnection.PasswordBoxMode == PasswordBoxModeType.Web)
            {
                return base.CreateResolver(credentialsConnection);
            }

            return new CredentialPasswordBoxResolver(credentialsConnection);
        }

        /// <summary>
        /// Dynamic values apply only when the connection's own credentials are PasswordBox with
        /// always-prompt enabled; any other credential type returns false.
        /// </summary>
        public override bool SupportCredentialDynamicValue(Connection connection)
        {
            if (connection.Credentials.CredentialType == CredentialResolverConnectionType.PasswordBox)
            {
                return connection.Credentials.PasswordBoxAlwaysPromptWithList;
            }

            return false;
        }
    }

    public class CredentialPasswordBoxResolver : CredentialResolver
    {
        public CredentialPasswordBoxResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.Resolve)
        {
            
        }

        public override bool Execute(CredentialsConnection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            try
            {
                Kernel.PasswordBoxService.Init(credentialConnection);

                // The list stays null if the service did not initialize, so both a failed Init and
                // a null list from AccountList end in the same logged failure.
                IEnumerable<Account> accountList = null;
                if (Kernel.PasswordBoxService.IsInitialized)
                {
                    accountList = Kernel.PasswordBoxService.AccountList();
                }

                if (accountList == null)
                {
                    Kernel.LogService.LogSilentError("Passwordbox accounts not loaded");
                    return false;
                }

                string uuid;
                // With prompting on, the list picker is preselected by the stored account name and
                // a cancel aborts; otherwise the stored UUID is used directly.
                if (credentialConnection.PasswordBoxAlwaysPromptWithList)
                {
                    var selected = Kernel.UIService.ShowSelectPasswordBoxEntry(accountList, credentialConnection.PasswordBoxAccountName);
                    if (selected.Canceled)
                    {
                        return false;
                    }

                    uuid = selected.UuId;
                }
                else
                {
                    uuid = credentialConnection.PasswordBoxUuid;
                }

                Account account;
                // A UUID no longer found in the store is logged and reported to the user as a
                // possibly deleted entry.
                if (!Kernel.PasswordBoxService.TryGetItem(uuid, out account))
                {
                    Kernel.LogService.LogSilentError("Passwordbox account retrieve failure processing " + credentialConnection.PasswordBoxName);
                    Kernel.UIService.ShowMessage(MsgResources.UnableToLoadPasswordBoxEntryHasItBeenDeleted);
                    return false;
                }

                UserName = account.Username;
                Password = account.Password;

                return true;
            }
            catch (Exception ex)
            {
                // Any exception is shown as a generic error and logged, then falls through to
                // return false.
                Kernel.UIService.ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog, false);
                Kernel.LogService.LogSilentError(ex);
            }

            return false;
        }

        public override void InjectDynamicValue(CredentialsConnection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            var credentialDynamicValue = GetCredentialDynamicValue(owner, destination);
            // Nothing changes when either connection is missing or no dynamic value is stored for
            // this owner and destination.
            if (owner == null || credentialConnection == null || string.IsNullOrEmpty(credentialDynamicValue))
            {
                return;
            }

            // Turning prompting off makes Execute take this UUID instead of showing the list.
            credentialConnection.PasswordBoxUuid = credentialDynamicValue;
            credentialConnection.PasswordBoxAlwaysPromptWithList = false;
        }
    }
}
