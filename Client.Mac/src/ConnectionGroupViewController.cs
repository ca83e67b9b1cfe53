/*
 * Backs the macOS editor for a group connection. Key-value-coded flag properties drive Cocoa
 * bindings that show or hide the credential controls, and ObserveValue recomputes them whenever
 * the connection model reports a change to embedded-credential availability, credential connection
 * ID or credential group. OnBeforeOKClick cleans the name, builds the full backslash-separated
 * group path, asks about duplicates and checks the save target before deferring to the base class.
 * The button handlers open sheets or dialogs and write their results back into ConnectionModel,
 * then refresh the affected flags. Release removes the observers for the same three key paths.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using AppKit;
using CoreGraphics;
using Foundation;

using Client;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Scaffolds;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Presenters;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ConnectionGroupViewController")]
	[ViewForConnectionType(ConnectionType.Group)]
	public partial class ConnectionGroupViewController : BaseConnectionViewController
	{
		/// <summary>
		/// Called by the Objective-C runtime when it wraps an existing native instance.
		/// </summary>
		public ConnectionGroupViewController (IntPtr handle) : base (handle)
		{
		}

		/// <summary>
		/// Used when the controller is created from an archive such as a nib.
		/// </summary>
		[Export("initWithCoder:")]
		public ConnectionGroupViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Loads the "ConnectionGroupView" nib from the main bundle for the given connection.
		/// </summary>
		public ConnectionGroupViewController (Connection connection) : base (connection, "ConnectionGroupView", NSBundle.MainBundle)
		{		
		}
		

		#region Properties

		/// <summary>
		/// The setter wraps the assignment in WillChangeValue/DidChangeValue so that bindings on
		/// "group" update; GroupConnectionFullName joins this parent path with the cleaned name.
		/// </summary>
		[Export("group")]
		public String Group { get { return groupField; } set { WillChangeValue("group"); groupField = value; DidChangeValue("group"); } }
		string groupField = string.Empty;

		/// <summary>
		/// Read from the data source on each access; it raises no change notifications, so bound
		/// controls are not told when the value changes.
		/// </summary>
		[Export("isAdvancedDataSource")]
		public bool IsAdvancedDataSource
		{
			get { return Kernel.ConnectionService.DataSource.IsAdvancedDataSource; }
		}

		[Export("privateVaultSearch")]
		public bool PrivateVaultSearch { get { return privateVaultSearchField; } set { WillChangeValue("privateVaultSearch"); privateVaultSearchField = value; DidChangeValue("privateVaultSearch"); } }
		bool privateVaultSearchField = false;
        
		/// <summary>
		/// Set by ShowCredentialsState and shown only together with ShowCredentialsPopup.
		/// </summary>
		[Export("showCredentialsGroup")]
		public bool ShowCredentialsGroup { get { return showCredentialsGroupField; } set { WillChangeValue("showCredentialsGroup"); showCredentialsGroupField = value; DidChangeValue("showCredentialsGroup"); } }
		bool showCredentialsGroupField = false;

		[Export("showCredentialsPopup")]
		public bool ShowCredentialsPopup { get { return showCredentialsPopupField; } set { WillChangeValue("showCredentialsPopup"); showCredentialsPopupField = value; DidChangeValue("showCredentialsPopup"); } }
		bool showCredentialsPopupField = false;

		[Export("showDeleteSelectedLastPass")]
		public bool ShowDeleteSelectedLastPass { get { return showDeleteSelectedLastPassField; } set { WillChangeValue("showDeleteSelectedLastPass"); showDeleteSelectedLastPassField = value; DidChangeValue("showDeleteSelectedLastPass"); } }
		bool showDeleteSelectedLastPassField = false;

		/// <summary>
		/// Paired with ShowSetEmbeddedCredentials: in embedded mode ObserveValue turns exactly one
		/// of them on, and in any other mode it turns both off.
		/// </summary>
		[Export("showEmbeddedCredentials")]
		public bool ShowEmbeddedCredentials { get { return showEmbeddedCredentialsField; } set { WillChangeValue("showEmbeddedCredentials"); showEmbeddedCredentialsField = value; DidChangeValue("showEmbeddedCredentials"); } }
		bool showEmbeddedCredentialsField = false;

		[Export("showMyCredentials")]
		public bool ShowMyCredentials { get { return showMyCredentialsField; } set { WillChangeValue("showMyCredentials"); showMyCredentialsField = value; DidChangeValue("showMyCredentials"); } }
		bool showMyCredentialsField = false;

		[Export("showPersonalCredentials")]
		public bool ShowPersonalCredentials { get { return showPersonalCredentialsField; } set { WillChangeValue("showPersonalCredentials"); showPersonalCredentialsField = value; DidChangeValue("showPersonalCredentials"); } }
		bool showPersonalCredentialsField = false;

		[Export("showSelectFromList")]
		public bool ShowSelectFromList
		{
			get { return showSelectFromListField; }
			// Change notifications bracket the model reset, so observers of "showSelectFromList"
			// see the cleared dynamic value as well.
			set
			{
				WillChangeValue("showSelectFromList");
				showSelectFromListField = value;
				// Hiding the list also clears the stored dynamic value and description, so none
				// stays on the model once the list is gone.
				if (!value)
				{
					this.ConnectionModel.CredentialDynamicValue = string.Empty;
					this.ConnectionModel.CredentialDynamicDescription = string.Empty;
				}
				DidChangeValue("showSelectFromList");
			}
		}
		bool showSelectFromListField = false;

		[Export("showSetEmbeddedCredentials")]
		public bool ShowSetEmbeddedCredentials { get { return showSetEmbeddedCredentialsField; } set { WillChangeValue("showSetEmbeddedCredentials"); showSetEmbeddedCredentialsField = value; DidChangeValue("showSetEmbeddedCredentials"); } }
		bool showSetEmbeddedCredentialsField = false;

		/// <summary>
		/// Decides which embedded control appears: when true, ShowEmbeddedCredentials; when false,
		/// ShowSetEmbeddedCredentials.
		/// </summary>
		bool mercuryEmbeddedCredentialsAvailableField = false;

		/// <summary>
		/// Casts the base view, so it throws InvalidCastException if the loaded view is not a
		/// ConnectionGroupView.
		/// </summary>
		public new ConnectionGroupView View
		{
			get
			{
				return (ConnectionGroupView)base.View;
			}
		}

		/// <summary>
		/// Credential connection ID for which the select-from-list control may be shown. It is
		/// updated on every "credentialConnectionId" notification and after a value is chosen from
		/// the list.
		/// </summary>
		private string CredentialDynamicConnectionID { get { return credentialDynamicConnectionIDField; } set { credentialDynamicConnectionIDField = value; } }
		string credentialDynamicConnectionIDField;

		/// <summary>
		/// The preferred size is taken from the header box alone, so only that box's frame sets the
		/// view's size.
		/// </summary>
		public override void CalculatePreferredSize()
		{
			var height = this.boxHeaderInfo.Frame.Height;
			var width = this.boxHeaderInfo.Frame.Width;
			this.View.PreferredSize = new CGSize(width, height);
		}

		public override void ObserveValue(NSString keyPath, NSObject control, NSDictionary change, IntPtr context)
		{
			// Only these three key paths, sent by ConnectionModel, are handled here; every other
			// notification goes to the base class.
			if (keyPath == "embeddedCredentialsAvailable" || keyPath == "credentialConnectionId" || keyPath == "credentialConnectionGroup")
			{
				if (control == this.ConnectionModel)
				{
					var isEmbedded = this.ConnectionModel != null && this.ConnectionModel.CredentialSourceModeValue != null && this.ConnectionModel.CredentialSourceModeValue.Value == (int)Daldevel.RemoteDesktopManager.CredentialSourceMode.Embedded;
					var showEmbedded = isEmbedded;

					ShowEmbeddedCredentials = showEmbedded && mercuryEmbeddedCredentialsAvailableField;
					ShowSetEmbeddedCredentials = showEmbedded && !mercuryEmbeddedCredentialsAvailableField;

					ShowCredentialsState();

					var supportsDynamicValue = this.ConnectionModel.CredentialSourceModeValue.Value == (int)Daldevel.RemoteDesktopManager.CredentialSourceMode.CredentialEntry && CredentialTypeManager.SupportCredentialDynamicValue(this.ConnectionModel.CredentialConnectionID, false);
					var selectFromList = supportsDynamicValue && CredentialDynamicConnectionID == this.ConnectionModel.CredentialConnectionID;

					ShowSelectFromList = selectFromList;
					PrivateVaultSearch = this.ConnectionModel.CredentialSourceModeValue != null && this.ConnectionModel.CredentialSourceModeValue.Value == (int)Daldevel.RemoteDesktopManager.CredentialSourceMode.PrivateVaultSearch;

					// The ID is stored only after selectFromList has been computed, so the first
					// notification for a new ID always hides the list.
					if (keyPath == "credentialConnectionId")
					{
						CredentialDynamicConnectionID = this.ConnectionModel.CredentialConnectionID;
					}

					ShowMyCredentials = this.ConnectionModel.CredentialSourceModeValue.Value == (int)Daldevel.RemoteDesktopManager.CredentialSourceMode.Personal;
					// These calls run after ShowSelectFromList is set, because
					// ShowDynamicCredentialState reads it.
					ShowPersonalCredentialsState();
					ShowDynamicCredentialState();

					// Returning here keeps handled notifications away from the base observer.
					return;
				}
			}

			base.ObserveValue(keyPath, control, change, context);
		}

		/// <summary>
		/// Returning false keeps the dialog open; each failed check stops before the model's Group
		/// is changed or the base validation runs.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			string name = CleanName(this.ConnectionModel.Name);

			if (string.IsNullOrEmpty(name))
			{
				// An empty cleaned name falls back to DefaultName, which is also written into the
				// model.
				name = this.ConnectionModel.Name = this.DefaultName;
			}

			// In template mode an empty name is allowed.
			if (!this.IsTemplateMode && string.IsNullOrEmpty(name))
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.GroupNameIsRequired);
				return false;
			}

			var groupName = GroupConnectionFullName;
			
			Connection[] connections;

			// Duplicates are looked up in the private vault when it is current, and in the data
			// source otherwise.
			if (PrivateConnectionManager.IsCurrent)
			{
				connections = EngineCurrencyManager.PrivateVaultEngine.FindConnectionGroups(groupName);
			}
			else
			{
				connections = EngineCurrencyManager.DataSourceEngine.FindConnectionGroups(groupName);
			}

			if (connections != null)
			{
				foreach (var connection in connections)
				{
					// The group being edited is skipped, so saving it again does not prompt. Each
					// other match asks once: No cancels the save, and Yes moves on to the next
					// match.
					if (connection.ID != this.Connection.ID)
					{
						var result = Kernel.UIService.ShowYesNoQuestionMessage(MsgResources.DuplicateGroupExists);
						if (result == System.Windows.Forms.DialogResult.No)
						{
							return false;
						}
					}
				}
			}

			// The full path is assigned before CanSaveInGroup, so the check runs against the path
			// that will be saved.
			this.ConnectionModel.Group = groupName;

			if (!CanSaveInGroup(this.ConnectionModel.Group, IsNew))
			{
				return false;
			}

			return base.OnBeforeOKClick();
		}

		/// <summary>
		/// If the base class refuses to release, the observers stay registered and false is
		/// returned.
		/// </summary>
		public override bool Release()
		{
			if (!base.Release())
			{
				return false;
			}

			if (this.ConnectionModel != null)
			{
				// After these calls, model changes no longer reach ObserveValue.
				this.ConnectionModel.RemoveObserver(this, "embeddedCredentialsAvailable", IntPtr.Zero);
				this.ConnectionModel.RemoveObserver(this, "credentialConnectionId", IntPtr.Zero);
				this.ConnectionModel.RemoveObserver(this, "credentialConnectionGroup", IntPtr.Zero);
			}

			return true;
		}

		/// <summary>
		/// Only the first descriptor is used: its type value is mapped to a group type and its
		/// subtype is copied.
		/// </summary>
		public override void SaveSelectedType(IEnumerable<IConnectionTypeDescriptor> selectedTypeDescriptors)
		{
			var descriptor = selectedTypeDescriptors.FirstOrDefault();
			this.ConnectionModel.GroupDetails.GroupType = GroupConnectionTypeDescriptor.ToGroupConnectionType(descriptor.TypeValue);
			this.ConnectionModel.GroupDetails.ConnectionSubType = descriptor.SubType;
		}

		public override void SetImage(NSImage image)
		{
			this.ipImage.Image = image;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Example: "A \\" becomes "A \\" after TrimEnd, "A " after Trim('\\'), and "A" after the
		/// last TrimEnd. Null becomes "". Backslashes are stripped from both ends.
		/// </summary>
		private static string CleanName(string name)
		{
			return StringUtils.NullToEmpty(name)
				.TrimEnd().Trim('\\').TrimEnd();
		}

		/// <summary>
		/// The credentials are edited on a clone, so cancelling leaves this.Connection unchanged.
		/// On OK the credentials are copied back and the credentials model is reset. The method
		/// returns true only on OK, and both controllers are released whatever the result.
		/// </summary>
		private bool ShowCredentialsControlEmbeddedDialog()
		{
			var newConnection = this.Connection.Clone(true, true);
			var credentials = new ConnectionCredentialsViewController(newConnection);
			var host = new ConnectionHostViewController(credentials, newConnection, ConnectionType.Credential, ConnectionOverrideMode.CredentialsControl, ConnectionEditMode.ConnectionType, false)
			{
				CanChangeType = true,
				ShowSidebar = true
			};

			var result = DialogHelper.RunSheetForController(host);

			bool retr = false;

			if (result == System.Windows.Forms.DialogResult.OK)
			{
				this.Connection.Credentials = newConnection.Credentials;
				this.ConnectionModel.ResetCredentialsModel();
				retr = true;
			}

			host.Release();
			credentials.Release();

			return retr;
		}

		/// <summary>
		/// Example: Group "Prod" and Name "Web\\" give "Prod\\Web". An empty Group gives "Web".
		/// When Group equals the cleaned name, the name alone is returned, not "Web\\Web".
		/// </summary>
		private string GroupConnectionFullName
		{
			get
			{
				var groupTreeName = Group;
				var name = CleanName(this.ConnectionModel.Name);

				if (groupTreeName == name)
				{
					return CleanName(this.ConnectionModel.Name);
				}

				if (!string.IsNullOrEmpty(groupTreeName))
				{
					groupTreeName += "\\";
				}

				return groupTreeName + name;
			}
		}

		/// <summary>
		/// The default large image for the group type comes first, followed by the colored
		/// variants. Without a default image an empty array is returned.
		/// </summary>
		private RDMImage[] GetLargeImages()
		{
			var largeImage = Kernel.ImageService.GetDefaultLargeImage(this.ConnectionModel.Connection.GroupDetails.GroupType, this.ConnectionModel.Connection.GroupDetails.ConnectionSubType);

			if (largeImage != null)
			{
				var retList = new List<RDMImage>();
				retList.Add(new RDMImage(largeImage));

				var coloredImages = RDMImagePicker.GetDefaultColoredLargeImages(this.Connection).ToArray<RDMImage>();
				
				if (coloredImages != null)
				{
					retList.AddRange(coloredImages);
				}
				return retList.ToArray();
			}

			return new RDMImage[0];
		}

		private void FormatJumpButton()
		{
			// With a null ConnectionModel, null is passed for the label. SizeToFit resizes the
			// button to fit its new title.
			this.butJump.Title = JumpManager.GetJumpLabel(this.ConnectionModel?.Jump.JumpConnection);
			this.butJump.SizeToFit();
		}

		/// <summary>
		/// The popup appears in credential-entry mode whatever the ID. The group control appears
		/// only when, in addition, the ID equals Guid.Empty's string form.
		/// </summary>
		private void ShowCredentialsState()
		{
			bool value = this.ConnectionModel != null && this.ConnectionModel.CredentialSourceModeValue != null && this.ConnectionModel.CredentialSourceModeValue.Value == (int)Daldevel.RemoteDesktopManager.CredentialSourceMode.CredentialEntry;
			bool sf = value && this.ConnectionModel.CredentialConnectionID == Guid.Empty.ToString();

			ShowCredentialsGroup = sf;
			ShowCredentialsPopup = value;
		}

		private void ShowDynamicCredentialState()
		{
			// The delete button requires the list to be shown and a non-blank description to be
			// present.
			ShowDeleteSelectedLastPass = (ShowSelectFromList && !string.IsNullOrWhiteSpace(this.ConnectionModel.CredentialDynamicDescription));
		}

		private void ShowPersonalCredentialsState()
		{
			ShowPersonalCredentials = this.ConnectionModel != null && (this.ConnectionModel.CredentialSourceModeValue != null && this.ConnectionModel.CredentialSourceModeValue.Value == (int)Daldevel.RemoteDesktopManager.CredentialMode.Individual);
		}

		private void SetNameFocus()
		{
			// Moves keyboard focus to the name field.
			this.txtName.BecomeFirstResponder();
		}
		#endregion

		#region Events

		partial void butBrowseCredentialsList_Click(NSObject sender)
		{
			// The same mode test chooses both the entry list and, below, the model property that
			// receives the choice. Credential-entry mode uses the current UI engine; any other
			// mode uses the private vault.
			var connections = this.ConnectionModel.CredentialSourceModeValue.Value == (int)Daldevel.RemoteDesktopManager.CredentialSourceMode.CredentialEntry ? 
				EngineCurrencyManager.CurrentUIEngine.CredentialsAndCredentialDataEntries
				: EngineCurrencyManager.PrivateVaultEngine.CredentialsAndCredentialDataEntries;

			var conn = ActionManager.BrowseCredentials(connections);

			// Cancelling the browse, or choosing something that is not a Connection, changes
			// nothing.
			if (conn is null || !(conn is Connection))
			{
				return;
			}

			if (this.ConnectionModel.CredentialSourceModeValue.Value == (int)Daldevel.RemoteDesktopManager.CredentialSourceMode.CredentialEntry)
			{
				this.ConnectionModel.CredentialConnection = new ConnectionModel((Connection)conn);
			}
			else
			{
				this.ConnectionModel.PersonalCredentialConnection = new ConnectionModel((Connection)conn);
			}
		}

		partial void butChangeCredentialsGroupClick(NSObject sender)
		{
			var host = new SelectGroupController()
			{
				ShowCredentialGroup = true,
				ShowSessionGroup = false,
				AllowsMultipleSelection = false
			};

			host.LoadConnectionList(EngineCurrencyManager.CurrentUIEngine.Credentials);
			// A cancelled sheet, or one with no selection, leaves the credential group unchanged.
			if (DialogHelper.RunSheetForController(host) == System.Windows.Forms.DialogResult.Cancel || ArrayUtils.IsNullOrEmpty(host.SelectedNodes))
			{
				return;
			}

			var credentialsGroup = string.Empty;

			foreach (var node in host.SelectedNodes)
			{
				// Root nodes are skipped; the tags of the other selected nodes are joined with
				// backslashes. For example, a single node tagged "Admins" gives "Admins".
				if (node.ParentNode != null)
				{
					if (!string.IsNullOrEmpty(credentialsGroup))
					{
						credentialsGroup += "\\";
					}
					credentialsGroup += node.Tag.ToString();
				}
			}

			// Writes to the "credentialConnectionGroup" key path that ObserveValue handles.
			this.ConnectionModel.CredentialConnectionGroup = credentialsGroup;
		}

		partial void butChangeEmbeddedCredentialsClick(NSObject sender)
		{
			// Opens the embedded credentials editor; the visibility flags are left as they are.
			var res = ShowCredentialsControlEmbeddedDialog();
		}

		partial void butDeleteSelectedLastPassClick(NSObject sender)
		{
			// Reset dynamic value
			this.ConnectionModel.CredentialDynamicValue = string.Empty;
			this.ConnectionModel.CredentialDynamicDescription = string.Empty;

			// Refreshing here hides the delete button now that the description is blank.
			ShowDynamicCredentialState();
		}

		partial void butJumpClick(NSObject sender)
		{
			var controller = new ConnectionJumpViewController(this.Connection.ID, this.ConnectionModel.Jump);
			// The dialog edits ConnectionModel.Jump directly. The controller is released in
			// finally even if ShowDialog throws, and the button label is refreshed afterwards.
			try
			{
				controller.ShowDialog(null);
			}
			finally
			{
				controller.Release();
			}

			FormatJumpButton();
		}
		
		partial void butMyCredentialsClick(NSObject sender)
		{
			ActionManager.EditMyPersonalCredentials();
		}

		partial void butSelectFromListClick(NSObject sender)
		{
			// The current value and description are passed as the starting selection, and the
			// credential entry is looked up in the data source engine by ID.
			var result = Daldevel.RemoteDesktopManager.Managers.CredentialTypeManager.BrowseDynamicValue(this.Connection, EngineCurrencyManager.DataSourceEngine.FindConnection(this.ConnectionModel.CredentialConnectionID), this.ConnectionModel.CredentialDynamicValue, this.ConnectionModel.CredentialDynamicDescription);

			// A null or unsuccessful result, such as a cancel, leaves everything unchanged.
			if (result == null || !result.Result)
			{
				return;
			}

			this.ConnectionModel.CredentialDynamicValue = result.Value;
			this.ConnectionModel.CredentialDynamicDescription = result.Description;
			// Recording the ID lets ObserveValue keep the list visible for this credential entry.
			CredentialDynamicConnectionID = this.ConnectionModel.CredentialConnectionID;
			ShowDynamicCredentialState();
		}

		partial void butSetEmbeddedCredentialsClick(NSObject sender)
		{
			// Restricts the add dialog to credential types, in add-only mode.
			var vm = new ConnectionItemListViewModel()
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
			};

			var addConnection = new AddConnectionViewController(vm);
			var connectionResult = DialogHelper.RunSheetForController(addConnection);
			if (connectionResult != System.Windows.Forms.DialogResult.OK)
			{
				return;
			}

			var conns = addConnection.GetList();

			// Only the first returned entry's credential type is copied before the embedded editor
			// opens.
			this.Connection.Credentials.CredentialType = conns[0].Credentials.CredentialType;

			// The editor's result sets which of the two embedded controls is shown; they always
			// end up as opposites.
			this.ShowEmbeddedCredentials = ShowCredentialsControlEmbeddedDialog();
			this.ShowSetEmbeddedCredentials = !this.ShowEmbeddedCredentials;
		}

		#endregion
	}
}
