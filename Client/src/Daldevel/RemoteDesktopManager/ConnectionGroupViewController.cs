/*
 * Edits a connection entry of the group type in an AppKit view. The parent path and the cleaned
 * name are joined into the group path. Before saving, the name and duplicate groups are checked.
 * The image picker is bound to the model, and a set of observable flags is kept that AppKit
 * bindings use to show or hide the credential controls. AwakeFromNib seeds state and registers
 * observers on ConnectionModel for three keys; ObserveValue recomputes the flags whenever any of
 * those keys change; Release removes the observers. Button actions open sheets or dialogs, write
 * their results into the model, then refresh the flags that depend on them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System.Windows.Forms;
using Client;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("ConnectionGroupViewController"), ViewForConnectionType(ConnectionType.Group)]
	public class ConnectionGroupViewController : BaseConnectionViewController
	{
		#region Properties

		/// <summary>
		/// Parent path of the group being edited; GetNewConnectionName joins it with the cleaned
		/// name when OK is pressed. The setter wraps the store in WillChangeValue/DidChangeValue so
		/// views bound to "group" refresh.
		/// </summary>
		[Export("group")]
		public string Group { 
			get {
				return _group;
			} 
			set {
				this.WillChangeValue ("group");
				_group = value;
				this.DidChangeValue ("group");
			}
		}

		/// <summary>
		/// Read straight from the current data source on each access; no change notification is
		/// raised, so bound views see a new value only when they read it again.
		/// </summary>
		[Export("isAdvancedDataSource")]
		public bool IsAdvancedDataSource
		{
			get
			{
				return Kernel.ConnectionService.DataSource.IsAdvancedDataSource;
			}
		}

		[Export("privateVaultSearch")]
		public bool PrivateVaultSearch
		{
			get
			{
				return _privateVaultSearch;
			}
			set
			{
				WillChangeValue("privateVaultSearch");
				_privateVaultSearch = value;
				DidChangeValue("privateVaultSearch");
			}
		}

		/// <summary>
		/// Each flag from here on keeps the same pattern: the field store sits between
		/// WillChangeValue and DidChangeValue for its exported key, so bound controls show or hide
		/// at once.
		/// </summary>
		[Export("showCredentialsGroup")]
		public bool ShowCredentialsGroup
		{
			get
			{
				return _showCredentialsGroup;
			}
			set
			{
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
				// Turning the option off discards any dynamic value and description already
				// picked, even when the flag was already false; the clear happens before
				// DidChangeValue, so observers see both changes together.
				if (!value)
				{
					ConnectionModel.CredentialDynamicValue = string.Empty;
					ConnectionModel.CredentialDynamicDescription = string.Empty;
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
		/// Hides the base View with the concrete type; the cast throws if the loaded view is of
		/// another type.
		/// </summary>
		public new ConnectionGroupView View { get { return (ConnectionGroupView)base.View; } }

		string _group = string.Empty;

		/// <summary>
		/// Set only in AwakeFromNib: true when the entry opened already in EmbeddedNew_Ntlm mode.
		/// It decides whether that mode shows the embedded credentials or the button to set them.
		/// </summary>
		private bool _shouldUpdate;
		bool _showCredentialsGroup;
		bool _privateVaultSearch;
		bool _showCredentialsPopup;
        bool _showDeleteSelectedLastPass;
		bool _showEmbeddedCredentials;
		bool _showSetEmbeddedCredentials;
		bool _showSelectFromList;
		bool _showPersonalCredentials;
		bool _showMyCredentials;
		/// <summary>
		/// ID of the credential entry the current dynamic value was chosen for; ObserveValue
		/// compares it with the model's ID to decide whether select-from-list stays offered.
		/// </summary>
		private string _credentialDynamicConnectionID;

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

		#endregion

		#region Outlets

		[Outlet]
		AppKit.NSBox boxHeaderInfo { get; set; }

		[Outlet]
		AppKit.NSButton butJump { get; set; }

		[Outlet]
		AppKit.NSComboBox cbxGroups { get; set; }

		[Outlet]
		RDMImagePicker ipImage { get; set; }

		[Outlet]
		AppKit.NSTextField txtName { get; set; }

		#endregion

		#region Methods

		public override void AwakeFromNib()
		{
			// A new entry takes the model's Group as its parent path; an existing one takes the
			// directory part returned by GetDirectoryName, since its stored Group already ends
			// with its own name.
			this.Group = this.IsNew ? ConnectionModel.Group : Kernel.FileService.GetDirectoryName(ConnectionModel.Group);

			base.AwakeFromNib();

			// The parent group is shown but cannot be changed here.
			this.cbxGroups.Enabled = false;
			this.ipImage.Bind(new NSString("source"), ConnectionModel, "Image", ObjectHelper.NSDictionaryEmpty);
			this.ipImage.Bind(new NSString("url"), ConnectionModel, "url", ObjectHelper.NSDictionaryEmpty);

			// When editing a template, the picker is not given the default list, but the same list
			// is still used just below as a fallback image.
			if (this.ConnectionEditMode != ConnectionEditMode.EditTemplate)
				this.ipImage.AddDefaultImageList(this.GetImageList);

			var defaultImages = this.GetImageList();
			// With no image on the model, the first entry of GetImageList is shown, which is the
			// default large image for the group type.
			if (ConnectionModel.Image == null && defaultImages.Length > 0)
				this.ipImage.Image = (NSImage)defaultImages[0].Image;

			// Focus is set only once the view has a window, since a view outside a window cannot
			// take first responder.
			this.View.DidMoveToWindow += () => { this.txtName.BecomeFirstResponder(); };

			// Seeding the stored ID with the current credential ID lets the first ObserveValue
			// pass keep an existing dynamic value and its select-from-list option.
			this.CredentialDynamicConnectionID = ConnectionModel.CredentialConnectionID;
            this._shouldUpdate = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceModeEnum.EmbeddedNew_Ntlm;
            this.PrivateVaultSearch = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceModeEnum._1Password;
			SetVisibilityState();

			// With the Initial option, ObserveValue runs at once for each key, so every flag is
			// computed before the view appears. Release must remove these three observers.
			this.ConnectionModel.AddObserver(this, "CredentialSourceMode", NSKeyValueObservingOptions.Initial, IntPtr.Zero);
			this.ConnectionModel.AddObserver(this, "CredentialConnectionID", NSKeyValueObservingOptions.Initial, IntPtr.Zero);
			this.ConnectionModel.AddObserver(this, "GroupDetails", NSKeyValueObservingOptions.Initial, IntPtr.Zero);

			UpdateJumpButton();
		}

		public override void CalculatePreferredSize()
		{
			// The preferred size is the header box's frame alone.
			nfloat height = this.boxHeaderInfo.Frame.Height;
			nfloat width = this.boxHeaderInfo.Frame.Width;
			this.View.PreferredSize = new CGSize(width, height);
		}

		public override void ObserveValue(NSString keyPath, NSObject control, NSDictionary change, IntPtr context)
		{
			// Only these three keys, and only from ConnectionModel, are handled here; everything
			// else goes to the base class.
			if (keyPath == "CredentialSourceMode" || keyPath == "CredentialConnectionID" || keyPath == "GroupDetails")
			{
				if (control == ConnectionModel)
				{
					bool isEmbeddedCredentials = ConnectionModel != null && ConnectionModel.CredentialSourceModeValue != null && (ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceModeEnum.EmbeddedNew_Ntlm);

					// Example: an entry opened in EmbeddedNew_Ntlm mode has _shouldUpdate true, so
					// the embedded credentials show; switching to that mode later shows the
					// set-credentials button instead.
					this.ShowEmbeddedCredentials = isEmbeddedCredentials && this._shouldUpdate;
					this.ShowSetEmbeddedCredentials = isEmbeddedCredentials && !_shouldUpdate;
					this.SetVisibilityState();

					// Selecting from a list stays offered only while the chosen credential entry
					// is the one the dynamic value was picked for. When the credential entry
					// changes, the observer below updates the stored ID after this check, so the
					// setter clears the old value first and the option is then offered again.
					this.ShowSelectFromList = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceModeEnum.ExistingLegacy && 
					                          Daldevel.RemoteDesktopManager.Managers.CredentialTypeManager.SupportCredentialDynamicValue(ConnectionModel.CredentialConnectionID, false)
					                          && this.CredentialDynamicConnectionID == ConnectionModel.CredentialConnectionID;

					// The private vault search flag is true only in the _1Password source mode.
					this.PrivateVaultSearch = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceModeEnum._1Password;

					// Only a change of credential entry resyncs the stored ID. For the other two
					// keys, a mismatched ID leaves the option hidden and its value cleared.
					if (keyPath == "CredentialConnectionID")
					{
						this.CredentialDynamicConnectionID = ConnectionModel.CredentialConnectionID;
						this.ShowSelectFromList = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceModeEnum.ExistingLegacy &&
						                          Daldevel.RemoteDesktopManager.Managers.CredentialTypeManager.SupportCredentialDynamicValue(ConnectionModel.CredentialConnectionID, false);
					}

					this.ShowMyCredentials = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceModeEnum.MyCredentials;

					// Runs last because the delete flag reads the final value of
					// ShowSelectFromList set above.
					this.UpdateSelectFromListButtons();
					this.UpdateDeleteSelectedButton();
					
					return;
				}
			}
			base.ObserveValue(keyPath, control, change, context);
		}

		/// <summary>
		/// The credentials popup shows in ExistingLegacy mode. The group box shows as well only
		/// when the credential ID is the Guid.Empty string, meaning no specific entry is chosen.
		/// </summary>
		void SetVisibilityState()
		{
			this.ShowCredentialsGroup   = ConnectionModel != null && ConnectionModel.CredentialSourceModeValue != null && (ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceModeEnum.ExistingLegacy && ConnectionModel.CredentialConnectionID == Guid.Empty.ToString());
			this.ShowCredentialsPopup   = ConnectionModel != null && ConnectionModel.CredentialSourceModeValue != null && (ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceModeEnum.ExistingLegacy);
		}

		public override bool OnBeforeOKClick()
		{
			// An empty cleaned name is replaced by DefaultName and written back to the model. Only
			// outside template mode does a still-empty name stop the save with a message.
			string name = GetCleanName(this.ConnectionModel.Name);
			if (string.IsNullOrEmpty(name))
			{
				ConnectionModel.Name = name = this.DefaultName;
			}

			if (!this.IsTemplateMode)
			{
				if (string.IsNullOrEmpty(name))
				{
					Kernel.UIService.ShowValidationMessage(MsgResources.GroupNameIsRequired);
					return false;
				}
			}

			var newConnectionName = this.GetNewConnectionName();
			Connection[] connections;
			// Duplicates are searched in the private vault engine when it is current, otherwise in
			// the data source engine, using the full path such as "Servers\Prod".
			if (Daldevel.RemoteDesktopManager.Managers.PrivateConnectionManager.IsCurrent)
			{
				connections = EngineCurrencyManager.PrivateVaultEngine.FindConnectionGroups(newConnectionName);
			}
			else
			{
				connections = EngineCurrencyManager.DataSourceEngine.FindConnectionGroups(newConnectionName);
			}
			

			if (connections != null)
			{
				foreach (var connection in connections)
				{
					// The entry itself is skipped. Each other match asks a yes/no question; any No
					// cancels the save, and Yes moves on to the next match.
					if (connection.ID != this.Connection.ID)
					{
						if (Kernel.UIService.ShowYesNoQuestionMessage(MsgResources.DuplicateGroupExists) == DialogResult.No)
						{
							return false;
						}
					}
				}
			}

			// Assigned before CanSaveInGroup so that check sees the combined path; it stays on the
			// model even when the check fails.
			ConnectionModel.Group = newConnectionName;


			if (!this.CanSaveInGroup(ConnectionModel.Group, IsNew))
			{
				return false;
			}

			return base.OnBeforeOKClick();
		}


		public override bool Release()
		{
			// If the base refuses to release, the observers stay registered and false is returned.
			if (!base.Release())
				return false;

			if (ConnectionModel != null)
			{
				ConnectionModel.RemoveObserver(this, "CredentialSourceMode", IntPtr.Zero);
				ConnectionModel.RemoveObserver(this, "CredentialConnectionID", IntPtr.Zero);
				ConnectionModel.RemoveObserver(this, "GroupDetails", IntPtr.Zero);
			}

			return true;
		}

		#region IConnectionSelectedType

		public override void SaveSelectedType(IEnumerable<IConnectionTypeDescriptor> selectedTypeDescriptors)
		{
			// Only the first descriptor is used; any others are ignored.
			var group = selectedTypeDescriptors.FirstOrDefault();
			ConnectionModel.GroupDetails.GroupType = GroupConnectionTypeDescriptor.ToGroupConnectionType(group.TypeValue);
			ConnectionModel.GroupDetails.ConnectionSubType = group.SubType;
		}
		#endregion
		#endregion

		private static string GetCleanName(string name)
		{
			// Example: "Prod\ " → TrimEnd gives "Prod\" → trimming backslashes gives "Prod".
			// Leading spaces are kept, since only the end is trimmed of whitespace.
			return StringUtils.NullToEmpty(name).TrimEnd().Trim(new[] { '\\' }).TrimEnd();
		}

		private bool ShowCredentialsSelector()
		{
			// The credentials are edited on a clone, in a credential-type host sheet in child Add
			// mode, so cancelling leaves the real connection untouched.
			var credentialConnection = Connection.Clone(true, true);

			var viewController = new ConnectionCredentialsViewController(credentialConnection);

			var selector = new ConnectionHostViewController(viewController, credentialConnection, ConnectionType.Credential, ConnectionOverrideMode.Child, ConnectionEditMode.Add, false)
			{
				CanChangeType = true,
				ShowSidebar = true
			};

			try
			{
				var result = DialogHelper.RunSheetForController(selector);
				if (result != DialogResult.OK)
				{
					return false;
				}
				
				// Only on OK are the clone's credentials copied back and the credentials model
				// reset. Both controllers are released in finally whatever the outcome, and the
				// return value tells whether OK was pressed.
				Connection.Credentials = credentialConnection.Credentials;

				ConnectionModel.ResetCredentialsModel();

				return true;
			}
			finally
			{
				selector.Release();
				viewController.Release();
			}
		}

		private string GetNewConnectionName()
		{
			var group = this.Group;
			var name = GetCleanName(ConnectionModel.Name);

			// Examples: group "Servers" with name "Prod" gives "Servers\Prod". An empty group
			// gives "Prod". A group equal to the name, "Prod" and "Prod", gives "Prod" rather than
			// "Prod\Prod".
			if (group == name)
				return name;

			if (!string.IsNullOrEmpty(group))
				group += "\\";

			return group + name;
		}

		public override void SetImage(NSImage image)
		{
			this.ipImage.Image = image;
		}

		private RDMImage[] GetImageList()
		{
			var defaultLargeImage = Kernel.ImageService.GetDefaultLargeImage(this.ConnectionModel.Connection.GroupDetails.GroupType, this.ConnectionModel.Connection.GroupDetails.ConnectionSubType);
			// Without a default large image the list is empty. Otherwise the default image comes
			// first, followed by the colored variants.
			if (defaultLargeImage != null)
			{
				var images = new List<RDMImage>();
				images.Add(new RDMImage(defaultLargeImage, null, null));
				var coloredImages = RDMImagePicker.GetDefaultColoredLargeImages(this.Connection).ToArray();
				if (coloredImages != null)
					images.AddRange(coloredImages);

				return images.ToArray();
			}

           return new RDMImage[0];
        }

        private void UpdateJumpButton()
        {
            // The null-conditional guards only ConnectionModel. SizeToFit resizes the button to
            // fit the new label.
            this.butJump.Title = JumpManager.GetJumpLabel(this.ConnectionModel?.Jump.JumpConnection);
            this.butJump.SizeToFit();
        }

        [Action("butBrowseCredentialsList:")]
        void butBrowseCredentialsClick(Foundation.NSObject sender)
		{
			// ExistingLegacy mode browses the current UI engine and sets CredentialConnection. Any
			// other mode browses the private vault and sets PersonalCredentialConnection. A null
			// result means nothing was picked, and the model is left unchanged.
			var browseList = this.ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceModeEnum.ExistingLegacy ? EngineCurrencyManager.CurrentUIEngine.CredentialsAndCredentialDataEntries : EngineCurrencyManager.PrivateVaultEngine.CredentialsAndCredentialDataEntries;
			var browseResult = ActionManager.BrowseCredentials(browseList);

			if (browseResult == null) 
				return;
			
			if (this.ConnectionModel.CredentialSourceModeValue.Value == (int) CredentialSourceModeEnum.ExistingLegacy)
			{
				this.ConnectionModel.CredentialConnection = new ConnectionModel(browseResult);
			}
			else
			{
				this.ConnectionModel.PersonalCredentialConnection = new ConnectionModel(browseResult);
			}
        }

		[Action("butChangeCredentialsGroupClick:")]
		void butChangeCredentialsGroupClick(Foundation.NSObject sender)
		{
			var selectGroupDialog = new SelectGroupController
			{
				ShowCredentialGroup = true,
				ShowSessionGroup = false,
				AllowsMultipleSelection = false
			};

			selectGroupDialog.LoadConnectionList(EngineCurrencyManager.CurrentUIEngine.Credentials);

			// A Cancel result, or an empty selection, leaves the credential group unchanged.
			if (DialogHelper.RunSheetForController(selectGroupDialog) == DialogResult.Cancel || selectGroupDialog.SelectedNodes.IsNullOrEmpty())
				return;

			var selectedPath = string.Empty;
			
			foreach (var node in selectGroupDialog.SelectedNodes)
			{
				// Nodes without a parent are skipped. The Tag text of each other node is joined
				// with backslashes, so selecting only a root assigns an empty path.
				if (node.ParentNode != null)
				{
					if (!string.IsNullOrEmpty(selectedPath))
						selectedPath += "\\";

					selectedPath += node.Tag.ToString();
				}
			}

			this.ConnectionModel.CredentialConnectionGroup = selectedPath;
		}

		[Action("butChangeEmbeddedCredentialsClick:")]
		void butChangeEmbeddedCredentialsClick(Foundation.NSObject sender)
		{
			this.ShowCredentialsSelector();
		}

		[Action("butDeleteSelectedLastPassClick:")]
		void butDeleteSelectedLastPassClick(NSObject sender)
		{
			// Clearing the description makes UpdateDeleteSelectedButton hide the delete button.
			this.ConnectionModel.CredentialDynamicValue = string.Empty;
			this.ConnectionModel.CredentialDynamicDescription = string.Empty;

			this.UpdateDeleteSelectedButton();
		}

		[Action("butJumpClick:")]
		void butJumpClick(Foundation.NSObject sender)
		{
			var jumpController = new ConnectionJumpViewController(this.Connection.ID, ConnectionModel.Jump);

			try
			{
				// The dialog result is not used; the jump label is refreshed after the dialog
				// closes whatever its outcome, and the controller is released in finally.
				var result = jumpController.ShowDialog();
			}
			finally
			{
				jumpController.Release();
			}

            this.UpdateJumpButton();
        }

		[Action("butMyCredentialsClick:")]
		void butMyCredentialsClick(Foundation.NSObject sender)
		{
			ActionManager.EditMyPersonalCredentials();
		}
		
		[Action("butSelectFromListClick:")]
		void butSelectFromListClick(Foundation.NSObject sender)
		{
			// The credential entry is looked up by ID in the data source engine, and the current
			// value and description are passed as the starting choice. A null result or a false
			// Result leaves the model unchanged.
			var result = CredentialTypeManager.BrowseDynamicValue(Connection, EngineCurrencyManager.DataSourceEngine.FindConnection(this.ConnectionModel.CredentialConnectionID), this.ConnectionModel.CredentialDynamicValue, this.ConnectionModel.CredentialDynamicDescription);

			if (result == null || !result.Result)
				return;
			

			this.ConnectionModel.CredentialDynamicValue = result.Value;
			this.ConnectionModel.CredentialDynamicDescription = result.Description;
	
			// Recording the ID makes ObserveValue's comparison keep select-from-list offered for
			// this value.
			this.CredentialDynamicConnectionID = ConnectionModel.CredentialConnectionID;
			this.UpdateDeleteSelectedButton();
		
		}

		[Action("butSetEmbeddedCredentialsClick:")]
		void butSetEmbeddedCredentialsClick(Foundation.NSObject sender)
		{
			// The add dialog is limited to credential types, and in add-only mode only the chosen
			// type is needed from it.
			var selectCredentialController =
				new AddConnectionViewController(
					new ConnectionItemListViewModel
					{
						CanLoadContactTypes = false,
						CanLoadCredentialTypes = true,
						CanLoadDataEntryTypes = false,
						CanLoadDataEntryTemplates = false,
						CanLoadDocumentTypes = false,
						CanLoadGroupTypes = false,
						CanLoadImportTypes = false,
						CanLoadSessionScriptToolTypes = false,
						CanLoadSessionTypes = false,
						CanLoadSyncTypes = false,
						CanLoadTemplates = false,
						CanLoadVPNTypes = false,
						
						ImportOnly = false,
						IsChild = false,
						AddOnly = true
					});

			var result = DialogHelper.RunSheetForController(selectCredentialController);
			if (result != DialogResult.OK)
			{
				return;
			}

			var connections = selectCredentialController.GetList();

			// The type is written before the credential sheet opens, so it stays on the connection
			// even if that sheet is cancelled. The embedded view then shows only if the sheet was
			// accepted.
			this.Connection.Credentials.CredentialType = connections[0].Credentials.CredentialType;
			this.ShowEmbeddedCredentials = this.ShowCredentialsSelector();
			this.ShowSetEmbeddedCredentials = !this.ShowEmbeddedCredentials;
		}


		#region Private

		private void UpdateSelectFromListButtons()
		{

			if (ConnectionModel != null && ConnectionModel.CredentialSourceModeValue != null)
			{
				// ShowPersonalCredentials is true only in Personal mode; it is false when the
				// model or its mode is missing.
				this.ShowPersonalCredentials = ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceModeEnum.Personal;
			}
			else
			{
				this.ShowPersonalCredentials = false;
			}
			
		}

		private void UpdateDeleteSelectedButton()
		{
            // The delete button shows only while select-from-list is offered and the description
            // is not null, empty or whitespace.
            this.ShowDeleteSelectedLastPass = this.ShowSelectFromList && !string.IsNullOrWhiteSpace(this.ConnectionModel.CredentialDynamicDescription);
        }

		void ReleaseDesignerOutlets()
		{
			// Each outlet that is present is disposed and then nulled, so a second call does
			// nothing.
			if (butJump != null)
			{
				butJump.Dispose();
				butJump = null;
			}

			if (boxHeaderInfo != null)
			{
				boxHeaderInfo.Dispose();
				boxHeaderInfo = null;
			}

			if (cbxGroups != null)
			{
				cbxGroups.Dispose();
				cbxGroups = null;
			}

			if (ipImage != null)
			{
				ipImage.Dispose();
				ipImage = null;
			}

			if (txtName != null)
			{
				txtName.Dispose();
				txtName = null;
			}
		}

		#endregion

		#region Constructors

		// Called when created from unmanaged code        
		public ConnectionGroupViewController (IntPtr handle) : base (handle)
		{
			
		}

		// Called when created directly from a XIB file 
		[Export ("initWithCoder:")]
		public ConnectionGroupViewController (NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// Passes the class name as the nib name, with the main bundle, to the base constructor
		/// along with the connection.
		/// </summary>
		public ConnectionGroupViewController(Connection connection) : base(connection, nameof(ConnectionGroupViewController), NSBundle.MainBundle)
		{
		}
		#endregion
	}
}
