/*
 * Two credential resolvers turn a connection's stored settings into a user name and password,
 * which they keep on the resolver. Each Execute returns false at once when the resolve mode is
 * None and otherwise runs the base Execute. It then either shows a selection list or looks up one
 * stored entry, and sets UserName and Password from the result. Cancelled dialogs surface as
 * UserCancelConnectionException, while other errors are logged and become a false return.
 * InjectDynamicValue writes a per-owner key into the credential settings and switches off list
 * prompting, so a later Execute takes the stored-entry path.
 */
using System;
using System.Security;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using PasswordManagerAccess.Kaspersky;

// ReSharper disable once CheckNamespace
namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Resolves credentials from an IT Portal account, either picked from a list or named by the
    /// stored account ID.
    /// </summary>
    public class CredentialITPortalResolver : CredentialResolver
    {
        /// <summary>
        /// The resolver starts in UserInteraction mode, so dialogs are allowed unless the mode is
        /// changed later.
        /// </summary>
        public CredentialITPortalResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.UserInteraction)
        {

        }

        /// <summary>
        /// A null argument is ignored. Otherwise both prompt flags are cleared, so Execute will go
        /// to the stored-account branch.
        /// </summary>
        public override void ClearPromptParameters(CredentialsConnection credentialConnection)
        {
            if (credentialConnection == null)
            {
                return;
            }

            credentialConnection.PromptForCredential = false;
            credentialConnection.ITPortalAlwaysPromptPasswordWithList = false;
        }


        /// <summary>
        /// Returns true only after UserName and Password are set. User cancellation propagates as
        /// an exception, and any other failure returns false.
        /// </summary>
        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, ConnectionEngine engine, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
        {
            try
            {
                if (CredentialResolveMode == CredentialResolveMode.None)
                {
                    return false;
                }

                // The base resolver runs first, before this resolver reads the connection's
                // credential settings.
                base.Execute(credConnection, owner, destination, engine, resolveParameters);

                var credentialsConnection = credConnection.Credentials;

                // With the list option on, the user picks an entry, and that entry is then passed
                // to the manager to be filled.
                if (credentialsConnection.ITPortalAlwaysPromptPasswordWithList)
                {
                    var result = Kernel.UIService.ShowSelectITPortalEntry(credentialsConnection.ITPortalApiKey, credentialsConnection.ITPortalHost);
                    if (result.Canceled)
                    {
                        throw new UserCancelConnectionException();
                    }

                    var selected = result.ITPortalCredential;
                    // After a successful call, the user name and password are read from the same
                    // object that was passed in.
                    var success = ITPortalManager.GetCredentials(credentialsConnection.ITPortalApiKey, selected);
                    if (!success)
                    {
                        throw new UserCancelConnectionException();
                    }

                    UserName = selected.Username;
                    Password = selected.Password;
                }
                else
                {
                    // Without the list, an entry is built from the stored host, account ID and
                    // account name. Its remaining three fields start empty and are filled by the
                    // lookup.
                    var selected = new ITPortalCredential(credentialsConnection.ITPortalHost, credentialsConnection.ITPortalAccountID, credentialsConnection.ITPortalAccountName, string.Empty, string.Empty, string.Empty);
                    var success = ITPortalManager.GetCredentials(credentialsConnection.ITPortalApiKey, selected);
                    if (!success)
                    {
                        throw new UserCancelConnectionException();
                    }

                    UserName = selected.Username;
                    Password = selected.Password;
                }

                return true;
            }
            catch (Exception ex)
            {
                // A cancellation is rethrown so the caller can abort the connection. Other errors
                // are logged without further handling and reported as false.
                if (ErrorManager.IsException<UserCancelConnectionException>(ex))
                {
                    throw;
                }

                LogManager.LogSilentErrorWithoutErrorHandling(ex);
                return false;
            }
        }

        public override bool HasPromptForCredentials(Connection connection)
        {
            // A dynamic value means the account is already chosen, so no prompt is needed.
            if (!string.IsNullOrEmpty(connection.CredentialDynamicValue))
            {
                return false;
            }

            // Otherwise only the list option counts as prompting.
            return credentialsConnection.ITPortalAlwaysPromptPasswordWithList;
        }

        public override bool InjectDynamicValue(Connection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            // Dynamic values apply only when an owner is given and the credential type supports
            // them.
            if (owner == null || credentialConnection == null || !CredentialTypeManager.SupportCredentialDynamicValue(credentialConnection))
            {
                return false;
            }

            var dynamicKey = GetCredentialDynamicValue(owner, destination);
            if (string.IsNullOrEmpty(dynamicKey))
            {
                return false;
            }

            // The owner's key becomes the account ID used by Execute's non-list branch. Turning
            // both prompt flags off makes sure that branch is taken.
            credentialConnection.Credentials.ITPortalAccountID = dynamicKey;
            credentialConnection.Credentials.PromptForCredential = false;
            credentialConnection.Credentials.ITPortalAlwaysPromptPasswordWithList = false;

            return true;
        }
    }
}

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Resolves credentials from the Kaspersky password manager after signing in with an email, a
    /// password and a master password.
    /// </summary>
    public class CredentialKasperskyResolver : CredentialResolver
    {
        public CredentialKasperskyResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.UserInteraction)
        {

        }

        public override void ClearPromptParameters(CredentialsConnection credentialConnection)
        {
            if (credentialConnection == null)
            {
                return;
            }

            // Only the list flag is cleared here. The password and master-password prompt flags
            // stay as they are.
            credentialConnection.KasperskyAlwaysPromptWithList = false;
        }

        /// <summary>
        /// Sign-in must succeed before either the list or the direct lookup. A missing entry gives
        /// false, not an exception.
        /// </summary>
        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, ConnectionEngine engine, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
        {
            try
            {
                if (CredentialResolveMode == CredentialResolveMode.None)
                {
                    return false;
                }

                base.Execute(credConnection, owner, destination, engine, resolveParameters);

                var credentialsConnection = credConnection.Credentials;

                string email;
                string password;
                string masterPassword;

                // The sign-in data comes from the user's account settings unless the policy
                // disables them, and otherwise from the connection itself.
                if (credentialsConnection.KasperskyUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
                {
                    var userSettings = MyAccountSettingsManager.GetUserSettings(engine.Context.UserSettings.KasperskySaveLocation, engine);
                    if (string.IsNullOrEmpty(userSettings.KasperskyEmail))
                    {
                        // Without user interaction, missing account settings end resolution with
                        // false instead of opening a dialog.
                        if (CredentialResolveMode != CredentialResolveMode.UserInteraction)
                        {
                            return false;
                        }

                        if (!Kernel.UIService.ShowMyAccountSettings(MyAccountSettingsType.KasperskyPasswordManager, CurrentResolverEngine))
                        {
                            throw new UserCancelConnectionException();
                        }
                    }

                    // These values are read from the settings object fetched before the dialog was
                    // shown.
                    email = userSettings.KasperskyEmail;
                    password = userSettings.KasperskyPassword;
                    masterPassword = userSettings.KasperskyMasterPassword;
                }
                else
                {
                    email = credentialsConnection.KasperskyEmail;
                    password = credentialsConnection.KasperskyPassword;
                    masterPassword = credentialsConnection.KasperskyMasterPassword;
                    // A stored password is replaced by one typed in the dialog. An empty answer is
                    // treated as cancellation.
                    if (credentialsConnection.KasperskyAlwaysPromptForPassword)
                    {
                        if (CredentialResolveMode != CredentialResolveMode.UserInteraction)
                        {
                            return false;
                        }

                        password = Kernel.UIService.ShowLoginPassword(BusinessResources.CredentialResolverConnectionType_KasperskyPasswordManager,
                            ImageResources.GetSvgLargeImage(SvgNames.Kaspersky, ImagePaletteType.EmbeddedConnection),
                            null,
                            null,
                            true);
                        if (string.IsNullOrEmpty(password))
                        {
                            throw new UserCancelConnectionException();
                        }
                    }

                    // The master-password prompt has no interaction-mode check of its own, and an
                    // empty entry cancels in the same way.
                    if (credentialsConnection.KasperskyAlwaysPromptForMasterPassword)
                    {
                        masterPassword = Kernel.UIService.ShowLoginPassword(BusinessResources.CredentialResolverConnectionType_KasperskyPasswordManager,
                            ImageResources.GetSvgLargeImage(SvgNames.Kaspersky, ImagePaletteType.EmbeddedConnection),
                            UIResources.lblMasterPassword,
                            null,
                            true);
                        if (string.IsNullOrEmpty(masterPassword))
                        {
                            throw new UserCancelConnectionException();
                        }
                    }
                }

                // A failed sign-in shows an error and then cancels the connection, so the caller
                // does not go on without credentials.
                var success = KasperskyManager.Initialize(email, password, masterPassword);
                if (!success)
                {
                    UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToRetrieveXCredentials, BusinessResources.CredentialResolverConnectionType_KasperskyPasswordManager));
                    throw new UserCancelConnectionException();
                }
                
                if (credentialsConnection.KasperskyAlwaysPromptWithList)
                {
                    // Choosing from the list needs a dialog, so non-interactive resolution returns
                    // false here.
                    if (CredentialResolveMode != CredentialResolveMode.UserInteraction)
                    {
                        return false;
                    }

                    var result = Kernel.UIService.ShowSelectKasperskyPasswordManagerEntry();
                    if (result.Canceled)
                    {
                        throw new UserCancelConnectionException();
                    }

                    var selected = result.SelectedCredentials;
                    // A dialog that was not cancelled but has no selection gives false.
                    if (selected == null)
                    {
                        return false;
                    }

                    UserName = selected.Username;
                    Password = selected.Password;

                    return true;
                }
                else
                {
                    // The stored account ID and credential ID together pick one entry, and null
                    // means no match.
                    var currentCredential = KasperskyManager.GetCredential(credentialsConnection.KasperskyAccountID, credentialsConnection.KasperskyCredentialID);
                    if (currentCredential == null)
                    {
                        return false;
                    }

                    UserName = currentCredential.Username;
                    Password = currentCredential.Password;

                    return true;
                }
            }
            catch (Exception ex) when (ex is not UserCancelConnectionException)
            {
                // Any exception other than cancellation is logged and reported to the user, and
                // resolution returns false.
                LogManager.LogDebug(ex, showPrompt: true);
                UIManager.ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog);
                return false;
            }
        }

        public override bool HasPromptForCredentials(Connection connection)
        {
            // A dynamic value names the entry, so no prompt is needed.
            if (!string.IsNullOrEmpty(connection.CredentialDynamicValue))
            {
                return false;
            }

            // Any of the three prompt flags means the user will be asked something.
            return credentialsConnection.KasperskyAlwaysPromptForPassword || credentialsConnection.KasperskyAlwaysPromptForMasterPassword || credentialsConnection.KasperskyAlwaysPromptWithList;
        }

        public override bool InjectDynamicValue(Connection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            if (owner == null || credentialConnection == null || !CredentialTypeManager.SupportCredentialDynamicValue(credentialConnection))
            {
                return false;
            }

            var dynamicKey = GetCredentialDynamicValue(owner, destination);
            // Keys that are blank or made only of whitespace are rejected.
            if (string.IsNullOrEmpty(dynamicKey) || string.IsNullOrWhiteSpace(dynamicKey))
            {
                return false;
            }

            // The key must hold exactly two non-empty parts. For example, "a|b" gives ["a","b"],
            // "a||b" also gives two parts because empty entries are dropped, and "a|" gives one
            // part and is rejected.
            var split = dynamicKey.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
            if (split.Length != 2)
            {
                return false;
            }

            // The first part is the account ID and the second is the credential ID, which
            // Execute's direct lookup uses once the list flag is off.
            credentialConnection.Credentials.KasperskyAccountID = split[0];
            credentialConnection.Credentials.KasperskyCredentialID = split[1];
            credentialConnection.Credentials.KasperskyAlwaysPromptWithList = false;

            return true;
        }
    }
}
