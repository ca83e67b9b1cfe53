/*
 * Edits the Passwordstate credential settings of the user's account, with three modes: off,
 * manually entered username, domain and password, or a reference to an existing credential entry
 * by ID. AwakeFromNib reads the stored mode and values from DataSourceManager.UserSettings into
 * KVO-compliant properties, binds the password field and selects the matching tab. A key-value
 * observer on selectedCredentialsMode keeps the tab view in step with the chosen mode.
 * OnBeforeOKClick writes back only the fields belonging to the chosen mode, blanks the rest, and
 * saves the settings. An entry-ID mode with no selected credential blocks the save.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AppKit;

using Foundation;

using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager {
    [Register("PasswordStateMyAccountSettingsViewController")]
    public class PasswordStateMyAccountSettingsViewController : BaseViewController {

        /// <summary>
        /// Cached array of PasswordStateCredentialModel wrappers for the popup. It stays null until
        /// the getter first runs.
        /// </summary>
        NSArray _availableCredentials;
        [Export("availableCredentials")]
        NSArray AvailableCredentials {
            // Built once from the current UI engine's credential entries, keeping the raw
            // Connection array in _credentials. Later reads return the cached array until the
            // setter replaces it.
            get {
                if (_availableCredentials == null) {
                    _credentials = EngineCurrencyManager.CurrentUIEngine.CredentialsAndCredentialDataEntries;

                    var list = new List<PasswordStateCredentialModel>();
                    foreach (var credential in _credentials) {
                        list.Add(new PasswordStateCredentialModel(credential));
                    }

                    _availableCredentials = NSArray.FromNSObjects(list.ToArray());
                }

                return _availableCredentials;
            }
            // Raises will/did-change notifications so bound controls reload the list.
            set {
                WillChangeValue("availableCredentials");
                _availableCredentials =  value;
                DidChangeValue("availableCredentials");
            }
        }

        /// <summary>
        /// Mode choices as EnumValueModel objects, built once from _availableCredentialsModesEnum
        /// and never replaced, since there is no setter.
        /// </summary>
        NSArray _availableCredentialsModes;
        [Export("availableCredentialsModes")]
        NSArray AvailableCredentialsModes {
            get {
                if (_availableCredentialsModes == null)
                {
                    // The first GetEnumValues call yields models whose Value fields are cast back
                    // into a CredentialMode list. That list is then passed to the second call,
                    // which produces the cached array.
                    var modesEnumValueModel = UIHelper.GetEnumValues<CredentialMode>(_availableCredentialsModesEnum, null).ToManagedArray<EnumValueModel>();
                    List<CredentialMode> modesEnum = new List<CredentialMode>();

                    foreach (var item in modesEnumValueModel)
                    {
                        var modeEnum = (CredentialMode)item.Value;
                        modesEnum.Add(modeEnum);
                    }

                    _availableCredentialsModes = UIHelper.GetEnumValues<CredentialMode>(modesEnum, null);
                }

                return _availableCredentialsModes;
            }
        }

        /// <summary>
        /// Domain, password and username are wrapped in will/did-change notifications so bound
        /// controls and this controller see the same value.
        /// </summary>
        string _domain;
        [Export("domain")]
        string Domain {
            get {
                return _domain;
            }
            set {
                WillChangeValue("domain");
                _domain = value;
                DidChangeValue("domain");
            }
        }

        string _password;
        [Export("password")]
        string Password {
            get {
                return _password;
            }
            set {
                WillChangeValue("password");
                _password = value;
                DidChangeValue("password");
            }
        }

        /// <summary>
        /// Bound selection for the credential popup. The getter maps the stored model to the list
        /// element with the same Id.
        /// </summary>
        [Export("selectedPopUpCredential")]
        PasswordStateCredentialModel SelectedPopUpCredential {
            get {
                // Reading AvailableCredentials here forces the list to load even when nothing is
                // selected.
                PasswordStateCredentialModel[] availableCredentials = AvailableCredentials.ToManagedArray<PasswordStateCredentialModel>();

                if (_passwordStateCredential == null)
                {
                    return null;
                }

                // Returns the array's own instance rather than the stored one. It is null when the
                // stored Id matches no available credential, e.g. after browsing to an entry
                // outside the list.
                return availableCredentials.FirstOrDefault(a => a.Id == _passwordStateCredential.Id);
            }
            set
            {
                WillChangeValue("selectedPopUpCredential");
                _passwordStateCredential = value;
                DidChangeValue("selectedPopUpCredential");
            }
        }

        /// <summary>
        /// Maps between the EnumValueModel shown by the control and the _credentialsMode field.
        /// </summary>
        [Export("selectedCredentialsMode")]
        EnumValueModel SelectedCredentialsMode
        {
            get {
                return AvailableCredentialsModes.ToManagedArray<EnumValueModel>().FirstOrDefault(a => (a.Value == (int)_credentialsMode));
            }
            set {
                WillChangeValue("selectedCredentialsMode");
                // A null value or an integer that is not a defined CredentialMode falls back to
                // Off instead of throwing.
                if (value == null || !Enum.IsDefined(typeof(CredentialMode), value.Value))
                {
                    _credentialsMode = CredentialMode.Off;
                }
                else
                {
                    _credentialsMode = (CredentialMode)value.Value;
                }

                DidChangeValue("selectedCredentialsMode");
            }
        }


        string _userName;
        [Export("userName")]
        string UserName {
            get {
                return _userName;
            }
            set {
                WillChangeValue("userName");
                _userName = value;
                DidChangeValue("userName");
            }
        }

        /// <summary>
        /// Native-handle, coder and nib-name constructors; the parameterless one loads the nib of
        /// the same name from the main bundle.
        /// </summary>
        public PasswordStateMyAccountSettingsViewController(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public PasswordStateMyAccountSettingsViewController(NSCoder coder) : base(coder) { }

        public PasswordStateMyAccountSettingsViewController() : base("PasswordStateMyAccountSettingsViewController", NSBundle.MainBundle) { }

        public new PasswordStateMyAccountSettingsView View => (PasswordStateMyAccountSettingsView)base.View;

        /// <summary>
        /// The three modes offered to the user, in the order passed to UIHelper.GetEnumValues.
        /// </summary>
        readonly CredentialMode[] _availableCredentialsModesEnum = new CredentialMode[]
        {
            CredentialMode.EntryID,
            CredentialMode.Manual,
            CredentialMode.Off
        };

        /// <summary>
        /// Raw connections filled as a side effect of the AvailableCredentials getter.
        /// </summary>
        Connection[] _credentials;
        /// <summary>
        /// Current mode: loaded from settings in AwakeFromNib, changed through
        /// SelectedCredentialsMode, persisted in OnBeforeOKClick.
        /// </summary>
        CredentialMode _credentialsMode;
        /// <summary>
        /// Backing store for SelectedPopUpCredential; may be an instance not contained in
        /// AvailableCredentials.
        /// </summary>
        PasswordStateCredentialModel _passwordStateCredential;

        public override void AwakeFromNib() {
            base.AwakeFromNib();

            hvHeader.Image = ImageResources.CredentialPasswordstateLarge;
            hvHeader.Title = UIResources.mnuPasswordstate;

            // The mode must be loaded before OnInit and the tab selection below, since both switch
            // on it.
            _credentialsMode = DataSourceManager.UserSettings.PasswordstateCredentialMode;


            // ContinuouslyUpdatesValue pushes each edit into Password immediately rather than only
            // when editing ends.
            pvPassword.TextField.Bind("value", this, "password", new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true });
            pvPassword.ShowToggleButton = true;
            pvPassword.ShowOptionButton = false;

            // Fills the fields for the stored mode before the observer exists, so these
            // assignments trigger no tab change.
            OnInit();

            // Observer
            ObservingHandler.StartObserving(this, "selectedCredentialsMode", Foundation.NSKeyValueObservingOptions.New, OnSelectedCredentialsModeValueChanged);

            // Select
            OnSelectWithCredentialMode();

            var availableCredentialsModes = AvailableCredentialsModes.ToManagedArray<EnumValueModel>();

            // Setting the mode after the observer is registered fires
            // OnSelectedCredentialsModeValueChanged, and it notifies bindings so the mode control
            // shows the stored choice.
            SelectedCredentialsMode = availableCredentialsModes.FirstOrDefault(a => a.Value == (int)_credentialsMode);


            // Replaces the model created in OnInit with the list's own instance whose Id equals
            // the stored credential ID, or with null if none matches.
            if (_credentialsMode == CredentialMode.EntryID)
            {
                var credentials = AvailableCredentials.ToManagedArray<PasswordStateCredentialModel>();
                SelectedPopUpCredential = credentials.FirstOrDefault(a => a.Id == DataSourceManager.UserSettings.PasswordstateCredentialID);
            }
        }

        /// <summary>
        /// Observer callback; the key, object and change dictionary are ignored and the tab is
        /// chosen from _credentialsMode.
        /// </summary>
        private void OnSelectedCredentialsModeValueChanged(string k, NSObject o, NSDictionary d)
        {
            OnSelectWithCredentialMode();
        }

        private void OnInit()
        {
            switch (_credentialsMode)
            {
                case CredentialMode.Manual:
                    UserName = DataSourceManager.UserSettings.PasswordstateUsername;
                    Domain = DataSourceManager.UserSettings.PasswordstateDomain;
                    Password = DataSourceManager.UserSettings.PasswordstatePassword;
                    break;
                case CredentialMode.EntryID:
                    Connection credential = EngineCurrencyManager.DataSourceEngine.FindConnection(DataSourceManager.UserSettings.PasswordstateCredentialID);
                    SelectedPopUpCredential = new PasswordStateCredentialModel(credential);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Tab indices are fixed: 0 Off, 1 Manual, 2 EntryID. Any other mode leaves the current tab
        /// selected.
        /// </summary>
        private void OnSelectWithCredentialMode()
        {
            switch (_credentialsMode)
            {
                case CredentialMode.Off:
                    tabsVCredentialsMode.SelectAt(0);
                    break;
                case CredentialMode.Manual:
                    tabsVCredentialsMode.SelectAt(1);
                    break;
                case CredentialMode.EntryID:
                    tabsVCredentialsMode.SelectAt(2);
                    break;
                default:
                    break;
            }
        }

        [Action("browseCredential_Click:")]
        void OnBrowseCredential(NSObject arguments)
        {
            // A null result leaves the current selection untouched.
            Connection entry = ActionManager.BrowseCredentials(null);

            if (entry != null)
            {
                SelectedPopUpCredential = new PasswordStateCredentialModel(entry);
            }
        }

        /// <summary>
        /// Persists the settings when OK is pressed. Returning false refuses the OK.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // The mode is assigned before the per-mode validation, so it is already set in
            // UserSettings even when the entry-ID check below returns false.
            DataSourceManager.UserSettings.PasswordstateCredentialMode = _credentialsMode;

            switch (_credentialsMode)
            {
                // Each mode clears the fields it does not use. For example, switching from Manual
                // to EntryID wipes the stored username, domain and password.
                case CredentialMode.Off:
                    DataSourceManager.UserSettings.PasswordstatePassword = String.Empty;
                    DataSourceManager.UserSettings.PasswordstateDomain = String.Empty;
                    DataSourceManager.UserSettings.PasswordstateUsername = String.Empty;
                    DataSourceManager.UserSettings.PasswordstateCredentialID = String.Empty;
                    break;
                case CredentialMode.Manual:
                    DataSourceManager.UserSettings.PasswordstatePassword = Password;
                    DataSourceManager.UserSettings.PasswordstateDomain = Domain;
                    DataSourceManager.UserSettings.PasswordstateUsername = UserName;
                    DataSourceManager.UserSettings.PasswordstateCredentialID = String.Empty;
                    break;
                case CredentialMode.EntryID:
                    // SelectedPopUpCredential is null both when nothing was picked and when the
                    // picked Id is not in the available list; either way an error is shown and the
                    // method returns before SaveUserSettings.
                    if (SelectedPopUpCredential == null)
                    {
                        var valid = Kernel.UIService.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.YouMustSelectACredentialEntry, false);
                        return false;
                    }
                    DataSourceManager.UserSettings.PasswordstateCredentialID = SelectedPopUpCredential.Id;
                    DataSourceManager.UserSettings.PasswordstatePassword = String.Empty;
                    DataSourceManager.UserSettings.PasswordstateDomain = String.Empty;
                    DataSourceManager.UserSettings.PasswordstateUsername = String.Empty;
                    break;
            }
            
            DataSourceManager.SaveUserSettings();

            return true;
        }

        // Outlet
        [Outlet]
        HeaderView hvHeader { get; set; }

        [Outlet]
        NSPopUpButton popUpCreds { get; set; }

		[Outlet]
		Client.Controls.RDMPasswordView pvPassword { get; set; }

        [Outlet]
        NSTabView tabsVCredentialsMode { get; set; }

        // Model
        class PasswordStateCredentialModel : NSObject
        {
            /// <summary>
            /// String form of the connection's ID, compared against PasswordstateCredentialID in
            /// settings.
            /// </summary>
            internal string Id;

            string _text;

            /// <summary>
            /// KVO-compliant display text so bound controls update when it changes.
            /// </summary>
            [Export("text")]
            public string Text
            {
                get
                {
                    return _text;
                }
                set
                {
                    WillChangeValue("text");
                    _text = value;
                    DidChangeValue("text");
                }
            }

            /// <summary>
            /// Copies the name and ID once; later changes to the Connection are not reflected.
            /// </summary>
            public PasswordStateCredentialModel(Connection connection)
            {
                _text = connection.Name;
                Id = connection.ID.ToString();
            }
        }

        // Dispose
        void Dispose()
        {
            // Each outlet is disposed and set to null, so a repeated call skips the ones already
            // released.
            if (popUpCreds != null) {
                popUpCreds.Dispose();
                popUpCreds = null;
            }
			if (pvPassword != null) {
				pvPassword.Dispose();
				pvPassword = null;
			}
            if (tabsVCredentialsMode != null) {
                tabsVCredentialsMode.Dispose();
                tabsVCredentialsMode = null;
            }
            if (hvHeader != null) {
                hvHeader.Dispose();
                hvHeader = null;
            }
        }
    }
}
