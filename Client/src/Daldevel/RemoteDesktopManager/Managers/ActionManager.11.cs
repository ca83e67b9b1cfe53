/*
 * Copies a connection's domain, password, user name, or user name and password to the clipboard,
 * and saves a connection together with connections under its virtual group. Each copy method runs
 * the same chain of gates in turn: the CanCopy* checks, a connection type filter,
 * TryGetMessagePasswordViewed (which yields the prompt) and
 * ConnectionStatusUIManager.ProcessStatus. It then resolves the value, copies it, and on success
 * records the copy and shows a tray tooltip. Last, if the checkout mode is CopyOrShowWithCheckOut
 * and the current user holds the checkout, it checks the connection back in. Any failed gate
 * returns false before the clipboard is touched.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.ConnectorBrowsers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.UI.Nodes;
using Daldevel.RemoteDesktopManager.ViewModels.Tree;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        /// <summary>
        /// Copies the domain of a non-DataEntry connection. Credential connections resolve through
        /// CredentialTypeManager, which also supplies a description for the record. Other types
        /// read the domain through ConnectionManager.ExtractDomain and keep an empty description.
        /// </summary>
        private static bool CopyConnectionDomain(ConnectionEngine engine, Connection connection)
        {
            // engine is passed by ref, so this call may replace the reference that every later
            // step uses.
            EngineCurrencyManager.AssertNotNull(ref engine);
            // CanCopyDomain is called before the null check below, so it receives the connection
            // as given, null included.
            if (!CanCopyDomain(engine, connection))
                return false;
            
            // DataEntry connections are rejected here; CopyDataEntryDomain is the path for them.
            if (connection == null || connection.ConnectionType == ConnectionType.DataEntry)
                return false;
            
            OpenSessionComment prompt;
            // On success the out value prompt is kept and passed to the Touch call after a
            // successful copy.
            if (!ConnectionManager.TryGetMessagePasswordViewed(engine, connection, out prompt))
                return false;

            // The third argument is true here and in CopyEntryUserNameAndPassword; every other
            // copy method passes false.
            if (!ConnectionStatusUIManager.ProcessStatus(engine, connection, true))
                return false;
            
            string domain;
            string description = string.Empty;
            if (connection.ConnectionType == ConnectionType.Credential)
            {
                // The resolve works on connection.Clone(true, true) rather than the live
                // connection, keyed by the connection ID as a string.
                var credentialInfo = CredentialTypeManager.GetCredentialResolved(engine, connection.Clone(true, true), connection.ID.ToString());

                if (credentialInfo is null)
                    return false;

                // A protected credential shows a warning tooltip and stops before the clipboard is
                // written, so nothing is recorded and no check-in happens.
                if (!credentialInfo.CanUseInsecure)
                {
                    TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UnableToCopyToTheClipboardTheValueIsProtected, ImageResources.GetSvgLargeImage(SvgNames.Warning, ImagePaletteType.Small, ImageEffect.None));
                    return false;
                }

                domain = credentialInfo.Domain;
                description = credentialInfo.Description;
            }
            else
            {
                // Only the credential branch fills description, so non-credential copies record it
                // as the empty string set above.
                domain = ConnectionManager.ExtractDomain(engine, connection);
            }
            
            // Recording and the success tooltip depend on the clipboard copy returning true; a
            // failed copy skips both but still continues to the check-in step.
            if (ClipboardManager.Copy(engine, domain))
            {
                DataEntryConnectionTypeManager.TouchCopyDomain(engine, connection, prompt, description);

                TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.DomainWasCopiedInTheClipboard, ImageResources.GetSvgLargeImage(SvgNames.CopyDomain, ImagePaletteType.Main, ImageEffect.None));
            }

            //CheckIn if mode is "Copy or Show with Check Out"
            var checkoutInfo = ConnectionStateManager.GetCheckoutInfo(engine, connection);
            // The check-in runs whether or not the copy succeeded. When UserID has no value,
            // CheckIn receives null instead of a one-element ID array.
            var engineUserId = engine.Context.User.UserID;
            if (checkoutInfo.CheckoutMode == CheckOutMode.CopyOrShowWithCheckOut && checkoutInfo.IsCheckedOutByMe(engineUserId))
                ActionManager.CheckIn(engine, connection, true, engineUserId.HasValue ? new[] { engineUserId.Value } : null);

            // Returns true once every gate has passed, even when ClipboardManager.Copy reported
            // failure.
            return true;
        }

        /// <summary>
        /// Copies a connection's password. Unlike the domain and user name variants, it has no
        /// explicit null or DataEntry check of its own; the only filter before the prompt is
        /// CanCopyPassword.
        /// </summary>
        private static bool CopyConnectionPassword(ConnectionEngine engine, Connection connection)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            if (!CanCopyPassword(engine, connection))
                return false;

            OpenSessionComment prompt;
            if (!ConnectionManager.TryGetMessagePasswordViewed(engine, connection, out prompt))
                return false;

            if (!ConnectionStatusUIManager.ProcessStatus(engine, connection, false))
                return false;
            
            // The password is resolved inline in CredentialResolveMode.Optimized and handed
            // straight to the clipboard without being stored in a local.
            if (ClipboardManager.Copy(engine, ConnectionManager.ExtractPassword(engine, connection, CredentialResolveMode.Optimized, false)))
            {
                // This record call takes no description argument, unlike the credential-aware
                // Touch calls elsewhere.
                DataEntryConnectionTypeService.TouchCopyPassword(engine, connection, prompt);

                TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.PasswordWasCopiedInTheClipboard, ImageResources.GetSvgLargeImage(SvgNames.CopyPassword, ImagePaletteType.Main, ImageEffect.None));
            }
            
            //CheckIn if mode is "Copy or Show with Check Out"
            var checkoutInfo = ConnectionStateManager.GetCheckoutInfo(engine, connection);
            var engineUserId = engine.Context.User.UserID;
            if (checkoutInfo.CheckoutMode == CheckOutMode.CopyOrShowWithCheckOut && checkoutInfo.IsCheckedOutByMe(engineUserId))
                ActionManager.CheckIn(engine, connection, true, engineUserId.HasValue ? new[] { engineUserId.Value } : null);

            return true;
        }

        /// <summary>
        /// Copies a non-DataEntry connection's user name, rewritten by DomainManager.ReplaceDomain
        /// from the domain, associated email, UPN and UserNameFormat. Unlike most of the copy
        /// methods, this one does not call EngineCurrencyManager.AssertNotNull first.
        /// </summary>
        private static bool CopyConnectionUserName(ConnectionEngine engine, Connection connection, OpenSessionComment prompt)
        {
            if (!CanCopyUserName(engine, connection))
                return false;
            
            if (connection == null || connection.ConnectionType == ConnectionType.DataEntry)
                return false;
            
            if (!ConnectionManager.TryGetMessagePasswordViewed(engine, connection, out prompt))
                return false;

            if (!ConnectionStatusUIManager.ProcessStatus(engine, connection, false))
                return false;
            
            string userName;
            string description = string.Empty;
            string domain;
            string associatedEmail;
            string upn;
            
            // Only the PathDomainAccount and PlainDomainAccount formats fetch a domain. For any
            // other format, the domain handed to ReplaceDomain stays the empty string set just
            // below.
            var isReplaceable = connection.UserNameFormat is ConnectionUserNameFormat.PathDomainAccount or ConnectionUserNameFormat.PlainDomainAccount;

            domain = string.Empty;
            if (connection.ConnectionType == ConnectionType.Credential)
            {
                CredentialInfo credentialInfo = null;

                // Any exception from resolving the credential is logged at debug level and leaves
                // credentialInfo null, so the method returns false instead of throwing.
                try
                {
                    // This clone passes a single argument, whereas CopyConnectionDomain clones
                    // with (true, true).
                    credentialInfo = CredentialTypeManager.GetCredentialResolved(engine, connection.Clone(true), connection.ID.ToString());
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                }

                if (credentialInfo is null)
                    return false;

                if (!credentialInfo.CanUseInsecure)
                {
                    TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UnableToCopyToTheClipboardTheValueIsProtected, ImageResources.GetSvgLargeImage(SvgNames.Warning, ImagePaletteType.Small, ImageEffect.None));
                    return false;
                }
                description = credentialInfo.Description;
                userName = credentialInfo.UserName;

                // The credential's domain is read only for the replaceable formats. Example: with
                // PlainDomainAccount the resolved Domain is used; with any other format domain
                // remains "".
                if (isReplaceable)
                {
                    domain = credentialInfo.Domain;
                }

                associatedEmail = credentialInfo.AssociatedEmail;
                upn = credentialInfo.UPN;
            }
            else
            {
                userName = ConnectionManager.ExtractUserName(engine, connection);
                
                if (isReplaceable)
                {
                    domain = ConnectionManager.ExtractDomain(engine, connection);
                }

                // For non-credential connections, the email and UPN come from the connection's
                // MetaInformation rather than from a resolved credential.
                associatedEmail = connection.MetaInformation.AssociatedEmail;
                upn = connection.MetaInformation.UPN;
            }

            // All four inputs and the format meet here for both branches, so userName is replaced
            // by ReplaceDomain's result before it is copied.
            userName = DomainManager.ReplaceDomain(userName, domain, associatedEmail, upn, connection.UserNameFormat);

            if (ClipboardManager.Copy(engine, userName))
            {
                DataEntryConnectionTypeService.TouchCopyUserName(engine, connection, prompt, description);

                TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UserNameWasCopiedInTheClipboard, ImageResources.GetSvgLargeImage(SvgNames.CopyUserName, ImagePaletteType.Main, ImageEffect.None));
            }

            //CheckIn if mode is "Copy or Show with Check Out"
            var checkoutInfo = ConnectionStateManager.GetCheckoutInfo(engine, connection);
            var engineUserId = engine.Context.User.UserID;
            if (checkoutInfo.CheckoutMode == CheckOutMode.CopyOrShowWithCheckOut && checkoutInfo.IsCheckedOutByMe(engineUserId))
                ActionManager.CheckIn(engine, connection, true, engineUserId.HasValue ? new[] { engineUserId.Value } : null);

            return true;
        }

        /// <summary>
        /// Copies user name and password for a non-DataEntry connection. Both values come from a
        /// single ConnectionManager.ExtractCredentials call, with no branch on Credential versus
        /// other types. Both CanCopyUserName and CanCopyPassword must pass.
        /// </summary>
        private static bool CopyConnectionUserNamePassword(ConnectionEngine engine, Connection connection)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            // connection is null-checked explicitly before its type is read and before the CanCopy
            // gates run.
            if (connection == null)
            {
                return false;
            }

            if (connection.ConnectionType == ConnectionType.DataEntry)
                return false;

            if (!CanCopyUserName(engine, connection) || !CanCopyPassword(engine, connection))
                return false;

            OpenSessionComment prompt;
            if (!ConnectionManager.TryGetMessagePasswordViewed(engine, connection, out prompt))
                return false;

            // One resolve mode is fixed for this method and passed to ExtractCredentials.
            const CredentialResolveMode resolveMode = CredentialResolveMode.Optimized;
            
            if (!ConnectionStatusUIManager.ProcessStatus(engine, connection, false))
                return false;

            CredentialInfo credentialInfo = null;
            
            try
            {
                // Exceptions here are logged at debug level and turned into a null result, which
                // returns false below.
                credentialInfo = ConnectionManager.ExtractCredentials(engine, connection, true, resolveMode);
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
            }   
            
            if (credentialInfo is null)
                return false;

            // The same protection rule applies as in the single-field copies: a warning tooltip
            // and false, with no clipboard write and no check-in.
            if (!credentialInfo.CanUseInsecure)
            {
                TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UnableToCopyToTheClipboardTheValueIsProtected, ImageResources.GetSvgLargeImage(SvgNames.Warning, ImagePaletteType.Small, ImageEffect.None));
                return false;
            }

            var description = credentialInfo.Description;
            var userName = credentialInfo.UserName;
            var password = credentialInfo.Password;

            bool result;

            // A value counts as present only if it is neither null nor empty; these two flags pick
            // the clipboard call, the record calls and the tooltip.
            bool userNameOk = !string.IsNullOrEmpty(userName);
            bool passwordOk = !string.IsNullOrEmpty(password);

            // With both values present they go to the clipboard as one two-item call. Example:
            // userName "a", password "" → only "a" is copied. If both are empty, the final else
            // still copies the empty password.
            if (userNameOk && passwordOk)
            {
                result = ClipboardManager.Copy(engine, new[] { (userName, false), (password, false) }, true);
            }
            else if (userNameOk)
            {
                result = ClipboardManager.Copy(engine, userName);
            }
            else
            {
                result = ClipboardManager.Copy(engine, password);
            }

            if (result)
            {
                // Each field is recorded on its own, so copying only the user name records a user
                // name copy and no password copy.
                if (userNameOk)
                    DataEntryConnectionTypeManager.TouchCopyUserName(engine, connection, prompt, description);
                if (passwordOk)
                    DataEntryConnectionTypeManager.TouchCopyPassword(engine, connection, prompt, description);

                // The tooltip wording follows the same three cases as the clipboard call.
                if (userNameOk && passwordOk)
                {
                    TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification,  MsgResources.UserNameAndPasswordWereCopiedToTheClipboard, ImageResources.GetSvgLargeImage(SvgNames.CopyUserNamePassword, ImagePaletteType.Main, ImageEffect.None));
                }
                else if (userNameOk)
                {
                    TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification,  MsgResources.UserNameWasCopiedInTheClipboard, ImageResources.GetSvgLargeImage(SvgNames.CopyUserName, ImagePaletteType.Main, ImageEffect.None));
                }
                else
                {
                    TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification,  MsgResources.PasswordWasCopiedInTheClipboard, ImageResources.GetSvgLargeImage(SvgNames.CopyPassword, ImagePaletteType.Main, ImageEffect.None));
                }
            }

            //CheckIn if mode is "Copy or Show with Check Out"
            var checkoutInfo = ConnectionStateManager.GetCheckoutInfo(engine, connection);
            var engineUserId = engine.Context.User.UserID;
            if (checkoutInfo.CheckoutMode == CheckOutMode.CopyOrShowWithCheckOut && checkoutInfo.IsCheckedOutByMe(engineUserId))
                ActionManager.CheckIn(engine, connection, true, engineUserId.HasValue ? new[] { engineUserId.Value } : null);

            return true;
        }

        /// <summary>
        /// Copies the domain of a DataEntry connection, the counterpart of CopyConnectionDomain. It
        /// adds a ConnectionTypeService.IsSupported gate and never resolves credentials.
        /// </summary>
        private static bool CopyDataEntryDomain(ConnectionEngine engine, Connection connection)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            if (!CanCopyDomain(engine, connection))
                return false;
           
            // Only DataEntry connections pass; every other type is refused here.
            if (connection == null || connection.ConnectionType != ConnectionType.DataEntry)
                return false;

            // An unsupported DataEntry type returns false before the password-viewed prompt is
            // shown.
            if (!ConnectionTypeService.IsSupported(engine, connection))
                return false;

            OpenSessionComment prompt;
            if (!ConnectionManager.TryGetMessagePasswordViewed(engine, connection, out prompt))
                return false;

            if (!ConnectionStatusUIManager.ProcessStatus(engine, connection, false))
                return false;

            // The domain is read directly through ExtractDomain; no CanUseInsecure check applies
            // on this path.
            var domain = ConnectionManager.ExtractDomain(engine, connection);
            
            if (ClipboardManager.Copy(engine, domain))
            {
                // Recorded without a description, since no credential was resolved.
                DataEntryConnectionTypeService.TouchCopyDomain(engine, connection, prompt);

                TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.DomainWasCopiedInTheClipboard, ImageResources.GetSvgLargeImage(SvgNames.CopyDomain, ImagePaletteType.Main, ImageEffect.None));
            }

            //CheckIn if mode is "Copy or Show with Check Out"
            var checkoutInfo = ConnectionStateManager.GetCheckoutInfo(engine, connection);
            var engineUserId = engine.Context.User.UserID;
            if (checkoutInfo.CheckoutMode == CheckOutMode.CopyOrShowWithCheckOut && checkoutInfo.IsCheckedOutByMe(engineUserId))
                ActionManager.CheckIn(engine, connection, true, engineUserId.HasValue ? new[] { engineUserId.Value } : null);

            return true;
        }
        

        /// <summary>
        /// Copies a DataEntry connection's user name without any domain rewriting. Its parameter
        /// order is connection then engine, the reverse of the other methods, and it does not call
        /// AssertNotNull.
        /// </summary>
        private static bool CopyDataEntryUserName(Connection connection, ConnectionEngine engine, OpenSessionComment prompt)
        {
            if (!CanCopyUserName(engine, connection))
                return false;

            if (connection == null || connection.ConnectionType != ConnectionType.DataEntry)
                return false;

            // The same IsSupported gate as CopyDataEntryDomain, checked before any prompt.
            if (!ConnectionTypeService.IsSupported(engine, connection))
                return false;
            
            if (!ConnectionManager.TryGetMessagePasswordViewed(engine, connection, out prompt))
                return false;

            if (!ConnectionStatusUIManager.ProcessStatus(engine, connection, false))
                return false;

            // The raw user name is copied as extracted; UserNameFormat is not applied on this
            // path.
            var userName = ConnectionManager.ExtractUserName(engine, connection);
            
            if (ClipboardManager.Copy(engine, userName))
            {
                DataEntryConnectionTypeService.TouchCopyUserName(engine, connection, prompt);

                TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UserNameWasCopiedInTheClipboard, ImageResources.GetSvgLargeImage(SvgNames.CopyUserName, ImagePaletteType.Main, ImageEffect.None));
            }

            //CheckIn if mode is "Copy or Show with Check Out"
            var checkoutInfo = ConnectionStateManager.GetCheckoutInfo(engine, connection);
            var engineUserId = engine.Context.User.UserID;
            if (checkoutInfo.CheckoutMode == CheckOutMode.CopyOrShowWithCheckOut && checkoutInfo.IsCheckedOutByMe(engineUserId))
                ActionManager.CheckIn(engine, connection, true, engineUserId.HasValue ? new[] { engineUserId.Value } : null);

            return true;
        }

        /// <summary>
        /// Copies user name and password for a DataEntry connection. It reads each value with its
        /// own ConnectionManager call instead of resolving a CredentialInfo.
        /// </summary>
        private static bool CopyDataEntryUserNameAndPassword(ConnectionEngine engine, Connection connection)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);
            
            if (connection == null)
            {
                return false;
            }

            if (!CanCopyUserName(engine, connection) || !CanCopyPassword(engine, connection))
                return false;

            if (connection.ConnectionType != ConnectionType.DataEntry)
                return false;

            // Here ProcessStatus runs before TryGetMessagePasswordViewed; the other copy methods
            // call them in the reverse order.
            if (!ConnectionStatusUIManager.ProcessStatus(engine, connection, false))
                return false;

            OpenSessionComment prompt;
            if (!ConnectionManager.TryGetMessagePasswordViewed(engine, connection, out prompt))
                return false;

            // A DataEntry whose password is reserved for administrators shows a warning message to
            // non-administrators and returns false before anything is extracted.
            if (connection.ConnectionType == ConnectionType.DataEntry && connection.DataEntry.PasswordForAdministrator && !engine.Context.IsAdministrator)
            {
                UIManager.ShowWarningMessage(MsgResources.ThePasswordIsOnlyAvailableForAnAdministrator);
                return false;
            }

            var userName = ConnectionManager.ExtractUserName(engine, connection);
            // The password is extracted in Optimized mode, with the two trailing optional
            // arguments passed explicitly as null.
            var password = ConnectionManager.ExtractPassword(engine, connection, CredentialResolveMode.Optimized, false, null, null);
            
            bool result;
            bool userNameOk = !string.IsNullOrEmpty(userName);
            bool passwordOk = !string.IsNullOrEmpty(password);

            // Same three-way choice as CopyConnectionUserNamePassword. When both values are empty,
            // the empty password is what gets copied.
            if (userNameOk && passwordOk)
            {
                result = ClipboardManager.Copy(engine, new[] { (userName, false), (password, false) }, true);
            }
            else if (userNameOk)
            {
                result = ClipboardManager.Copy(engine, userName);
            }
            else
            {
                result = ClipboardManager.Copy(engine, password);
            }

            if (result)
            {
                // These record calls take no description, since nothing was resolved into a
                // CredentialInfo.
                if (userNameOk)
                    DataEntryConnectionTypeManager.TouchCopyUserName(engine, connection, prompt);
                if (passwordOk)
                    DataEntryConnectionTypeManager.TouchCopyPassword(engine, connection, prompt);
                
                // DataEntry items of the Email type get email-worded tooltips. The icons are the
                // same ones the user name variants use.
                if (connection.ConnectionType == ConnectionType.DataEntry && connection.DataEntry.HasType(DataEntryConnectionType.Email))
                {
                    if (userNameOk && passwordOk)
                    {
                        TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.EmailAndPasswordWereCopiedToTheClipboard, ImageResources.GetSvgLargeImage(SvgNames.CopyUserNamePassword, ImagePaletteType.Main, ImageEffect.None));
                    }
                    else if(userNameOk)
                    {
                        TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.EmailWasCopiedInTheClipboard, ImageResources.GetSvgLargeImage(SvgNames.CopyUserName, ImagePaletteType.Main, ImageEffect.None));
                    }
                    else
                    {
                        TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.PasswordWasCopiedInTheClipboard, ImageResources.GetSvgLargeImage(SvgNames.CopyPassword, ImagePaletteType.Main, ImageEffect.None));
                    }
                }
                else
                {
                    if (userNameOk && passwordOk)
                    {
                        TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UserNameAndPasswordWereCopiedToTheClipboard, ImageResources.GetSvgLargeImage(SvgNames.CopyUserNamePassword, ImagePaletteType.Main, ImageEffect.None));
                    }
                    else if (userNameOk)
                    {
                        TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UserNameWasCopiedInTheClipboard, ImageResources.GetSvgLargeImage(SvgNames.CopyUserName, ImagePaletteType.Main, ImageEffect.None));
                    }
                    else
                    {
                        TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.PasswordWasCopiedInTheClipboard, ImageResources.GetSvgLargeImage(SvgNames.CopyPassword, ImagePaletteType.Main, ImageEffect.None));
                    }
                }
            }

            //CheckIn if mode is "Copy or Show with Check Out"
            var checkoutInfo = ConnectionStateManager.GetCheckoutInfo(engine, connection);
            var engineUserId = engine.Context.User.UserID;
            if (checkoutInfo.CheckoutMode == CheckOutMode.CopyOrShowWithCheckOut && checkoutInfo.IsCheckedOutByMe(engineUserId))
                ActionManager.CheckIn(engine, connection, true, engineUserId.HasValue ? new[] { engineUserId.Value } : null);

            return true;
        }
        

        /// <summary>
        /// Saves the connection and then every connection registered in
        /// engine.VirtualGroupsDictionary under its GroupMain path, each through
        /// ConnectionManager.SaveConnection with the same arguments.
        /// </summary>
        private static void ConvertVirtualFolder(ConnectionEngine engine, Connection connection)
        {
            var dataSource = engine.DataSource;

            // The parent is saved first, before any of the connections found under its path.
            ConnectionManager.SaveConnection(dataSource, connection, null, true, true);
            
            foreach (var child in engine.VirtualGroupsDictionary)
            {
                // The match is ordinal, so case-sensitive, and needs the trailing backslash.
                // Example: GroupMain "A\B" matches key "A\B\C" but not "A\BC" or "A\B" itself.
                if (child.Key.StartsWith(connection.GroupMain + "\\", StringComparison.Ordinal))
                {
                    // Entries whose Target is not a Connection are skipped.
                    if (child.Value.Target is Connection merde)
                    {
                        ConnectionManager.SaveConnection(dataSource, merde, null, true, true);
                    }
                }
            }
        }

        // Entry
        private static bool CopyEntryUserNameAndPassword(ConnectionEngine engine, Connection connection)
        {
            // Copies user name and password for Credential or Entry connections. The password
            // comes from the resolved credential for Credential types and from ExtractPassword
            // otherwise. The user name is always read through ExtractUserName.
            EngineCurrencyManager.AssertNotNull(ref engine);
            
            if (connection == null)
            {
                return false;
            }

            if (!CanCopyUserName(engine, connection) || !CanCopyPassword(engine, connection))
                return false;

            // Only Credential and Entry connection types are accepted; every other type returns
            // false.
            if (connection.ConnectionType != ConnectionType.Credential && connection.ConnectionType != ConnectionType.Entry)
                return false;

            OpenSessionComment prompt;
            if (!ConnectionManager.TryGetMessagePasswordViewed(engine, connection, out prompt))
                return false;


            if (!ConnectionStatusUIManager.ProcessStatus(engine, connection, true))
                return false;

            if (connection.ConnectionType == ConnectionType.DataEntry && connection.DataEntry.PasswordForAdministrator && !engine.Context.IsAdministrator)
            {
                UIManager.ShowWarningMessage(MsgResources.ThePasswordIsOnlyAvailableForAnAdministrator);
                return false;
            }

            string password;
            string description = string.Empty;
            if (connection.ConnectionType == ConnectionType.Credential)
            {
                CredentialInfo credentialInfo = null;

                try
                {
                    // The credential branch gives the password and the description; the user name
                    // is still taken below from the connection itself.
                    credentialInfo = CredentialTypeManager.GetCredentialResolved(engine, connection.Clone(true), connection.ID.ToString());
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                }

                if (credentialInfo is null)
                    return false;

                // A protected credential shows the warning tooltip and stops before the clipboard
                // is written.
                if (!credentialInfo.CanUseInsecure)
                {
                    TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UnableToCopyToTheClipboardTheValueIsProtected, ImageResources.GetSvgLargeImage(SvgNames.Warning, ImagePaletteType.Small, ImageEffect.None));
                    return false;
                }

                password = credentialInfo.Password;
                description = credentialInfo.Description;
            }
            else
            {
                // For Entry connections the description stays empty, so the record calls below
                // receive "".
                password = ConnectionManager.ExtractPassword(engine, connection, CredentialResolveMode.Optimized, false, null, null);
            }
            
            var userName = ConnectionManager.ExtractUserName(engine, connection);
            
            bool result;
            bool userNameOk = !string.IsNullOrEmpty(userName);
            bool passwordOk = !string.IsNullOrEmpty(password);

            // Same three-way clipboard choice as the other combined copies: both present →
            // two-item copy, only the user name → it alone, otherwise the password, even if empty.
            if (userNameOk && passwordOk)
            {
                result = ClipboardManager.Copy(engine, new[] { (userName, false), (password, false) }, true);
            }
            else if (userNameOk)
            {
                result = ClipboardManager.Copy(engine, userName);
            }
            else
            {
                result = ClipboardManager.Copy(engine, password);
            }

            if (result)
            {
                // The description is passed whether or not the credential branch set it.
                if (userNameOk)
                    DataEntryConnectionTypeManager.TouchCopyUserName(engine, connection, prompt, description);
                if (passwordOk)
                    DataEntryConnectionTypeManager.TouchCopyPassword(engine, connection, prompt, description);
                
                if (userNameOk && passwordOk)
                {
                    TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UserNameAndPasswordWereCopiedToTheClipboard, ImageResources.GetSvgLargeImage(SvgNames.CopyUserNamePassword, ImagePaletteType.Main, ImageEffect.None));
                }
                else if (userNameOk)
                {
                    TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UserNameWasCopiedInTheClipboard, ImageResources.GetSvgLargeImage(SvgNames.CopyUserName, ImagePaletteType.Main, ImageEffect.None));
                }
                else
                {
                    TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.PasswordWasCopiedInTheClipboard, ImageResources.GetSvgLargeImage(SvgNames.CopyPassword, ImagePaletteType.Main, ImageEffect.None));
                }
            }

            //CheckIn if mode is "Copy or Show with Check Out"
            var checkoutInfo = ConnectionStateManager.GetCheckoutInfo(engine, connection);
            // The same check-in rule as every copy above, run regardless of the clipboard result.
            var engineUserId = engine.Context.User.UserID;
            if (checkoutInfo.CheckoutMode == CheckOutMode.CopyOrShowWithCheckOut && checkoutInfo.IsCheckedOutByMe(engineUserId))
                ActionManager.CheckIn(engine, connection, true, engineUserId.HasValue ? new[] { engineUserId.Value } : null);

            return true;
        }
    }
}
