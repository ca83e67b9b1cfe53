/*
 * Drives the Mac editor for the root connection's settings. AwakeFromNib loads the root name into
 * the model, binds the password field and the quality view, and adds three key-value observers on
 * the model's credential keys. Each time one of those keys changes, a set of helpers recomputes
 * exported show flags, and the nib binds to those flags to show or hide credential controls for
 * the chosen source mode. The designer-side button handlers reuse UpdateSelectFromList and
 * SetCredentialsConnection. OnBeforeOKClick trims credential fields that do not apply to the final
 * mode, and Release removes the observers added in AwakeFromNib.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [ViewForConnectionType(ConnectionType.Root)]
    public partial class ConnectionRootViewController : BaseConnectionViewController
    {
        /// <summary>
        /// Backing fields for the exported show properties below. Each is written only through its
        /// property setter so bound controls get change notifications.
        /// </summary>
        bool pvCredentialsShowDefaultCredentials;
        bool pvCredentialsShowCredentialsPopup;
        bool pvCredentialsShowCredentialsGroup;
        bool pvCredentialsShowMyCredentials;
        bool pvCredentialsShowSetEmbeddedCredentials;
        bool pvCredentialsShowEmbeddedCredentials;
        bool pvCredentialsShowSelectFromList;
        bool pvCredentialsShowDeleteSelectedLastPass;
        bool pvCredentialsShowPersonalCredentials;
        bool pvCredentialsShowPrivateVault;
        /// <summary>
        /// Holds the credential connection ID that the current dynamic value was picked for.
        /// ShowSelectFromList stays true only while this matches
        /// ConnectionModel.CredentialConnectionID.
        /// </summary>
        string CredentialDynamicConnectionID { get; set; }
        /// <summary>
        /// True once embedded credentials exist for Password mode. AwakeFromNib seeds it from the
        /// saved mode, and butSetEmbeddedCredentialsClick sets it from the result of
        /// SetCredentialsConnection.
        /// </summary>
        private bool _cHasCredentialSourceModePassword;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Without a model there is nothing to bind, so no name, observers or password bindings
            // are set up.
            if (ConnectionModel == null)
            {
                return;
            }

            // Set root name
            if (Managers.RootConnectionManager.RootConnection.Name == null || Managers.RootConnectionManager.RootConnection.Name.ToUpper() == Managers.RootConnectionManager.DEFAULT_ROOT_NAME.ToUpper())
            {
                // A null name, or one equal to the default root name ignoring case, is shown as
                // blank rather than as the default text.
                ConnectionModel.Name = string.Empty;
            }
            else
            {
                ConnectionModel.Name = Daldevel.Utils.StringUtils.NullToEmpty(Daldevel.RemoteDesktopManager.Managers.RootConnectionManager.RootConnection.Name);
            }

            // Seeding this with the saved ID lets a previously chosen dynamic value stay listed
            // instead of being cleared as stale.
            CredentialDynamicConnectionID = ConnectionModel.CredentialConnectionID;
            _cHasCredentialSourceModePassword = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == (int)ConnectionCredentialSourceMode.Password;

            _cConnectionCredentialSourceModeValueChanged();

            // NSKeyValueObservingOptions.Initial makes ObserveValue run at once for each key, so
            // all show flags are computed before the view appears.
            ConnectionModel.AddObserver(this, ("CredentialSourceModeValue").ToNSString(), NSKeyValueObservingOptions.Initial, IntPtr.Zero);
            ConnectionModel.AddObserver(this, ("CredentialConnectionID").ToNSString(), NSKeyValueObservingOptions.Initial, IntPtr.Zero);
            ConnectionModel.AddObserver(this, ("CredentialDynamicDescription").ToNSString(), NSKeyValueObservingOptions.Initial, IntPtr.Zero);

            // Besides recomputing the mode flags, this clears the dynamic value and description
            // when select-from-list does not apply.
            UpdateSelectFromList();

            pvPassword.ShowToggleButton = true;
            pvPassword.ShowOptionButton = true;

            // Continuous updating pushes each keystroke into Root.Password, so the quality view
            // bound to the same key refreshes while typing.
            var continuouslyUpdate = NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption);
            pvPassword.TextField.Bind("Value".ToNSString(), this.ConnectionModel.Root, "Password", continuouslyUpdate);
            pqvPassword.Bind("Password".ToNSString(), this.ConnectionModel.Root, "Password", continuouslyUpdate);
        }

        /// <summary>
        /// Intentionally left empty, so this view adds nothing to the base size calculation.
        /// </summary>
        public override void CalculatePreferredSize()
        {

        }

        /// <summary>
        /// The order matters. _cConnectionCredentialsSourceModeBrowse runs before
        /// CredentialDynamicConnectionID is updated, so switching to another credential connection
        /// compares against the old ID, hides select-from-list, and its setter clears the stale
        /// dynamic value. _cConnectionCredentialsDeleteSelectedLastPass comes last because it reads
        /// ShowSelectFromList.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
        {
            string key = keyPath.ToString();
            if (key == ("CredentialSourceModeValue") || key == ("CredentialConnectionID") || key == ("CredentialDynamicDescription"))
            {
                if (ofObject == ConnectionModel)
                {
                    ShowDefaultCredentials = ConnectionModel.CredentialSourceModeValue.Value == (int)ConnectionCredentialSourceMode.Default;
                    _cConnectionCredentialsConnectionChanged();
                    _cConnectionCredentialSourceModeValueChanged();
                    _cConnectionCredentialsSourceModeBrowse();
                    _cUpdatePrivateVaultCredentialGroup();
                    if (key == ("CredentialConnectionID"))
                    {
                        CredentialDynamicConnectionID = ConnectionModel.CredentialConnectionID;
                    }
                    _cUpdateMyCredentials();
                    _cUpdatePrivateCredentialGroup();
                    _cConnectionCredentialsDeleteSelectedLastPass();
                    return;
                }
            }

            // Keys other than the three observed here, or changes on other objects, go to the base
            // class.
            base.ObserveValue(keyPath, ofObject, change, context);
        }

        /// <summary>
        /// Cleans up credential fields before saving. For example, SharedCredential mode with no
        /// credential connection falls back to Default mode, and the Default branch then empties
        /// CredentialConnectionID.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            if (this.ConnectionModel.CredentialSourceModeValue.Value == (int)ConnectionCredentialSourceMode.SharedCredential)
            {
                if (this.ConnectionModel.CredentialConnection == null)
                {
                    // Picks the Default entry from the model's available modes so the rest of this
                    // method treats the entry as Default.
                    this.ConnectionModel.CredentialSourceModeValue = this.ConnectionModel.AvailableCredentialModes.ToManagedArray<EnumValueModel>().FirstOrDefault(mode => mode.Value == (int)ConnectionCredentialSourceMode.Default);
                }
            }

            if (this.ConnectionModel.CredentialSourceModeValue.Value == (int)ConnectionCredentialSourceMode.Default)
            {
                Connection.CredentialConnectionID = string.Empty;
            }

            // A credential group only has meaning for shared credentials, so every other mode
            // drops it.
            if (this.ConnectionModel.CredentialSourceModeValue.Value != (int)ConnectionCredentialSourceMode.SharedCredential)
            {
                Connection.CredentialConnectionGroup = string.Empty;
            }

            // A linked credential connection supplies the login, so the inline user name, domain
            // and password on Root are blanked.
            if (!string.IsNullOrEmpty(Connection.CredentialConnectionID))
            {
                Connection.Root.UserName = string.Empty;
                Connection.Root.Domain = string.Empty;
                Connection.Root.Password = string.Empty;
            }


            return true;
        }

        /// <summary>
        /// The root entry keeps type Root with no subtype, whatever descriptors were picked.
        /// </summary>
        public override void SaveSelectedType(System.Collections.Generic.IEnumerable<IConnectionTypeDescriptor> selectedTypeDescriptors)
        {
            ConnectionModel.Connection.ConnectionType = ConnectionType.Root;
            ConnectionModel.ConnectionSubType = string.Empty;
        }

        /// <summary>
        /// Edits a deep clone so that cancelling leaves Connection unchanged. Only on OK are the
        /// clone's Credentials copied back and the credentials model reset. Returns whether the
        /// sheet was accepted, and the finally block releases both controllers on every path.
        /// </summary>
        bool SetCredentialsConnection()
        {
            var connection = Connection.Clone(true, true);
            var view1 = new ConnectionCredentialsViewController(connection);
            var view2 = new ConnectionHostViewController(view1, connection, ConnectionType.Credential, ConnectionOverrideMode.Credentials, ConnectionEditMode.Overriden, false);
            try
            {
                view2.CanChangeType = true;
                view2.ShowSidebar = true;

                var ret = DialogHelper.RunSheetForController(view2);
                if (ret == System.Windows.Forms.DialogResult.OK)
                {
                    Connection.Credentials = connection.Credentials;
                    ConnectionModel.ResetCredentialsModel();
                    return true;
                }

                return false;
            }
            finally
            {
                view2.Release();
                view1.Release();
            }
        }

        /// <summary>
        /// Used by AwakeFromNib and by the select-from-list and delete buttons after they change
        /// the dynamic value.
        /// </summary>
        void UpdateSelectFromList()
        {
            _cConnectionCredentialSourceModeValueChanged();
            _cUpdatePrivateCredentialGroup();
            _cConnectionCredentialsSourceModeBrowse();
            _cUpdatePrivateVaultCredentialGroup();

            if (!ShowSelectFromList)
            {
                ConnectionModel.CredentialDynamicValue = string.Empty;
                ConnectionModel.CredentialDynamicDescription = string.Empty;
            }

            _cConnectionCredentialsDeleteSelectedLastPass();
        }

        /// <summary>
        /// In Password mode, when _cHasCredentialSourceModePassword is true, the
        /// embedded-credentials controls are shown and the set button is hidden. When it is false,
        /// the reverse applies. In every other mode both are hidden.
        /// </summary>
        void _cConnectionCredentialsConnectionChanged()
        {
            bool enabled = ConnectionModel?.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == (int)ConnectionCredentialSourceMode.Password;
            ShowEmbeddedCredentials = enabled && _cHasCredentialSourceModePassword;
            ShowSetEmbeddedCredentials = enabled && !_cHasCredentialSourceModePassword;
        }

        void _cUpdateMyCredentials()
        {
            ShowMyCredentials = ConnectionModel.CredentialSourceModeValue.Value == (int)ConnectionCredentialSourceMode.PersonalCredential;
        }

        /// <summary>
        /// The popup shows whenever the mode is SharedCredential. The group control also needs
        /// CredentialConnectionID to equal the string form of Guid.Empty.
        /// </summary>
        void _cConnectionCredentialSourceModeValueChanged()
        {
            bool enabled = ConnectionModel != null && ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == (int)ConnectionCredentialSourceMode.SharedCredential;
            ShowCredentialsGroup = enabled && ConnectionModel.CredentialConnectionID == Guid.Empty.ToString();
            ShowCredentialsPopup = enabled;
        }

        /// <summary>
        /// Shown only when the list applies and a non-blank description is selected, so
        /// ShowSelectFromList must already be current.
        /// </summary>
        void _cConnectionCredentialsDeleteSelectedLastPass()
        {
            ShowDeleteSelectedLastPass = ShowSelectFromList && !string.IsNullOrWhiteSpace(ConnectionModel.CredentialDynamicDescription);
        }

        void _cUpdatePrivateCredentialGroup()
        {
            ShowPersonalCredentials = ConnectionModel != null && ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == (int)ConnectionCredentialSourceMode.PrivateCredential;
        }

        /// <summary>
        /// Needs all three to hold: shared mode, a credential type that CredentialTypeManager says
        /// supports dynamic values, and a dynamic value picked for this same connection ID.
        /// </summary>
        void _cConnectionCredentialsSourceModeBrowse()
        {
            ShowSelectFromList = ConnectionModel.CredentialSourceModeValue.Value == (int)ConnectionCredentialSourceMode.SharedCredential && Daldevel.RemoteDesktopManager.Managers.CredentialTypeManager.SupportCredentialDynamicValue(ConnectionModel.CredentialConnectionID, false) && CredentialDynamicConnectionID == ConnectionModel.CredentialConnectionID;
        }

        void _cUpdatePrivateVaultCredentialGroup()
        {
            ShowPrivateVault = ConnectionModel.CredentialSourceModeValue.Value == (int)ConnectionCredentialSourceMode.PrivateVaultCredential;
        }

        /// <summary>
        /// Observers are removed only when the base release succeeds. The three keys mirror the
        /// AddObserver calls in AwakeFromNib.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            ConnectionModel.RemoveObserver(this, ("CredentialSourceModeValue"), IntPtr.Zero);
            ConnectionModel.RemoveObserver(this, ("CredentialConnectionID"), IntPtr.Zero);
            ConnectionModel.RemoveObserver(this, ("CredentialDynamicDescription"), IntPtr.Zero);

            return true;
        }

        #region IBinding

        /// <summary>
        /// Each property wraps its field write in WillChangeValue/DidChangeValue so bound controls
        /// refresh. The Export name is the key the nib binds to.
        /// </summary>
        [Export("showCredentialsGroup")]
        public bool ShowCredentialsGroup
        {
            get { return pvCredentialsShowCredentialsGroup; }
            set { this.WillChangeValue("showCredentialsGroup"); pvCredentialsShowCredentialsGroup = value; this.DidChangeValue("showCredentialsGroup"); }
        }

        [Export("showCredentialsPopup")]
        public bool ShowCredentialsPopup
        {
            get { return pvCredentialsShowCredentialsPopup; }
            set { this.WillChangeValue("showCredentialsPopup"); pvCredentialsShowCredentialsPopup = value; this.DidChangeValue("showCredentialsPopup"); }
        }

        [Export("showDefaultCredentials")]
        public bool ShowDefaultCredentials
        {
            get { return pvCredentialsShowDefaultCredentials; }
            set { this.WillChangeValue("showDefaultCredentials"); pvCredentialsShowDefaultCredentials = value; this.DidChangeValue("showDefaultCredentials"); }
        }

        [Export("showDeleteSelectedLastPass")]
        public bool ShowDeleteSelectedLastPass
        {
            get { return pvCredentialsShowDeleteSelectedLastPass; }
            set { this.WillChangeValue("showDeleteSelectedLastPass"); pvCredentialsShowDeleteSelectedLastPass = value; this.DidChangeValue("showDeleteSelectedLastPass"); }
        }

        [Export("showEmbeddedCredentials")]
        public bool ShowEmbeddedCredentials
        {
            get { return pvCredentialsShowEmbeddedCredentials; }
            set { this.WillChangeValue("showEmbeddedCredentials"); pvCredentialsShowEmbeddedCredentials = value; this.DidChangeValue("showEmbeddedCredentials"); }
        }

        [Export("showMyCredentials")]
        public bool ShowMyCredentials
        {
            get { return pvCredentialsShowMyCredentials; }
            set { this.WillChangeValue("showMyCredentials"); pvCredentialsShowMyCredentials = value; this.DidChangeValue("showMyCredentials"); }
        }

        [Export("showPersonalCredentials")]
        public bool ShowPersonalCredentials
        {
            get { return pvCredentialsShowPersonalCredentials; }
            set { this.WillChangeValue("showPersonalCredentials"); pvCredentialsShowPersonalCredentials = value; this.DidChangeValue("showPersonalCredentials"); }
        }

        /// <summary>
        /// The exported key is showPrivateVaultText, not the property name, so bindings must use
        /// that key.
        /// </summary>
        [Export("showPrivateVaultText")]
        public bool ShowPrivateVault
        {
            get { return pvCredentialsShowPrivateVault; }
            set { this.WillChangeValue("showPrivateVaultText"); pvCredentialsShowPrivateVault = value; this.DidChangeValue("showPrivateVaultText"); }
        }

        /// <summary>
        /// Hiding the list also clears the model's dynamic value and description inside the change
        /// notification, so no selection that is out of view survives.
        /// </summary>
        [Export("showSelectFromList")]
        public bool ShowSelectFromList
        {
            get { return pvCredentialsShowSelectFromList; }
            set
            {
                this.WillChangeValue("showSelectFromList");
                pvCredentialsShowSelectFromList = value;
                if (!value)
                {
                    ConnectionModel.CredentialDynamicValue = string.Empty;
                    ConnectionModel.CredentialDynamicDescription = string.Empty;
                }

                this.DidChangeValue("showSelectFromList");
            }
        }

        [Export("showSetEmbeddedCredentials")]
        public bool ShowSetEmbeddedCredentials
        {
            get { return pvCredentialsShowSetEmbeddedCredentials; }
            set { this.WillChangeValue("showSetEmbeddedCredentials"); pvCredentialsShowSetEmbeddedCredentials = value; this.DidChangeValue("showSetEmbeddedCredentials"); }
        }

        /// <summary>
        /// Casts the base view so this controller reaches the root-specific view type.
        /// </summary>
        public new ConnectionRootView View
        {
            get { return (ConnectionRootView)base.View; }
        }

        #endregion
    }
}
