/*
 * Drives the macOS editor for the root connection: its name, its password, and where its
 * credentials come from. The XIB binds to a set of KVO-exported show flags that decide which
 * credential controls appear. These flags are recomputed from
 * ConnectionModel.CredentialSourceModeValue whenever the model raises credentialSource,
 * credentialConnectionID or credentialDynamicValue, and again after button actions through
 * ShowInformation. AwakeFromNib registers those three observers and binds the password views;
 * Release removes the observers. Button actions open sheets through
 * DialogHelper.RunSheetForController and write the chosen results back into ConnectionModel or
 * Connection.
 */
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils.Mac;
using Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Editor for the Root connection type, with KVO flags that control credential visibility per
	/// credential source mode.
	/// </summary>
	[Register("ConnectionRootViewController")]
	[ViewForConnectionType(ConnectionType.Root)]
    public class ConnectionRootViewController : BaseConnectionViewController
    {
	    private bool _showDeleteSelectedLastPass;
	    private bool _showSelectFromList;
	    private bool _showCredentialsGroup;
	    private bool _showCredentialsPopup;
	    private bool _showDefaultCredentials;
	    private bool _showMyCredentials;
	    private bool _showPersonalCredentials;
	    private bool _showEmbeddedCredentials;
	    /// <summary>
	    /// True once embedded credentials count as configured. AwakeFromNib seeds it from the
	    /// Embedded mode, and the set-embedded flow sets it from the editor result.
	    /// UpdateShowEmbeddedCredentials uses it to choose between the change control and the set
	    /// control.
	    /// </summary>
	    private bool _embeddedCredentialConfigureOption;
	    private bool _showSetEmbeddedCredentials;
	    private bool _showPrivateVault;

	    /// <summary>
	    /// The credential connection ID that the current dynamic value belongs to.
	    /// UpdateSelectFromList shows the list selector only while this matches
	    /// ConnectionModel.CredentialConnectionID.
	    /// </summary>
	    private string _credentialDynamicConnectionID;

		#region Constructors

		// Called when created from unmanaged code
		public ConnectionRootViewController(IntPtr handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public ConnectionRootViewController(NSCoder coder) : base(coder)
		{
		}

		// Call to load from the XIB/NIB file
		public ConnectionRootViewController(Business.Connection connection) : base(connection, "ConnectionRootViewController", NSBundle.MainBundle)
		{
		}

		#endregion

		#region Properties

		[Outlet]
		private PasswordQualityView pqvPassword { get; set; }
		[Outlet]
		private RDMPasswordView pvPassword { get; set; }
		[Outlet]
		private NSTextField txtName { get; set; }

		#endregion

		#region Actions

		[Action("btnDeleteSelectedLastPass_Click:")]
		void BtnDeleteSelectedLastPassClick(NSObject sender)
		{
			// Clearing both fields empties the description, so the ShowInformation refresh hides
			// the delete button.
			ConnectionModel.CredentialDynamicValue = string.Empty;
			ConnectionModel.CredentialDynamicDescription = string.Empty;
			ShowInformation();
		}

		[Action("btnSelectFromList_Click:")]
		void BtnShowListClick(NSObject sender)
		{
			// The browser receives the edited connection, the credential connection looked up by
			// ID, and the current value and description. A null result or a false Result leaves
			// everything unchanged.
			var result = CredentialTypeManager.BrowseDynamicValue(Connection, EngineCurrencyManager.DataSourceEngine.FindConnection(ConnectionModel.CredentialConnectionID), ConnectionModel.CredentialDynamicValue, ConnectionModel.CredentialDynamicDescription);
			if (result == null || !result.Result)
			{
				return;
			}

			ConnectionModel.CredentialDynamicValue = result.Value;
			ConnectionModel.CredentialDynamicDescription = result.Description;
			// Ties the new value to this credential connection so the ID check in
			// UpdateSelectFromList keeps the list selector visible.
			CredentialDynamicConnectionID = ConnectionModel.CredentialConnectionID;
			
			ShowInformation();
		}

		[Action("butBrowseCredentialsClick:")]
		void BtnBrowseCredentialsClick(NSObject sender)
		{
			Business.Connection[] availableCredentialList = null;

			// Reference mode browses the current UI engine's credentials and credential entries.
			// Every other mode browses the private engine's entries.
			if (ConnectionModel.CredentialSourceModeValue.Value == CredentialSourceMode.Reference)
			{
				availableCredentialList = EngineCurrencyManager.CurrentUIEngine.CredentialsAndCredentialDataEntries;
			}
			else
			{
			    availableCredentialList = PrivateConnectionManager.Engine.CredentialsAndCredentialDataEntries;
			}

		    var connection = ActionManager.BrowseCredentials(availableCredentialList);

		    // A null selection leaves the model untouched. The mode that chose the source list
		    // also decides which model property receives the selection.
		    if (connection != null)
		    {
                if (ConnectionModel.CredentialSourceModeValue.Value == CredentialSourceMode.Reference)
                {
                    ConnectionModel.CredentialConnection = new ConnectionModel(connection);
                }
                else
                {
                    ConnectionModel.PersonalCredentialConnection = new ConnectionModel(connection);
                }
		    }
        }

		[Action("butChangeCredentialsGroupClick:")]
		void ButChangeCredentialsGroupClick(NSObject sender)
		{
            var selectGroupController = new SelectGroupController();
            selectGroupController.ShowCredentialGroup = true;
            selectGroupController.ShowSessionGroup = false;
            selectGroupController.AllowsMultipleSelection = false;

            selectGroupController.LoadConnectionList(EngineCurrencyManager.CurrentUIEngine.Credentials);

            // Runs only when the sheet was not cancelled and at least one node is selected.
            if (DialogHelper.RunSheetForController(selectGroupController) != DialogResult.Cancel && !selectGroupController.SelectedNodes.IsNullOrEmpty())
            {
                // Joins the Tag of each selected node that has a parent with backslashes; nodes
                // without a parent are skipped. For example, tags "Servers" and "Prod" give
                // "Servers\Prod".
                var paths = string.Empty;
                foreach (var item in selectGroupController.SelectedNodes)
                {
                    if (item.ParentNode != null)
                    {
                        if (!string.IsNullOrEmpty(paths))
                            paths += @"\";

                        paths += item.Tag.ToString();
                    }
                }

                ConnectionModel.CredentialConnectionGroup = paths;
            }
        }

		[Action("butChangeEmbeddedCredentialsClick:")]
		void ButChangeEmbeddedCredentialsClick(NSObject sender)
		{
		    // The result is not used here, so the embedded visibility flags are not recomputed
		    // after this edit.
		    var result = EditEmbeddedCredentials();
		}

        [Action("butMyCredentialsClick:")]
        void BtnMyCredentialsClick(NSObject sender)
        {
            ActionManager.EditMyPersonalCredentials();
        }

        [Action("butSetEmbeddedCredentialsClick:")]
		void ButSetEmbeddedCredentialsClick(NSObject sender)
		{
			// Opens an add-only sheet restricted to credential types, so the user only picks which
			// kind of credential to embed.
			var createConnectionWindowController = new AddConnectionViewController(new ConnectionItemListViewModel { CanLoadContactTypes = false, CanLoadCredentialTypes = true, CanLoadDataEntryTypes = false, CanLoadDataEntryTemplates = false, CanLoadDocumentTypes = false, CanLoadGroupTypes = false, CanLoadImportTypes = false, CanLoadSessionScriptToolTypes = false, CanLoadSessionTypes = false, CanLoadSyncTypes = false, CanLoadTemplates = false, CanLoadVPNTypes = false, CanShowGeneral = false, ImportOnly = false, IsChild = false, AddOnly = true });
			if (DialogHelper.RunSheetForController(createConnectionWindowController) == DialogResult.OK)
			{
				var newConnections = createConnectionWindowController.GetList();
				// Only the credential type of the first returned connection is copied. The full
				// embedded editor then opens, and its OK or cancel outcome becomes the configured
				// flag. Cancelling therefore keeps the set control visible.
				Connection.Credentials.CredentialType = newConnections[0].Credentials.CredentialType;
				_embeddedCredentialConfigureOption = EditEmbeddedCredentials();
				UpdateShowEmbeddedCredentials();
			}
		}

		#endregion

		/// <summary>
		/// Disposes each outlet that is still assigned and nulls it, so repeated calls do nothing.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (pqvPassword != null)
			{
				pqvPassword.Dispose();
				pqvPassword = null;
			}
			if (pvPassword != null)
			{
				pvPassword.Dispose();
				pvPassword = null;
			}
			if (txtName != null)
			{
				txtName.Dispose();
				txtName = null;
			}
		}

		// KVO

		[Export("showCredentialsGroup")]
		public bool ShowCredentialsGroup
		{
			get
			{
				return _showCredentialsGroup;
			}
			set
			{
				// Wrapping the assignment in Will/DidChangeValue with the exported key makes the
				// bound XIB controls refresh. The same pattern appears in every show flag below.
				WillChangeValue("showCredentialsGroup");
				_showCredentialsGroup = value;
				DidChangeValue("showCredentialsGroup");
			}
		}

		[Export("showCredentialsPopup")]
		public bool ShowCredentialsPopup
		{
			get
			{
				return _showCredentialsPopup;
			}
			set
			{
				WillChangeValue("showCredentialsPopup");
				_showCredentialsPopup = value;
				DidChangeValue("showCredentialsPopup");
			}
		}

		[Export("showDefaultCredentials")]
		public bool ShowDefaultCredentials
		{
			get
			{
				return _showDefaultCredentials;
			}
			set
			{
				WillChangeValue("showDefaultCredentials");
				_showDefaultCredentials = value;
				DidChangeValue("showDefaultCredentials");
			}
		}

		[Export("showDeleteSelectedLastPass")]
		public bool ShowDeleteSelectedLastPass
		{
			get
			{
				return _showDeleteSelectedLastPass;
			}
			set
			{
				WillChangeValue("showDeleteSelectedLastPass");
				_showDeleteSelectedLastPass = value;
				DidChangeValue("showDeleteSelectedLastPass");
			}
		}

		[Export("showEmbeddedCredentials")]
		public bool ShowEmbeddedCredentials
		{
			get
			{
				return _showEmbeddedCredentials;
			}
			set
			{
				WillChangeValue("showEmbeddedCredentials");
				_showEmbeddedCredentials = value;
				DidChangeValue("showEmbeddedCredentials");
			}
		}

        [Export("showMyCredentials")]
        public bool ShowMyCredentials
        {
            get
            {
                return _showMyCredentials;
            }
            set
            {
                WillChangeValue("showMyCredentials");
                _showMyCredentials = value;
                DidChangeValue("showMyCredentials");
            }
        }

        [Export("showPersonalCredentials")]
	    public bool ShowPersonalCredentials
	    {
	        get
	        {
	            return _showPersonalCredentials;
	        }
	        set
	        {
	            WillChangeValue("showPersonalCredentials");
	            _showPersonalCredentials = value;
	            DidChangeValue("showPersonalCredentials");
	        }
	    }

		/// <summary>
		/// The KVO key is "showPrivateVaultText", not the property name, so bindings must use that
		/// key.
		/// </summary>
		[Export("showPrivateVaultText")]
		public bool ShowPrivateVault
		{
			get
			{
				return _showPrivateVault;
			}
			set
			{
				WillChangeValue("showPrivateVaultText");
				_showPrivateVault = value;
				DidChangeValue("showPrivateVaultText");
			}
		}

		[Export("showSelectFromList")]
		public bool ShowSelectFromList
		{
				get
				{
						return _showSelectFromList;
				}
				set
				{
						WillChangeValue("showSelectFromList");
						_showSelectFromList = value;

                        // Clearing happens inside the change notification. As a result, any path
                        // that hides the list selector also discards the stored dynamic value and
                        // description.
                        if (value == false)
                        {
                            ConnectionModel.CredentialDynamicValue = String.Empty;
                            ConnectionModel.CredentialDynamicDescription = String.Empty;
                        }

						DidChangeValue("showSelectFromList");
				}
		}

		[Export("showSetEmbeddedCredentials")]
		public bool ShowSetEmbeddedCredentials
		{
			get
			{
				return _showSetEmbeddedCredentials;
			}
			set
			{
				WillChangeValue("showSetEmbeddedCredentials");
				_showSetEmbeddedCredentials = value;
				DidChangeValue("showSetEmbeddedCredentials");
			}
		}

		/// <summary>
		/// Casts the base view, so it throws if the loaded view is not a ConnectionRootView.
		/// </summary>
		public new ConnectionRootView View
		{
			get
			{
				return (ConnectionRootView)base.View;
			}
		}

		private string CredentialDynamicConnectionID
		{
			get
			{
				return _credentialDynamicConnectionID;
			}
			set
			{
				_credentialDynamicConnectionID = value;
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// Without a model, the rest of the setup is skipped: the name, the observers and the
			// password bindings.
			if (ConnectionModel == null)
			{
				return;
			}

			// Weird, default root name is "root" and not ""
			if ((RootConnectionManager.RootConnection.Name == null) || (RootConnectionManager.RootConnection.Name.ToUpper() == RootConnectionManager.DEFAULT_ROOT_NAME.ToUpper()))
			{
				// A null name, or one equal to DEFAULT_ROOT_NAME ignoring case (compared through
				// ToUpper), is shown as empty. For example, "ROOT" matches when the default is
				// "root".
				ConnectionModel.Name = String.Empty;
			}
			else
			{
				ConnectionModel.Name = StringUtils.NullToEmpty(RootConnectionManager.RootConnection.Name);
			}

			// Starting with matching IDs lets the list selector appear for the credential that was
			// already saved.
			CredentialDynamicConnectionID = ConnectionModel.CredentialConnectionID;

		    // Written null-safe, unlike several of the Update methods, which read
		    // CredentialSourceModeValue.Value directly.
		    _embeddedCredentialConfigureOption = ConnectionModel.CredentialSourceModeValue != null &&
		                              ConnectionModel.CredentialSourceModeValue.Value == CredentialSourceMode.Embedded;

            UpdateShowCredentialsGroup();

            // These registrations feed ObserveValue and must stay in step with the removals in
            // Release.
            ConnectionModel.AddObserver(this, "credentialSource", NSKeyValueObservingOptions.New, IntPtr.Zero);
			ConnectionModel.AddObserver(this, "credentialConnectionID", NSKeyValueObservingOptions.New, IntPtr.Zero);
			ConnectionModel.AddObserver(this, "credentialDynamicValue", NSKeyValueObservingOptions.New, IntPtr.Zero);

			ShowInformation();

			pvPassword.ShowToggleButton = true;
			pvPassword.ShowOptionButton = true;

            // Continuous updates push the value on every keystroke, so the quality view follows
            // typing. Both views bind to the same PasswordValue on ConnectionModel.Root.
            var options = NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true),AppkitConstants.NSContinuouslyUpdatesValueBindingOption);
			pvPassword.TextField.Bind("value", ConnectionModel.Root, "PasswordValue", options);
            pqvPassword.Bind("PasswordValue", ConnectionModel.Root, "PasswordValue", options);
		}

		public override void CalculatePreferredSize()
		{
			// Override default behavior to prevent resizing
		}

		public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
		{
			// Only the three registered key paths from this controller's model are handled here;
			// everything else goes to the base class.
			if (keyPath == "credentialSource" || keyPath == "credentialConnectionID" || keyPath == "credentialDynamicValue")
			{
				if (ofObject == ConnectionModel)
				{
					// UpdateSelectFromList runs before CredentialDynamicConnectionID is updated.
					// On a credentialConnectionID change, the IDs therefore differ, so the list
					// selector is hidden and the dynamic value is cleared before the new ID is
					// stored.
					ShowDefaultCredentials = (ConnectionModel.CredentialSourceModeValue.Value == CredentialSourceMode.Default);
					UpdateShowEmbeddedCredentials();
					UpdateShowCredentialsGroup();
					UpdateSelectFromList();
                    UpdateShowPrivateVault();
					if (keyPath == "credentialConnectionID")
					{
						CredentialDynamicConnectionID = ConnectionModel.CredentialConnectionID;
					}
					UpdateShowMyCredentials();
                    UpdateShowPersonalCredentials();
					UpdateShowDeleteSelectedLastPass();
					return;
				}
			}

			base.ObserveValue(keyPath, ofObject, change, context);
		}

		/// <summary>
		/// The selected descriptors are ignored. This view always saves the connection as Root with
		/// an empty subtype.
		/// </summary>
		public override void SaveSelectedType(IEnumerable<IConnectionTypeDescriptor> selectedTypeDescriptors)
		{
			ConnectionModel.Connection.ConnectionType = ConnectionType.Root;
			ConnectionModel.ConnectionSubType = string.Empty;
		}

		/// <summary>
		/// When the base release fails, the method returns false early and the observers stay
		/// registered.
		/// </summary>
		public override bool Release()
		{
			if (!base.Release())
			{
				return false;
			}

			ConnectionModel.RemoveObserver(this, "credentialSource", IntPtr.Zero);
			ConnectionModel.RemoveObserver(this, "credentialConnectionID", IntPtr.Zero);
			ConnectionModel.RemoveObserver(this, "credentialDynamicValue", IntPtr.Zero);

			return true;
		}

		#region Private Methods

        private bool EditEmbeddedCredentials()
        {
            // Edits a clone so that cancelling leaves Connection untouched. On OK, the clone's
            // credentials replace the originals and the credentials model is reset. The method
            // returns true only in that case.
            var clonedConnection = Connection.Clone(true, true);
            var credentialController = new ConnectionCredentialsViewController(clonedConnection);
            var hostController = new ConnectionHostViewController(credentialController, clonedConnection, ConnectionType.Credential, ConnectionOverrideMode.Disabled);
            hostController.CanChangeType = true;
            hostController.ShowSidebar = true;

            try
            {
                if (DialogHelper.RunSheetForController(hostController) == DialogResult.OK)
                {
                    Connection.Credentials = clonedConnection.Credentials;
                    ConnectionModel.ResetCredentialsModel();
                    return true;
                }
            }
            finally
            {
                // Runs in finally so both controllers are released even if the sheet throws.
                hostController.Release();
                credentialController.Release();
            }

            return false;
        }

        /// <summary>
        /// Refreshes the visibility that depends on the dynamic value. The delete-button state is
        /// computed last because it reads ShowSelectFromList and the description, which the steps
        /// before it may change.
        /// </summary>
        private void ShowInformation()
		{
			UpdateShowCredentialsGroup();
			UpdateShowPersonalCredentials();
            UpdateSelectFromList();
            UpdateShowPrivateVault();

            if (ShowSelectFromList == false)
            {
                ConnectionModel.CredentialDynamicValue = string.Empty;
                ConnectionModel.CredentialDynamicDescription = string.Empty;
            }

            UpdateShowDeleteSelectedLastPass();
		}

		// KVO

		private void UpdateShowEmbeddedCredentials()
		{
		    // Both flags are false outside Embedded mode. Inside it, exactly one is true,
		    // depending on the configured flag.
		    var show = (ConnectionModel?.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == CredentialSourceMode.Embedded);
		    ShowEmbeddedCredentials = (show && _embeddedCredentialConfigureOption);
			ShowSetEmbeddedCredentials = (show && !_embeddedCredentialConfigureOption);
		}

        private void UpdateShowMyCredentials()
        {
            ShowMyCredentials = (ConnectionModel.CredentialSourceModeValue.Value == CredentialSourceMode.Personal);
        }

        private void UpdateShowCredentialsGroup()
		{
			var show = (ConnectionModel?.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == CredentialSourceMode.Reference);
		    // The group picker appears only in Reference mode when no specific credential is
		    // chosen, meaning the ID equals the empty GUID string
		    // "00000000-0000-0000-0000-000000000000". The popup appears for any Reference mode.
		    ShowCredentialsGroup = (show && ConnectionModel.CredentialConnectionID == System.Guid.Empty.ToString());
			ShowCredentialsPopup = (show);
		}

        private void UpdateShowDeleteSelectedLastPass()
        {
            // True only while the list selector is visible and the description contains
            // non-whitespace text.
            ShowDeleteSelectedLastPass = (ShowSelectFromList) ? !String.IsNullOrWhiteSpace(ConnectionModel.CredentialDynamicDescription) : false;
        }

		private void UpdateSelectFromList()
        {
		    // Requires three things: Reference mode, a credential type that supports dynamic
		    // values, and a dynamic value recorded for this same credential connection ID.
		    ShowSelectFromList = (ConnectionModel.CredentialSourceModeValue.Value == CredentialSourceMode.Reference && CredentialTypeManager.SupportCredentialDynamicValue(ConnectionModel.CredentialConnectionID) && CredentialDynamicConnectionID == ConnectionModel.CredentialConnectionID);
        }

        private void UpdateShowPersonalCredentials()
	    {
	        // Null-conditional access makes a missing model or mode evaluate to false.
	        ShowPersonalCredentials = (ConnectionModel?.CredentialSourceModeValue?.Value == CredentialSourceMode.PersonalReference);
	    }

        private void UpdateShowPrivateVault()
        {
            ShowPrivateVault = (ConnectionModel.CredentialSourceModeValue.Value == CredentialSourceMode.PrivateVault);
        }

        #endregion

	}
}
