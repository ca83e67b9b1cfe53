/*
 * Resolves credentials from a list of passwords stored on the connection itself. Execute first
 * narrows the list to entries the current user may use. It then picks one: a stored entry id if
 * set, or else a preset from a static event handler, a per-user override, the user's choice in a
 * dialog, or the single entry when only one remains. The chosen entry's user, domain, password, a
 * joined description and optional one-time-password settings are copied to the resolver. Expired
 * entries, an empty list and a cancelled dialog all end in UserCancelConnectionException.
 */
using System;
using Daldevel.RemoteDesktopManager.Managers;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialPasswordListResolver : CredentialResolver
    {
        public CredentialPasswordListResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.ConnectionOpen)
        {
        }

        public delegate PasswordListItem OnGetPresetPasswordListItem(Guid connectionID, CredentialsConnection credentialConnection);
        /// <summary>
        /// Static hook shared by all instances: a subscriber can supply an entry for a connection
        /// id before any override or dialog is used. With no subscriber,
        /// DoGetPresetPasswordListItem returns null.
        /// </summary>
        public static event OnGetPresetPasswordListItem GetPresetPasswordListItem;

        public override bool Execute(Connection credConnection, Connection owner,
            CredentialRepositoryDestination destination, ConnectionEngine engine,
            CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
        {
            // Cancel exceptions pass through the catch; any other failure shows a generic error,
            // is logged and makes Execute return false.
            try
            {
                if (CredentialResolveMode == CredentialResolveMode.None)
                    return false;

                base.Execute(credConnection, owner, destination, engine, resolveParameters);

                // The engine argument is replaced by the one resolved for this connection, so the
                // admin and user checks below use that engine.
                engine = EngineCurrencyManager.EngineOrDefault(credConnection);
                var credentialConnection = credConnection.Credentials;

                // A null list starts as empty. Admins or vault owners get the raw PasswordList
                // unfiltered, which can be null, and the null check below covers that case.
                var availablePasswords = credConnection.Credentials.PasswordList ?? Array.Empty<PasswordListItem>();
                if (engine.IsAdminOrVaultOwner)
                {
                    availablePasswords = credentialConnection.PasswordList;
                }
                else
                {
                    //If it's not an admin user, we will only keep password with roles set to this user.
                    //There might scenario where data entity have user set with roles
                    ContextSubDataSource context = ConnectionManager.DataSource.Context;
                    // An entry with no roles is kept for everyone; otherwise UserHasRole must
                    // accept the current user for the entry's roles. For example, entries with
                    // roles [] and [Admins] leave only the first for a user who is refused for
                    // Admins.
                    availablePasswords = availablePasswords.Where(x =>
                            (x.Roles == null || x.Roles.Length == 0) ||
                            context.Role.UserHasRole(x.Roles, context.UserInfoID, engine.Context.User.CurrentLoggedUserName))
                        .ToArray();
                }

                if (availablePasswords == null || !availablePasswords.Any())
                {
                    LogManager.LogDebug("No passwords found");
                    UIService.ShowErrorMessage(MsgResources.NoPasswordsWereFoundPleaseVerifyYourSettings, false);
                    throw new UserCancelConnectionException();
                }

                // Only ConnectionOpen mode goes on to select an entry; any other mode stops here,
                // after the empty-list check.
                if (this.CredentialResolveMode != CredentialResolveMode.ConnectionOpen)
                    return false;

                PasswordListItem selectedPasswordListEntry;
                // With no stored entry id, the order is: preset event, then per-user override id,
                // then the dialog when more than one entry is left, else the single entry.
                if (string.IsNullOrEmpty(credentialConnection.PasswordListItemId))
                {
                    selectedPasswordListEntry = DoGetPresetPasswordListItem(credConnection.ID, credentialConnection);
                    var connetionOverride = this.CurrentResolverEngine.Context.UserOverride.GetConnectionOverride(owner, OverrideMode.Connection);

                    // The override is used only when the user has a credentials override for the
                    // owner, that override carries an entry id, and the owner allows user-specific
                    // settings.
                    if (selectedPasswordListEntry == null &&
                        ConnectionOverrideManager.HasCredentialsOverride(owner, engine.Context, OverrideMode.Connection) &&
                        connetionOverride != null &&
                        !string.IsNullOrEmpty(connetionOverride.CredentialDynamicValue) &&
                        !owner.DisableUserSpecificSettings)
                    {
                        selectedPasswordListEntry = availablePasswords.FirstOrDefault(x => x.Id == connetionOverride.CredentialDynamicValue);
                    }

                    // Example: three entries and no preset or override show the dialog; a single
                    // entry is taken directly with no prompt.
                    if (selectedPasswordListEntry == null && availablePasswords.Length != 1)
                    {
                        var result = UIService.ShowSelectPasswordListEntry(availablePasswords, owner ?? credConnection, credConnection);

                        if (result.Canceled)
                            throw new UserCancelConnectionException();

                        selectedPasswordListEntry = result.Result;
                    }
                    else if (selectedPasswordListEntry == null)
                        selectedPasswordListEntry = availablePasswords.First();
                }
                else
                {
                    // A stored id that matches no visible entry, such as one removed by the role
                    // filter, yields null and cancels below.
                    selectedPasswordListEntry =
                        availablePasswords.FirstOrDefault(x => x.Id == credentialConnection.PasswordListItemId);
                }

                if (selectedPasswordListEntry == null)
                    throw new UserCancelConnectionException();

                // Expiry is checked against local time, and only when the entry's Expire flag is
                // set.
                if (selectedPasswordListEntry.Expire &&
                    DateTime.Now > selectedPasswordListEntry.ExpirationDateTime)
                {
                    UIService.ShowWarningMessage(MsgResources.ThisEntryIsExpired);
                    throw new UserCancelConnectionException();
                }

                UserName = selectedPasswordListEntry.User;
                Domain = selectedPasswordListEntry.Domain;
                Password = selectedPasswordListEntry.Password;
                // Joins the non-empty host, user and description with " - ". For example, host
                // "srv01", an empty user and description "prod" give "srv01 - prod".
                var builderDescription = new[] { selectedPasswordListEntry.Host, selectedPasswordListEntry.User, selectedPasswordListEntry.Description };
                Description = string.Join(" - ", builderDescription.Where(x =>!string.IsNullOrEmpty(x)));

                // OTP settings are copied only when the entry has a key.
                if (!string.IsNullOrEmpty(selectedPasswordListEntry.OTPKey))
                {
                    OTPInfo = new OTPInfo()
                    {
                        Key = selectedPasswordListEntry.OTPKey,
                        CodeSize = selectedPasswordListEntry.OTPCodeSize,
                        HashAlgorithm = selectedPasswordListEntry.OTPHashAlgorithm,
                        QRCodeAccountName = selectedPasswordListEntry.OTPQRCodeAccountName,
                        QRCodeApplicationName = selectedPasswordListEntry.OTPQRCodeApplicationName,
                        TimeStep = selectedPasswordListEntry.OTPTimeStep
                    };
                }

                return true;
            }
            catch (Exception ex)
            {
                if (ErrorManager.IsException<UserCancelConnectionException>(ex))
                    throw;

                ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog);
                LogManager.LogSilentErrorWithoutErrorHandling(ex);
                return false;
            }
        }

        /// <summary>
        /// Always reports a prompt, whatever the connection's settings.
        /// </summary>
        public override bool HasPromptForCredentials(Connection connection)
        {
            return true;
        }

        /// <summary>
        /// The override value is the list entry id itself, stored as-is; Execute then looks it up
        /// directly instead of running the preset, override or dialog steps.
        /// </summary>
        public override bool InjectDynamicValue(Connection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            if (owner == null || credentialConnection == null || !CredentialTypeManager.SupportCredentialDynamicValue(credentialConnection))
                return false;

            var credentialDynamicValue = GetCredentialDynamicValue(owner, destination);
            if (string.IsNullOrEmpty(credentialDynamicValue))
                return false;

            //This function only has to deal with its own connection, other types are implemented in their dedicated Credential Resolver.
            credentialConnection.Credentials.PasswordListItemId = credentialDynamicValue;
            return true;
        }

        protected static PasswordListItem DoGetPresetPasswordListItem(Guid connectionID, CredentialsConnection credentialconnection)
        {
            return GetPresetPasswordListItem?.Invoke(connectionID, credentialconnection);
        }
    }
}
