/*
 * Edits a connection's Passwordstate credential settings on macOS and keeps the model's selected
 * password list and password consistent with the current server URL, port and API key. Its
 * exported properties send change notifications, so key-value observers such as bindings see
 * updates when SetControlStates recomputes them. When observed credential values change,
 * ObserveValue asks a PasswordstateReader about the key and its lists. It then clears or
 * auto-selects entries through SetPasswordList and SetPassword. Button actions check their inputs
 * with CheckParameters first, then open selection sheets or re-fetch the stored entries from the
 * server.
 */
using System;

using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Client;
using System.Collections.Generic;
using CoreGraphics;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Registered with the Objective-C runtime under its class name so the native side can create
    /// and message it.
    /// </summary>
    [RegisterAttribute("PasswordstateCredentialSettingsViewController")]
    [Client.EditorForTypeDescriptor(typeof(PasswordstateCredentialResolverConnectionTypeDescriptor))]
    public class PasswordstateCredentialSettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Called by the runtime when it wraps an existing native instance; it adds no setup of its
        /// own.
        /// </summary>
        public PasswordstateCredentialSettingsViewController(IntPtr handle) : base (handle)
        {
        }
        
        /// <summary>
        /// Called when the controller is unarchived from a nib.
        /// </summary>
        [Export("initWithCoder:")]
        public PasswordstateCredentialSettingsViewController (NSCoder coder) : base (coder)
        {
        }
        
        /// <summary>
        /// Used when code builds the editor for a connection type descriptor; the descriptor and
        /// the main bundle go to the base class.
        /// </summary>
        public PasswordstateCredentialSettingsViewController(IConnectionTypeDescriptor descriptor) : base (descriptor, A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(60049), NSBundle.MainBundle)
        {
        }

        [Outlet]
        RDMPasswordView pvPassword { get; set; }

        [Outlet]
        NSTabView tabView { get; set; }

        /// <summary>
        /// Disposes each outlet and sets it to null, so later code sees a missing outlet rather
        /// than a disposed native object.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }

            if (tabView != null)
            {
                tabView.Dispose();
                tabView = null;
            }
        }

        /// <summary>
        /// Backing field for CanBrowsePassword; stays false until SetControlStates runs.
        /// </summary>
        bool _canBrowsePassword = false;

        [Export("canBrowsePassword")]
        public bool CanBrowsePassword
        {
            get
            {
                return _canBrowsePassword;
            }
            // WillChangeValue and DidChangeValue must bracket the assignment with the same key, or
            // observers get no notification or an unbalanced one; the four setters below follow
            // the same pattern.
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(59582));
                _canBrowsePassword = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(59582));
            }
        }

        bool _canBrowsePasswordList = false;

        [Export("canBrowsePasswordList")]
        public bool CanBrowsePasswordList
        {
            get
            {
                return _canBrowsePasswordList;
            }
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(59617));
                _canBrowsePasswordList = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(59617));
            }
        }

        bool _hasPasswordstateWebUrl = false;
        
        [Export("hasPasswordstateWebUrl")]
        public bool HasPasswordstateWebUrl
        {
            get
            {
                return _hasPasswordstateWebUrl;
            }
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(59660));
                _hasPasswordstateWebUrl = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(59660));
            }
        }

        /// <summary>
        /// Set from CheckIfCodeChanged; when true, browsing and clearing the password list are
        /// blocked.
        /// </summary>
        bool _isPasswordListKey = false;
        
        [Export("isPasswordListKey")]
        public bool IsPasswordListKey
        {
            get
            {
                return _isPasswordListKey;
            }
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(59705));
                _isPasswordListKey = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(59705));
            }
        }

        /// <summary>
        /// Image of the selected list, converted from the list's own image in SetPasswordList; null
        /// when no list is selected.
        /// </summary>
        NSImage _passwordListImage;

        [Export("passwordListImage")]
        public NSImage PasswordListImage
        {
            get
            {
                return _passwordListImage;
            }
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(59740));
                _passwordListImage = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(59740));
            }
        }

        /// <summary>
        /// Hides the base View with a typed cast, which throws if the loaded view is of another
        /// type.
        /// </summary>
        public PasswordstateCredentialSettingsView View => (PasswordstateCredentialSettingsView)base.View;

        /// <summary>
        /// Clone of the connection settings that were last used to query the key type; null until
        /// the first CheckIfCodeChanged call.
        /// </summary>
        CredentialsConnection _codeChangeHistory;

        /// <summary>
        /// Cached answer to whether the last queried key is a password-list key; it is forced to
        /// true when the query throws.
        /// </summary>
        bool _shouldVerifyApiKeyType = true;

        /// <summary>
        /// Handles three key paths, and only for changes raised by ConnectionModel.Credentials. The
        /// first two just recompute control states. The third checks the stored selection against
        /// the server. Any other notification goes to the base class.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
        {
            if ((string)keyPath == A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(59814))
            {
                if (ofObject == ConnectionModel.Credentials)
                {
                    SetControlStates();

                    return;
                }
            }

            if ((string)keyPath == A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(45486))
            {
                if (ofObject == ConnectionModel.Credentials)
                {
                    SetControlStates();
                    return;
                }
            }

            if ((string)keyPath == A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(59775))
            {
                if (ofObject == ConnectionModel.Credentials)
                {
                    // Each check below stops at the first mismatch it finds. The finally block
                    // still recomputes control states, and exceptions thrown by the reader are
                    // discarded.
                    try
                    {
                        PasswordstateReader passwordstateReader = new PasswordstateReader(ConnectionModel.Credentials.CredentialsConnection);
                        
                        var apiKey = passwordstateReader.GetRDMAPIKeyType();

                        // A key that is neither a system key nor a password-list key cannot list
                        // entries, so the list is cleared, which also clears the password.
                        if (!apiKey.IsSystemApiKey && !apiKey.IsPasswordListKey)
                        {
                            SetPasswordList(null);
                            return;
                        }

                        var passwordLists = passwordstateReader.GetPasswordLists();

                        // With a non-system key that sees exactly one list, that list is selected
                        // automatically. For example, if the stored ID is 3 and the only list has
                        // ID 7, list 7 is set and the password cleared. If the stored ID is
                        // already 7, the method falls through to the checks below.
                        if (!passwordstateReader.IsSystemApiKey() && passwordLists.Count() == 1)
                        {
                            var currentPasswordList = passwordLists.FirstOrDefault();

                            if (currentPasswordList != null && currentPasswordList.PasswordListID != ConnectionModel.Credentials.PasswordstatePasswordListID)
                            {
                                SetPasswordList(passwordLists.FirstOrDefault());
                                SetPassword(null);
                                return;
                            }
                        }

                        //Check if Password List Exists
                        if (!passwordLists.Any((x) => x.PasswordListID == ConnectionModel.Credentials.PasswordstatePasswordListID))
                        {
                            // The stored list ID is not among the returned lists, so the list and
                            // the password are cleared together.
                            SetPasswordList(null);
                            return;
                        }

                        // The stored password ID must appear in GetPasswords; otherwise only the
                        // password is cleared and the list is kept.
                        if (!passwordstateReader.GetPasswords().Any((x) => x.PasswordID == ConnectionModel.Credentials.PasswordstatePasswordID))
                        {
                            SetPassword(null);
                            return;
                        }
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        // Runs after every early return and after a caught exception, so the
                        // control states always match the model as it now stands.
                        SetControlStates();
                    }
                    return;
                }
            }

            base.ObserveValue(keyPath, ofObject, change, context);
        }

        public override bool OnBeforeOKClick()
        {
            // Adds no checks of its own; the base class result decides whether OK proceeds.
            if (!base.OnBeforeOKClick())
                return false;

            return true;
        }

        /// <summary>
        /// Order matters here. IsPasswordListKey is set first because CanBrowsePasswordList reads
        /// it. HasPasswordstateWebUrl is set before both Can flags. For example, with a URL and key
        /// set and a list-key result, list browsing is off. Password browsing still depends on a
        /// non-empty list name.
        /// </summary>
        public void SetControlStates()
        {
            IsPasswordListKey = CheckIfCodeChanged();

            HasPasswordstateWebUrl = !string.IsNullOrEmpty(ConnectionModel.Credentials.PasswordstateWebUrl);
            CanBrowsePasswordList = HasPasswordstateWebUrl && !string.IsNullOrEmpty(ConnectionModel.Credentials.PasswordstateAPIKey) && !IsPasswordListKey;

            CanBrowsePassword = HasPasswordstateWebUrl && !string.IsNullOrEmpty(ConnectionModel.Credentials.PasswordstateAPIKey) && !string.IsNullOrEmpty(ConnectionModel.Credentials.PasswordstatePasswordListName);

            // Tab 0 is shown in ApiKey mode and tab 1 in any other mode.
            if (ConnectionModel.Credentials.PasswordstateApiMode.Value == (int)PasswordStateApiMode.ApiKey)
            {
                tabView.Select(tabView.Item(0));
            }
            else
            {
                tabView.Select(tabView.Item(1));
            }
        }

        /// <summary>
        /// Stops observing the two key paths only if the base release succeeds; on failure it
        /// returns false and leaves the observers registered.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            ConnectionModel.Credentials.RemoveObserver(this, A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(45486), IntPtr.Zero);
            ConnectionModel.Credentials.RemoveObserver(this, A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(59775), IntPtr.Zero);

            return true;
        }

        string GetPasswordstateWebUrl()
        {
            try
            {
                return $"{ConnectionModel.Credentials.PasswordstateWebUrl}:{ConnectionModel.Credentials.PasswordstatePort}";
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The ID and name are reset first, so a null entry or an entry whose ID is -1 leaves no
        /// password selected. A null entry returns before control states are recomputed.
        /// </summary>
        private void SetPassword(RDMPassword password)
        {
            ConnectionModel.Credentials.PasswordstatePasswordID = -1;
            ConnectionModel.Credentials.PasswordstatePasswordName = string.Empty;

            if (password == null)
                return;

            if (password.PasswordID != -1)
            {
                ConnectionModel.Credentials.PasswordstatePasswordID = password.PasswordID;
                ConnectionModel.Credentials.PasswordstatePasswordName = password.ToString();
            }

            SetControlStates();
        }

        /// <summary>
        /// A null list clears the list, its image and the password without recomputing control
        /// states. For a non-null list, the password is kept only when the ID is unchanged and not
        /// -1. For example, stored 3 and new 3 keeps it, while new 5 clears it. The list fields are
        /// then reset and refilled only for a real ID.
        /// </summary>
        private void SetPasswordList(RDMPasswordList passwordList)
        {
            if (passwordList == null)
            {
                ConnectionModel.Credentials.PasswordstatePasswordListID = -1;
                ConnectionModel.Credentials.PasswordstatePasswordListName = string.Empty;
                ConnectionModel.Credentials.PasswordstatePasswordListCustomImage = null;
                PasswordListImage = null;

                ConnectionModel.Credentials.PasswordstatePasswordID = -1;
                ConnectionModel.Credentials.PasswordstatePasswordName = string.Empty;
                return;
            }
            else
            {
                if (ConnectionModel.Credentials.PasswordstatePasswordListID != passwordList.PasswordListID || passwordList.PasswordListID == -1)
                {
                    ConnectionModel.Credentials.PasswordstatePasswordID = -1;
                    ConnectionModel.Credentials.PasswordstatePasswordName = string.Empty;
                }

                ConnectionModel.Credentials.PasswordstatePasswordListID = -1;
                ConnectionModel.Credentials.PasswordstatePasswordListName = string.Empty;
                ConnectionModel.Credentials.PasswordstatePasswordListCustomImage = null;
                PasswordListImage = null;

                if (passwordList.PasswordListID != -1)
                {
                    ConnectionModel.Credentials.PasswordstatePasswordListID = passwordList.PasswordListID;
                    ConnectionModel.Credentials.PasswordstatePasswordListName = passwordList.ToString();
                    ConnectionModel.Credentials.PasswordstatePasswordListCustomImage = passwordList.CustomImage;
                    PasswordListImage = passwordList.Image.ToNSImage();
                }
            }

            SetControlStates();
        }
        
        /// <summary>
        /// CheckParameters shows its own error. When validation fails, the reader's LastError
        /// message is shown if one exists; otherwise the method returns false silently. The success
        /// message appears only when showOnSuccess is true.
        /// </summary>
        bool ValidateApiKey(bool showOnSuccess = true)
        {
            if (!CheckParameters())
                return false;

            PasswordstateReader passwordstateReader = new PasswordstateReader(ConnectionModel.Credentials.CredentialsConnection);

            if (passwordstateReader.Validate())
            {
                if (showOnSuccess)
                    Kernel.UIService.ShowMessage(MsgResources.ValidationSuccessful);

                return true;
            }
            else if (passwordstateReader.LastError != null)
            {
                Kernel.UIService.ShowErrorMessage(passwordstateReader.LastError.Message, false);
            }

            return false;
        }

        /// <summary>
        /// The server URL is always required. The API key is required only in ApiKey mode, so other
        /// modes pass with an empty key.
        /// </summary>
        bool CheckParameters()
        {
            if (string.IsNullOrEmpty(ConnectionModel.Credentials.PasswordstateWebUrl))
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.TheServerUrlIsRequired, false);
                return false;
            }

            if (string.IsNullOrEmpty(ConnectionModel.Credentials.PasswordstateAPIKey))
            {
                if (ConnectionModel.Credentials.PasswordstateApiMode.Value == (int)PasswordStateApiMode.ApiKey)
                {
                    Kernel.UIService.ShowErrorMessage(MsgResources.PasswordstateApiKeyIsRequired, false);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The server is queried only when the API key, URL or port differ from the cached clone.
        /// For example, changing the port from 9119 to 9120 triggers a new query. The clone is
        /// taken before the query, so a failed query keeps returning true until one of those three
        /// values changes.
        /// </summary>
        bool CheckIfCodeChanged()
        {
            try
            {
                if (_codeChangeHistory != null && _codeChangeHistory.PasswordstateAPIKey == ConnectionModel.Credentials.CredentialsConnection.PasswordstateAPIKey
                    && _codeChangeHistory.PasswordstateWebUrl == ConnectionModel.Credentials.CredentialsConnection.PasswordstateWebUrl
                        && _codeChangeHistory.PasswordstatePort == ConnectionModel.Credentials.CredentialsConnection.PasswordstatePort)
                {
                    return _shouldVerifyApiKeyType;
                }

                _codeChangeHistory = ConnectionModel.Credentials.CredentialsConnection.Clone();
                PasswordstateReader passwordstateReader = new PasswordstateReader(_codeChangeHistory);

                var apiKey = passwordstateReader.GetRDMAPIKeyType();

                _shouldVerifyApiKeyType = apiKey.IsPasswordListKey;

                return _shouldVerifyApiKeyType;
            }
            catch
            {
                _shouldVerifyApiKeyType = true;
                return true;
            }
        }

        #region Events

        /// <summary>
        /// Opens the server's API help page at the joined URL with "/help?ss=API" appended; the
        /// browser service's result is not used.
        /// </summary>
        [Action("butApiKeyHelpClick:")]
        void butApiKeyHelpClick(NSObject sender)
        {
            string url = GetPasswordstateWebUrl();

            if (string.IsNullOrEmpty(url))
                return;

            url = $"{url}/help?ss=API";

            var result = Kernel.WebBrowserService.OpenBrowser(url);
        }

        /// <summary>
        /// Shows the list picker as a sheet and applies the chosen list only on OK; the using block
        /// disposes the picker afterwards.
        /// </summary>
        [Action("butBrowsePasswordListsClick:")]
        void butBrowsePasswordListsClick(NSObject sender)
        {
            if (!CheckParameters())
                return;

            using (SelectPasswordstatePasswordListEntryViewController selectPasswordstatePasswordListEntryViewController = new SelectPasswordstatePasswordListEntryViewController(ConnectionModel.Credentials.CredentialsConnection))
            {
                if (selectPasswordstatePasswordListEntryViewController.RunSheetForController() == System.Windows.Forms.DialogResult.OK)
                {
                    var list = selectPasswordstatePasswordListEntryViewController.CurrentPasswordList;

                    SetPasswordList(list);
                }
            }
        }

        /// <summary>
        /// Shows the password picker as a sheet and stores the chosen entry only on OK.
        /// </summary>
        [Action("butBrowsePasswordsClick:")]
        void butBrowsePasswordsClick(NSObject sender)
        {
            if (!CheckParameters())
                return;

            using (SelectPasswordstatePasswordEntryViewController selectPasswordstatePasswordEntryViewController = new SelectPasswordstatePasswordEntryViewController(ConnectionModel.Credentials.CredentialsConnection))
            {
                if (selectPasswordstatePasswordEntryViewController.RunSheetForController() == System.Windows.Forms.DialogResult.OK)
                {
                    var passwordName = selectPasswordstatePasswordEntryViewController.CurrentPassword;
                    SetPassword(passwordName);
                }
            }
        }

        [Action("butClearPasswordClick:")]
        void butClearPasswordClick(NSObject sender)
        {
            // Clearing does nothing while PromptForCredential is set.
            if (ConnectionModel.Credentials.PromptForCredential)
                return;

            ConnectionModel.Credentials.PasswordstatePasswordName = string.Empty;
            ConnectionModel.Credentials.PasswordstatePasswordID = -1;
            SetControlStates();
        }

        [Action("butClearPasswordListClick:")]
        void butClearPasswordListClick(NSObject sender)
        {
            // Also blocked while the key is a password-list key, which matches
            // CanBrowsePasswordList being false in that case. Clearing the list always clears the
            // password as well.
            if (IsPasswordListKey || ConnectionModel.Credentials.PromptForCredential)
                return;

            ConnectionModel.Credentials.PasswordstatePasswordListName = string.Empty;
            ConnectionModel.Credentials.PasswordstatePasswordListID = -1;
            ConnectionModel.Credentials.PasswordstatePasswordListCustomImage = null;
            PasswordListImage = null;
            ConnectionModel.Credentials.PasswordstatePasswordName = string.Empty;
            ConnectionModel.Credentials.PasswordstatePasswordID = -1;

            SetControlStates();
        }

        [Action("butOpenWebsiteClick:")]
        void butOpenWebsiteClick(NSObject sender)
        {
            string url = GetPasswordstateWebUrl();

            if (string.IsNullOrEmpty(url))
                return;

            // Opens the joined "url:port" address; the browser service's result is ignored.
            var result = Kernel.WebBrowserService.OpenBrowser(url);
        }

        /// <summary>
        /// Re-fetches the stored list by ID and applies it again, which refreshes its name and
        /// image. The same ID keeps the selected password, and a null result clears everything.
        /// </summary>
        [Action("butRefreshPasswordListsClick:")]
        void butRefreshPasswordListsClick(NSObject sender)
        {
            if (!CheckParameters())
                return;

            var reader = new PasswordstateReader(ConnectionModel.Credentials.CredentialsConnection);
            SetPasswordList(reader.GetPasswordList(ConnectionModel.Credentials.PasswordstatePasswordListID));
        }

        /// <summary>
        /// Re-fetches the stored password by ID; a null result or an ID of -1 leaves the password
        /// cleared.
        /// </summary>
        [Action("butRefreshPasswordsClick:")]
        void butRefreshPasswordsClick(NSObject sender)
        {
            if (!CheckParameters())
                return;

            PasswordstateReader passwordstateReader = new PasswordstateReader(ConnectionModel.Credentials.CredentialsConnection);

            SetPassword(passwordstateReader.GetPassword(ConnectionModel.Credentials.PasswordstatePasswordID));
        }

        [Action("butValidateClick:")]
        void butValidateClick(NSObject sender)
        {
            // Runs validation with the default showOnSuccess, so success is reported to the user.
            ValidateApiKey();
        }

        #endregion
    }
}
