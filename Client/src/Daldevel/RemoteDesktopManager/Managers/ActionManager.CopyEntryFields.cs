/*
 * Copies an entry's domain, user name, password, or user name with password to the clipboard, and
 * adds helpers that save an entry and its virtual group entries, create missing group paths, and
 * retry deleting a locked file. Most copy methods follow the same order: a CanCopy permission
 * check, an entry type filter, GetMessagePasswordViewed (a cancel returns false),
 * ConnectionStatusUIManager.ProcessStatus, value extraction, the clipboard copy, a Touch call and
 * tray tooltip only when the copy succeeded, and finally an automatic check-in. Credential
 * reference entries resolve their values through CredentialTypeManager and refuse to copy when the
 * resolved credential disallows insecure use. A true result means the method got past its gates,
 * not that the clipboard accepted the value.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Daldevel.Cadeau;
using Daldevel.ADAL;
using Daldevel.Protocols;
using Daldevel.Rpc;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Vault;
using Daldevel.RemoteDesktopManager.Business.Vault.VaultProvider;
using Daldevel.RemoteDesktopManager.Excel;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.KpiTracker;
using Daldevel.RemoteDesktopManager.Managers.UserPopupManagers;
using Daldevel.RemoteDesktopManager.PAM;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Proxies;
using Daldevel.RemoteDesktopManager.RC2;
using Daldevel.RemoteDesktopManager.Settings;
using Daldevel.RemoteDesktopManager.Shell;
using Daldevel.RemoteDesktopManager.Staging;
using Daldevel.RemoteDesktopManager.Staging.ParameterSets;
using Daldevel.RemoteDesktopManager.Template;
using Daldevel.RemoteDesktopManager.View;
using Daldevel.RemoteDesktopManager.WebLogins;
using Daldevel.RemoteDesktopManager.Forms.Staging;
using Daldevel.RemoteDesktopManager.Details;
using Daldevel.RemoteDesktopManager.Business.Vault.Credentials;
using Daldevel.RemoteDesktopManager.Forms.JetBrain.Forms.SignalR;
using Daldevel.RemoteDesktopManager.Managers.TFS;
using Daldevel.RemoteDesktopManager.NetworkMapper;
using Daldevel.RemoteDesktopManager.Business.DataSources.KeyStoreDataSource;
using Daldevel.RemoteDesktopManager.Forms.Staging.FileBrowser;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results.DataVault;
using Daldevel.RemoteDesktopManager.Forms.JetBrain.Forms.Dialogs;
using Daldevel.RemoteDesktopManager.Business.Vault.Connectors;
using Daldevel.RemoteDesktopManager.Forms.JetBrain.Forms;
using Daldevel.RemoteDesktopManager.Forms.DropboxUploadStaging;
using Daldevel.RemoteDesktopManager.Forms.DropboxUploadStaging.ParameterSets;
using Daldevel.RemoteDesktopManager.Forms.Staging.Folder;
using Daldevel.RemoteDesktopManager.Taggings;
using Daldevel.RemoteDesktopManager.Forms.JetBrain.Forms.Requests;
using RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Forms.Staging.CaseLabel;
using Gtk;
using Daldevel.RemoteDesktopManager.Business.ExecutionTask;
using Daldevel.RemoteDesktopManager.Session.FirstAid;
using Daldevel.RemoteDesktopManager.Managers.DropBox;
using Daldevel.RemoteDesktopManager.Forms.Staging.ExecutionTask;
using Daldevel.RemoteDesktopManager.Forms.AzureAD;
using Daldevel.RemoteDesktopManager.Business.Vault.VaultProvider.KeePass;
using Daldevel.RemoteDesktopManager.Business.Vault.VaultProvider.PasswordState;
using Daldevel.RemoteDesktopManager.Forms.Automation;
using Daldevel.RemoteDesktopManager.Business.QuickConnect;
using Daldevel.RemoteDesktopManager.Forms.JetBrain.Forms.VaultProvider.PasswordState;


namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        /// <summary>
        /// Copies the domain of any entry that is not a data entry. Credential reference entries
        /// take the domain and a description from the resolved credential, and other types read it
        /// with ConnectionManager.ExtractDomain.
        /// </summary>
        private static bool CopyConnectionDomain(Connection connection, ConnectionEngine engine)
        {
            if (!CanCopyDomain(connection, engine))
            {
                return false;
            }

            if (connection == null || connection.ConnectionType == ConnectionType.DataEntry)
            {
                return false;
            }

            // Filled by the viewed-password prompt and later passed to TouchCopyDomain.
            OpenSessionComment prompt;

            try
            {
                // A UserCancelConnectionException here means the user backed out, so the method
                // returns false and nothing reaches the clipboard.
                prompt = ConnectionManager.GetMessagePasswordViewed(connection);
            }
            catch (UserCancelConnectionException)
            {
                return false;
            }

            // A false status result ends the action after the prompt has already been answered.
            if (!ConnectionStatusUIManager.ProcessStatus(connection, true))
            {
                return false;
            }

            string domain;
            // Stays empty unless a credential reference supplies a description, which is then
            // handed to TouchCopyDomain.
            string otpDescription = string.Empty;

            //Take credential provider into account
            if (connection.ConnectionType == ConnectionType.CredentialReference)
            {
                // Resolution works on a clone of the entry and is keyed by the entry ID as a
                // string. An exception from this call is not caught in this method and leaves it.
                var credInfo = CredentialTypeManager.GetCredentialResolved(connection.Clone(true, true), connection.ID.ToString());

                if (credInfo == null)
                {
                    return false;
                }

                // A credential that forbids insecure use is never copied. The user gets a warning
                // tooltip instead and the method returns false.
                if (!credInfo.CanUseInsecure)
                {
                    TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UnableToCopyToTheClipboardTheValueIsProtected, ImageResources.WarningLarge);
                    return false;
                }

                domain = credInfo.Domain;
                otpDescription = credInfo.Description;
            }
            else
            {
                domain = ConnectionManager.ExtractDomain(connection, true);
            }

            // The Touch call and tooltip run only when the clipboard accepted the value. The
            // check-in below runs either way.
            if (ClipboardManager.Copy(domain))
            {
                DataEntryConnectionTypeManager.TouchCopyDomain(connection, prompt, otpDescription);
                TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.DomainWasCopiedInTheClipboard, ImageResources.RibbonCopyDomainLarge);
            }

            // An entry that was checked out automatically is checked back in once its value has
            // been taken.
            if (ConnectionStateManager.IsAutomaticCheckOut(connection) && connection.IsCheckedOut())
            {
                CheckIn(connection, true);
            }

            // True means every gate was passed, even if the clipboard copy itself failed.
            return true;
        }

        /// <summary>
        /// Copies the value returned by connection.ExtractPassword for any entry that passes the
        /// permission check. It applies no entry type filter and no credential reference
        /// resolution, and the Touch call receives an empty description.
        /// </summary>
        private static bool CopyConnectionPassword(Connection connection)
        {
            // connection is dereferenced here, so callers must pass a non-null entry.
            if (!CanCopyPassword(connection, connection.EngineOrDefault()))
            {
                return false;
            }
            
            OpenSessionComment prompt;

            try
            {
                prompt = ConnectionManager.GetMessagePasswordViewed(connection);
            }
            catch (UserCancelConnectionException)
            {
                return false;
            }

            if (!ConnectionStatusUIManager.ProcessStatus(connection))
            {
                return false;
            }

            // The password is passed to the clipboard even when it is empty. Only the copy's
            // success decides whether the Touch call and tooltip run.
            if (ClipboardManager.Copy(connection.ExtractPassword()))
            {
                DataEntryConnectionTypeService.TouchCopyPassword(connection, prompt, string.Empty);
                TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.PasswordWasCopiedInTheClipboard, ImageResources.RibbonCopyPasswordLarge);
            }

            if (ConnectionStateManager.IsAutomaticCheckOut(connection) && connection.IsCheckedOut())
            {
                CheckIn(connection, true);
            }

            return true;
        }

        /// <summary>
        /// Copies the user name of any entry except a data entry. Depending on the entry's
        /// UserNameFormat, the user name may be combined with the domain, e-mail or UPN.
        /// </summary>
        private static bool CopyConnectionUserName(Connection connection, OpenSessionComment prompt)
        {
            if (!CanCopyUserName(connection, connection.EngineOrDefault()))
            {
                return false;
            }

            if (connection == null || connection.ConnectionType == ConnectionType.DataEntry)
            {
                return false;
            }

            try
            {
                prompt = ConnectionManager.GetMessagePasswordViewed(connection);
            }
            catch(UserCancelConnectionException)
            {
                return false;
            }

            if (!ConnectionStatusUIManager.ProcessStatus(connection))
            {
                return false;
            }

            string userName;
            string otpDescription = string.Empty;
            string domain = string.Empty;
            // The domain is fetched only for the Domain and UserNameDomain formats. For other
            // formats it stays empty when handed to ReplaceDomain.
            bool includeDomain = connection.UserNameFormat == ConnectionUserNameFormat.Domain || connection.UserNameFormat == ConnectionUserNameFormat.UserNameDomain;
            string email = string.Empty;
            string upn = string.Empty;

            //Take credential provider into account
            if (connection.ConnectionType == ConnectionType.CredentialReference)
            {
                CredentialInfo credInfo = null;

                // An exception from resolution is logged at debug level and treated as a null
                // credential, so the method returns false without showing a message.
                try
                {
                    credInfo = CredentialTypeManager.GetCredentialResolved(connection.Clone(true), connection.ID.ToString());
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                }
                
                if (credInfo == null)
                {
                    return false;
                }

                // The same insecure-use rule as for the domain applies: a warning tooltip is shown
                // and the method returns false.
                if (!credInfo.CanUseInsecure)
                {
                    TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UnableToCopyToTheClipboardTheValueIsProtected, ImageResources.WarningLarge);
                    return false;
                }

                otpDescription = credInfo.Description;
                userName = credInfo.UserName;

                if (includeDomain)
                {
                    domain = credInfo.Domain;
                }

                email = credInfo.AssociatedEmail;
                upn = credInfo.UPN;
            }
            else
            {
                userName = ConnectionManager.ExtractUserName(connection, true);

                if (includeDomain)
                {
                    domain = ConnectionManager.ExtractDomain(connection, true);
                }

                // Non-credential entries take the e-mail and UPN from their meta information, so
                // ReplaceDomain gets all four values whichever branch ran.
                email = connection.MetaInformation.AssociatedEmail;
                upn = connection.MetaInformation.UPN;
            }
            // DomainManager.ReplaceDomain builds the final text from the parts and the entry's
            // UserNameFormat. The clipboard receives this result, not the raw user name.
            userName = DomainManager.ReplaceDomain(userName, domain, email, upn, connection.UserNameFormat);

            if (ClipboardManager.Copy(userName))
            {
                // Like the data entry user name copy, this Touch call also receives the entry's
                // engine.
                DataEntryConnectionTypeService.TouchCopyUserName(connection, prompt, otpDescription, connection.EngineOrDefault());
                TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UserNameWasCopiedInTheClipboard, ImageResources.RibbonCopyUserNameLarge);
            }

            if (ConnectionStateManager.IsAutomaticCheckOut(connection) && connection.IsCheckedOut())
            {
                CheckIn(connection, true);
            }

            return true;
        }

        /// <summary>
        /// Copies the user name and password of an entry that is not a data entry. Both values come
        /// from one ConnectionManager.ExtractCredentials call, and the method does no credential
        /// reference resolution of its own.
        /// </summary>
        private static bool CopyConnectionUserNamePassword(Connection connection)
        {
            if (connection == null)
                return false;

            if (connection.ConnectionType == ConnectionType.DataEntry)
                return false;

            ConnectionEngine engine = connection.EngineOrDefault();

            // Both permissions are required. Lacking either one blocks the whole action, even if
            // the other value could be copied on its own.
            if (!ActionManager.CanCopyUserName(connection, engine) || !ActionManager.CanCopyPassword(connection, engine))
            {
                return false;
            }

            OpenSessionComment prompt;

            try
            {
                prompt = ConnectionManager.GetMessagePasswordViewed(connection);
            }
            catch (UserCancelConnectionException)
            {
                return false;
            }

            if (!ConnectionStatusUIManager.ProcessStatus(connection))
            {
                return false;
            }

            CredentialInfo credentialInfo = null;

            try
            {
                // A failure here is logged at debug level and leaves credentialInfo null, which
                // ends the method with false.
                credentialInfo = ConnectionManager.ExtractCredentials(connection, true, true);
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
            }

            if (credentialInfo == null)
            {
                return false;
            }

            // A protected credential produces the warning tooltip and a false result, and nothing
            // is copied.
            if (!credentialInfo.CanUseInsecure)
            {
                TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UnableToCopyToTheClipboardTheValueIsProtected, ImageResources.WarningLarge);
                return false;
            }

            var otpDescription = credentialInfo.Description;
            var userName = credentialInfo.UserName;
            var password = credentialInfo.Password;


            bool copied;

            // Null and empty count the same. These two flags decide what is copied, which Touch
            // calls run and which tooltip appears.
            bool hasUserName = !string.IsNullOrEmpty(userName); 
            bool hasPassword = !string.IsNullOrEmpty(password);

            // Worked cases: user name bob with password x go to the clipboard in one call as an
            // ordered pair, user name first. bob with an empty password copies only bob. An empty
            // user name copies only the password, and if both are empty that empty password is
            // what gets passed.
            if (hasUserName && hasPassword)
            {
                copied = ClipboardManager.Copy(new[] { (userName, false), (password, false) }, true);
            }
            else if (hasUserName)
            {
                copied = ClipboardManager.Copy(userName);
            }
            else
            {
                copied = ClipboardManager.Copy(password);
            }

            if (copied)
            {
                // Each part is recorded separately, so copying both makes two Touch calls that
                // share the same prompt and description.
                if (hasUserName)
                {
                    DataEntryConnectionTypeManager.TouchCopyUserName(connection, prompt, otpDescription);
                }
                if (hasPassword)
                {
                    DataEntryConnectionTypeManager.TouchCopyPassword(connection, prompt, otpDescription);
                }

                if (hasUserName && hasPassword)
                {
                    TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UserNameAndPasswordWereCopiedToTheClipboard, ImageResources.RibbonCopyUserNamePasswordLarge);
                }
                else if (hasUserName)
                {
                    TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UserNameWasCopiedInTheClipboard, ImageResources.RibbonCopyUserNameLarge);
                }
                else
                {
                    TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.PasswordWasCopiedInTheClipboard, ImageResources.RibbonCopyPasswordLarge);
                }
            }

            if (ConnectionStateManager.IsAutomaticCheckOut(connection) && connection.IsCheckedOut())
            {
                CheckIn(connection, true);
            }

            return true;
        }

        /// <summary>
        /// Copies the domain of a data entry whose type ConnectionTypeService reports as supported.
        /// The domain is read with ExtractDomain, and no credential resolution applies.
        /// </summary>
        private static bool CopyDataEntryDomain(Connection connection, ConnectionEngine engine)
        {

            if (!CanCopyDomain(connection, engine))
            {
                return false;
            }

            if (connection == null || connection.ConnectionType != ConnectionType.DataEntry)
            {
                return false;
            }

            // Unsupported data entry types stop here, before the user is prompted.
            if (!ConnectionTypeService.IsSupported(connection))
            {
                return false;
            }

            OpenSessionComment prompt;

            try
            {
                prompt = ConnectionManager.GetMessagePasswordViewed(connection);
            }
            catch (UserCancelConnectionException)
            {
                return false;
            }

            if (!ConnectionStatusUIManager.ProcessStatus(connection))
            {
                return false;
            }

            // Success of the clipboard copy gates only the Touch call and tooltip.
            if (ClipboardManager.Copy(ConnectionManager.ExtractDomain(connection, true)))
            {
                DataEntryConnectionTypeService.TouchCopyDomain(connection, prompt, string.Empty);
                TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.DomainWasCopiedInTheClipboard, ImageResources.RibbonCopyDomainLarge);
            }

            if (ConnectionStateManager.IsAutomaticCheckOut(connection) && connection.IsCheckedOut())
            {
                CheckIn(connection, true);
            }

            return true;
        }

        /// <summary>
        /// Data entry counterpart of CopyConnectionUserName. It copies the raw ExtractUserName
        /// result with no UserNameFormat handling, and passes an empty description plus the engine
        /// to TouchCopyUserName.
        /// </summary>
        private static bool CopyDataEntryUserName(Connection connection, OpenSessionComment prompt)
        {
            // connection is dereferenced here, so it must be non-null on entry.
            ConnectionEngine engine = connection.EngineOrDefault();

            if (!ActionManager.CanCopyUserName(connection, engine))
            {
                return false;
            }

            if (connection == null || connection.ConnectionType != ConnectionType.DataEntry)
            {
                return false;
            }

            if (!ConnectionTypeService.IsSupported(connection))
            {
                return false;
            }

            try
            {
                prompt = ConnectionManager.GetMessagePasswordViewed(connection);
            }
            catch (UserCancelConnectionException)
            {
                return false;
            }

            if (!ConnectionStatusUIManager.ProcessStatus(connection))
            {
                return false;
            }

            if (ClipboardManager.Copy(ConnectionManager.ExtractUserName(connection, true)))
            {
                DataEntryConnectionTypeService.TouchCopyUserName(connection, prompt, string.Empty, engine);
                TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UserNameWasCopiedInTheClipboard, ImageResources.RibbonCopyUserNameLarge);
            }
            
            if (ConnectionStateManager.IsAutomaticCheckOut(connection) && connection.IsCheckedOut())
            {
                CheckIn(connection, true);
            }

            return true;
        }

        /// <summary>
        /// Copies the user name and password of a data entry. When the entry has the Email type,
        /// the tooltip wording switches to e-mail.
        /// </summary>
        private static bool CopyDataEntryUserNameAndPassword(Connection connection)
        {
            if (connection == null)
                return false;

            ConnectionEngine engine = connection.EngineOrDefault();

            if (!ActionManager.CanCopyUserName(connection, engine) || !ActionManager.CanCopyPassword(connection, engine))
            {
                return false;
            }

            if(connection.ConnectionType != ConnectionType.DataEntry)
                return false;

            // In this method the status check comes before the prompt, so a failed status ends the
            // action without prompting.
            if (!ConnectionStatusUIManager.ProcessStatus(connection))
            {
                return false;
            }

            OpenSessionComment prompt;

            try
            {
                prompt = ConnectionManager.GetMessagePasswordViewed(connection);
            }
            catch (UserCancelConnectionException)
            {
                return false;
            }

            // A password reserved for administrators is refused with a warning dialog when the
            // engine context is not an administrator, and nothing is copied.
            if (connection.ConnectionType == ConnectionType.DataEntry && connection.DataEntry.PasswordForAdministrator && !engine.Context.IsAdministrator)
            {
                UIManager.ShowWarningMessage(MsgResources.ThePasswordIsOnlyAvailableForAnAdministrator);
                return false;
            }

            
            var userName = ConnectionManager.ExtractUserName(connection, true);
            var password = connection.ExtractPassword();
            bool copied;

            bool hasUserName = !string.IsNullOrEmpty(userName);
            bool hasPassword = !string.IsNullOrEmpty(password);


            // The selection matches the other combined copies: both values go as one ordered pair,
            // otherwise the single non-empty value is copied, falling back to the password.
            if (hasUserName && hasPassword)
            {
                copied = ClipboardManager.Copy(new[] { (userName, false), (password, false) }, true);
            }
            else if (hasUserName)
            {
                copied = ClipboardManager.Copy(userName);
            }
            else
            {
                copied = ClipboardManager.Copy(password);
            }

            if (copied)
            {
                if (hasUserName)
                {
                    DataEntryConnectionTypeManager.TouchCopyUserName(connection, prompt, string.Empty);
                }
                if (hasPassword)
                {
                    DataEntryConnectionTypeManager.TouchCopyPassword(connection, prompt, string.Empty);
                }

                // Email data entries use e-mail wording for the user name part. The password-only
                // message is the same in both branches.
                if (connection.ConnectionType == ConnectionType.DataEntry && connection.DataEntry.HasType(DataEntryConnectionType.Email))
                {
                    if (hasUserName && hasPassword)
                    {
                        TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.EmailAndPasswordWereCopiedToTheClipboard, ImageResources.RibbonCopyUserNamePasswordLarge);
                    }
                    else if (hasUserName)
                    {
                        TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.EmailWasCopiedInTheClipboard, ImageResources.RibbonCopyUserNameLarge);
                    }
                    else
                    {
                        TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.PasswordWasCopiedInTheClipboard, ImageResources.RibbonCopyPasswordLarge);
                    }
                }
                else
                {
                    if (hasUserName && hasPassword)
                    {
                        TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UserNameAndPasswordWereCopiedToTheClipboard, ImageResources.RibbonCopyUserNamePasswordLarge);
                    }
                    else if (hasUserName)
                    {
                        TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UserNameWasCopiedInTheClipboard, ImageResources.RibbonCopyUserNameLarge);
                    }
                    else
                    {
                        TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.PasswordWasCopiedInTheClipboard, ImageResources.RibbonCopyPasswordLarge);
                    }
                }
            }

            // The check-in happens whether or not the clipboard accepted the values.
            if (ConnectionStateManager.IsAutomaticCheckOut(connection) && connection.IsCheckedOut())
            {
                CheckIn(connection, true);
            }

            return true;
        }

        /// <summary>
        /// Saves the entry, then every virtual group entry that sits beneath its main group, all to
        /// the current UI engine's data source.
        /// </summary>
        private static void ConvertVirtualFolder(Connection connection)
        {
            var engine = EngineCurrencyManager.CurrentUIEngine;
            var source = engine.DataSource;

            ConnectionManager.SaveConnection(source, connection, null, true, true);

            foreach (var connectionVirtual in engine.VirtualGroupsDictionary)
            {
                // The trailing backslash and the ordinal comparison limit matches to real
                // descendants. For GroupMain A, the key A\B matches, while AB, a\B and A itself do
                // not.
                if (connectionVirtual.Key.StartsWith(connection.GroupMain + @"\", StringComparison.Ordinal))
                {
                    // Virtual groups whose Target is not a Connection are skipped.
                    if (connectionVirtual.Value.Target is Connection c)
                    {
                        ConnectionManager.SaveConnection(source, c, null, true, true);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the user name and password of credential reference and quick connect entries
        /// only. The password comes from the resolved credential for credential references and from
        /// ExtractPassword otherwise, while the user name is always read with ExtractUserName.
        /// </summary>
        private static bool CopyEntryUserNameAndPassword(Connection connection)
        {
            if (connection == null)
                return false;

            ConnectionEngine engine = connection.EngineOrDefault();

            if (!ActionManager.CanCopyUserName(connection, engine) || !ActionManager.CanCopyPassword(connection, engine))
            {
                return false;
            }

            // Any other type, data entries included, returns false here.
            if (connection.ConnectionType != ConnectionType.CredentialReference && connection.ConnectionType != ConnectionType.QuickConnect)
            {
                return false;
            }

            OpenSessionComment prompt;

            try
            {
                prompt = ConnectionManager.GetMessagePasswordViewed(connection);
            }
            catch (UserCancelConnectionException)
            {
                return false;
            }

            if (!ConnectionStatusUIManager.ProcessStatus(connection, true))
            {
                return false;
            }
            if (connection.ConnectionType == ConnectionType.DataEntry && connection.DataEntry.PasswordForAdministrator && !engine.Context.IsAdministrator)
            {
                UIManager.ShowWarningMessage(MsgResources.ThePasswordIsOnlyAvailableForAnAdministrator);
                return false;
            }

            string password;

            string otpDescription = string.Empty;

            //Take credential provider into account
            if (connection.ConnectionType == ConnectionType.CredentialReference)
            {
                CredentialInfo credInfo = null;

                try
                {
                    // A resolution failure is logged at debug level and treated as a missing
                    // credential.
                    credInfo = CredentialTypeManager.GetCredentialResolved(connection.Clone(true), connection.ID.ToString());
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                }

                if (credInfo == null)
                {
                    return false;
                }

                if (!credInfo.CanUseInsecure)
                {
                    TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UnableToCopyToTheClipboardTheValueIsProtected, ImageResources.WarningLarge);
                    return false;
                }
                
                // Only the password and description come from the resolved credential. The user
                // name below is read from the entry itself.
                password = credInfo.Password;
                otpDescription = credInfo.Description;
            }
            else
            {
                password = connection.ExtractPassword();
            }   

            var userName = ConnectionManager.ExtractUserName(connection, true);
            bool copied;

            bool hasUserName = !string.IsNullOrEmpty(userName);
            bool hasPassword = !string.IsNullOrEmpty(password);

            if (hasUserName && hasPassword)
            {
                copied = ClipboardManager.Copy(new[] { (userName, false), (password, false) }, true);
            }
            else if (hasUserName)
            {
                copied = ClipboardManager.Copy(userName);
            }
            else
            {
                copied = ClipboardManager.Copy(password);
            }

            // The Touch calls and tooltip follow the same per-part rules as the other combined
            // copy methods.
            if (copied)
            {
                if (hasUserName)
                {
                    DataEntryConnectionTypeManager.TouchCopyUserName(connection, prompt, otpDescription);
                }
                if (hasPassword)
                {
                    DataEntryConnectionTypeManager.TouchCopyPassword(connection, prompt, otpDescription);
                }
                
                if (hasUserName && hasPassword)
                {
                    TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UserNameAndPasswordWereCopiedToTheClipboard, ImageResources.RibbonCopyUserNamePasswordLarge);
                }
                else if (hasUserName)
                {
                    TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UserNameWasCopiedInTheClipboard, ImageResources.RibbonCopyUserNameLarge);
                }
                else
                {
                    TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.PasswordWasCopiedInTheClipboard, ImageResources.RibbonCopyPasswordLarge);
                }
            }

            if (ConnectionStateManager.IsAutomaticCheckOut(connection) && connection.IsCheckedOut())
            {
                CheckIn(connection, true);
            }

            return true;
        }

        /// <summary>
        /// Walks the backslash-separated group path from the root and adds a group entry for each
        /// prefix that the data source's engine cannot find, so parents are created before
        /// children. For example, A\B\C checks A, then A\B, then A\B\C. A null data source or a
        /// null group does nothing.
        /// </summary>
        private static void CreateMissingGroups(BaseConnectionDataSource dataSource, string @group)
        {
            if (dataSource == null) return;
            if (group == null) return;

            var t = @group.Split(new[] { "\\" }, StringSplitOptions.None);
            // The parameter is reused as the running prefix and rebuilt segment by segment.
            @group = null;
            foreach (string s in t)
            {
                // While the running prefix is still null or empty, it takes the segment as is.
                // After that, each segment is appended with a backslash separator.
                @group += string.IsNullOrEmpty(@group) ? s : "\\" + s;


                // Only prefixes the engine cannot find are added as new group entries.
                if (dataSource.Engine.FindConnectionGroup(@group) == null)
                {
                    ConnectionManager.AddConnection(dataSource, ConnectionManager.CreateGroupConnection(@group));
                }
            }
        }

        /// <summary>
        /// Tries up to 20 times to delete the file, sleeping 100 ms before every attempt. A file
        /// that stays locked gets about two seconds before the method returns false.
        /// </summary>
        private static bool DeleteOnlineDriveFile(string path)
        {
            string test = path;
            int counter = 20;
            bool isOk = false;

            while (counter > 0)
            {
                try
                {
                    UIManager.Sleep(100);
                    // Only IOException is retried. Any other exception from File.Delete leaves the
                    // method.
                    File.Delete(test);
                    LogManager.LogInfo("Offline file - file has been deleted");
                    // Setting the counter to zero ends the loop after the first successful delete.
                    counter = 0;
                    isOk = true;
                }
                catch (IOException)
                {
                    LogManager.LogInfo("Offline file - file is locked");
                    // Each locked attempt uses up one of the 20 tries.
                    counter--;
                }
            }

            return isOk;
        }
    }
}
