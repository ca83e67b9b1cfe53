/*
 * Backs the general tab of a connection's settings dialog: it fills the folder, display, monitor,
 * credential-source and host combo boxes from the entry, keeps edits in view state, and writes
 * them back only in SaveInConnection. The constructor stores the jump settings, the dynamic
 * credential value and the PAM credential in members instead of on the Connection, fills the
 * lists, then calls SetControlStates. Change handlers re-read the combos, reload dependent lists,
 * signal the change through OptionChangeManager and call SetControlStates again to refresh
 * visibility and labels. Each combo row holds display text in column 0 and its value object in
 * column 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ConstrainedExecution;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Client.ViewModels;
using Client.ViewModels.DataSources;
using Client.Views.Controls;
using Client.Windows;
using Client.Windows.Select;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.ClientSpecific;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.ConWindows.Connections.Protocols;
using Daldevel.RemoteDesktopManager.Enums;
using Daldevel.RemoteDesktopManager.Factories;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Safe;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.ConnectionSettings
{
    using UIHelper = Client.Helpers.UIHelper;

	public partial class ConnectionGeneralSettingsView : BaseGeneralSettingsView, IOptionChangeAware
	{
		/// <summary>
		/// Column of each combo row holding the text shown to the user; CurrentGroup reads the
		/// folder name from it.
		/// </summary>
		private const int COMBOBOX_COLUMN_TEXT = 0;

		/// <summary>
		/// Column holding the row's value: a Connection for the credential and host lists, an enum
		/// value for the mode lists.
		/// </summary>
		private const int COMBOBOX_COLUMN_VALUE = 1;

		/// <summary>
		/// The PAM credential chosen in PamRepository mode; it is held here until SaveInConnection
		/// and written to the entry only when that mode is active.
		/// </summary>
		private string pamCredentialName;

		private string pamCredentialID;

		private string pamCredentialVaultID;

		#region Properties

		/// <summary>
		/// Working copy of the entry's dynamic credential description, changed by the browse link
		/// or the clear button; SaveInConnection writes it back only in Dynamic and Repository
		/// modes.
		/// </summary>
		private string CredentialDynamicDescription { get; set; }

		private string CredentialDynamicValue { get; set; }

		/// <summary>
		/// Text of the active folder row, or an empty string when no row is active.
		/// </summary>
		public override string CurrentGroup
		{
			get
			{
				return this.cbFolderList.GetActiveIter(out TreeIter active) ? this.cbFolderList.Model?.GetValue(active, COMBOBOX_COLUMN_TEXT) as string : string.Empty;
			}
		}

		/// <summary>
		/// Each fixed credential mode maps to its own fixed ID string, the same strings
		/// SaveInConnection writes; modes with no case here, such as Repository, return the ID of
		/// the selected credential, or null when none is selected.
		/// </summary>
		private string CredentialConnectionID
		{
			get
			{
				CredentialSourceMode credentialSourceMode = this.GetCurrentCredentialSourceMode();

				switch (credentialSourceMode)
				{
					case CredentialSourceMode.Default:
						return string.Empty;
					case CredentialSourceMode.Embedded:
						return "0C0C8D0A-CE6D-40E7-84D0-343D488E2DBA";
					case CredentialSourceMode.Vault:
						return "9F3C3BCF-068A-4927-B996-CA52154CAE3B";
					case CredentialSourceMode.Pam:
					case CredentialSourceMode.PamDH:
						return "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF";
					case CredentialSourceMode.Dynamic:
						return "245A4245-48E7-4DF5-9C4C-11861D8E1F81";
					case CredentialSourceMode.Inherited:
						return "B87B29D9-9239-4D7B-86D8-9B53DCD3BA9F";
					case CredentialSourceMode.Ticket:
						return "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC";
					case CredentialSourceMode.PamRepository:
						return "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE";
					default:
						{
							if (this.cbCredentials.GetActiveIter(out TreeIter active)) 
							{
								Connection credential = this.cbCredentials.Model.GetValue(active, COMBOBOX_COLUMN_VALUE) as Connection;
								return credential?.ID.ToString();
							}

							return null;
						}
				}
			}
		}

		/// <summary>
		/// Column 1 holds the enum value; with no active row the mode falls back to Default.
		/// </summary>
		private ConnectionDisplayMode DisplayMode
		{
			get
			{
				TreeIter iter;

				return this.cbDisplayMode.GetActiveIter(out iter) ? (ConnectionDisplayMode)(this.cbDisplayMode.Model.GetValue(iter, 1)) : ConnectionDisplayMode.Default;
			}
		}

		/// <summary>
		/// Undefined and Stand_alone never point at a host entry, so they yield an empty ID; other
		/// modes give the selected host's ID, or null when no host row is active.
		/// </summary>
		private string HostConnectionID
		{
			get
			{
				var source = this.HostSourceMode;

				if (source == HostSourceMode.Undefined || source == HostSourceMode.Stand_alone)
				{
					return string.Empty;
				}

				var session = this.HostSession;

				return session?.ID.ToString();
			}
			set
			{
				// An empty value leaves the current selection and shows no message.
				if (string.IsNullOrEmpty(value))
				{
					return;
				}

				var connectionSelected = false;

				// A saved host path means the entry was linked before; when the value is the entry's own
				// saved host, the first pass matches on the full name of each listed host, and only if
				// that fails does the second pass compare IDs with the given value.
				if (!string.IsNullOrEmpty(this.Connection.HostConnectionSavedPath) && string.Equals(value, this.Connection.HostConnectionID, StringComparison.OrdinalIgnoreCase))
				{
					this.cbHostSession.Model.Foreach((model, path, iter) =>
					                                 {
						                                 if ((this.cbHostSession.Model.GetValue(iter, 1) as Connection)?.GetNameFull() == this.Connection.HostConnectionSavedPath)
						                                 {
							                                 this.cbHostSession.SetActiveIter(iter);

							                                 connectionSelected = true;

							                                 return true;
						                                 }

						                                 return false;
					                                 });

					if (connectionSelected)
					{
						return;
					}
				}

				// Matching is case-insensitive because both sides are upper-cased, so a lowercase
				// saved ID still finds its row.
				this.cbHostSession.Model.Foreach((model, path, iter) =>
				                                 {
					                                 var host = this.cbHostSession.Model.GetValue(iter, 1) as Connection;

					                                 if (host?.ID.ToString().ToUpper() == value.ToUpper())
					                                 {
						                                 this.cbHostSession.SetActiveIter(iter);

						                                 connectionSelected = true;

						                                 return true;
					                                 }

					                                 return false;
				                                 });

				// Neither pass found a row, so the user is warned that the host link will be lost
				// on save.
				if (!connectionSelected)
				{
					UIManager.ShowValidationMessage(MsgResources.UnableToFindTheHostSessionThisSettingWillBeLost);
				}
			}
		}

		/// <summary>
		/// ID of the selected credential for Dynamic mode lookups, or an empty string when nothing
		/// or a non-Connection value is selected.
		/// </summary>
		private string PersonalCredentialConnectionID => this.cbCredentials.GetActiveIter(out TreeIter iter) ? (this.cbCredentials.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Connection)?.ID.ToString() ?? string.Empty : string.Empty;

		private Connection HostSession => this.cbHostSession.GetActiveIter(out TreeIter iter) ? this.cbHostSession.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Connection : null;

		/// <summary>
		/// With no active row the mode falls back to Undefined, which HostConnectionID and
		/// UseHostRepository treat as having no host.
		/// </summary>
		private HostSourceMode HostSourceMode => this.cbHostMode.GetActiveIter(out TreeIter active) ? (HostSourceMode)(this.cbHostMode.Model.GetValue(active, COMBOBOX_COLUMN_VALUE)) : HostSourceMode.Undefined;

		private string PamCredentialName
		{
			get => this.pamCredentialName;
			// Setting the name also fills the search entry, so the PAM account name shows in the
			// same text box Ticket mode uses for its search string.
			set => this.pamCredentialName = this.txtUserVaultSearch.Text = value;
		}

		/// <summary>
		/// Repository counts only once a host is actually picked; None (a new entry's mode: its own
		/// host) and Undefined don't use the host repository, Stand_alone and the other defined modes do.
		/// </summary>
		private bool UseHostRepository => this.HostSourceMode switch
		{
			HostSourceMode.Repository               => this.HostSession != null,
			HostSourceMode.None                     => false,
			HostSourceMode.Undefined                => false,
			_                                       => true
		};

		/// <summary>
		/// The jump settings live in these members until SaveInConnection copies them onto the
		/// entry; OnConfigureJump replaces them when the jump dialog is confirmed.
		/// </summary>
		private JumpType JumpType { get; set; }

		private string JumpConnectionID { get; set; }

		private bool FilterIsJumpHost { get; set; }

		private string PrivateVaultSearchString { get; set; }

		#endregion

		#region Constructors

		#pragma warning disable 169
		/// <summary>
		/// Widgets bound by the builder from the view's layout; the fields are read-only and,
		/// besides cbFolderList, never reassigned.
		/// </summary>
		[Builder.Object] private readonly Box boxCreds;
		[Builder.Object] private readonly Label butCredentialDynamicValue;
		[Builder.Object] private readonly Label lblHost;
		[Builder.Object] private readonly Label lblName;
		[Builder.Object] private readonly Label lblDisplay;
		[Builder.Object] private readonly Label lblCredentials;
		[Builder.Object] private readonly Label lblJump;
		[Builder.Object] private readonly Button butClearCredentialDynamicValue;
		[Builder.Object] private readonly Button butCredentialSettings;
		[Builder.Object] private readonly Button btnJump;
		[Builder.Object] private readonly Button butHostSession;
		[Builder.Object] private readonly ComboBox cbFolderList = null;
		[Builder.Object] private readonly ListStore folderStore;
		[Builder.Object] private readonly ComboBox cbCredentials;
		[Builder.Object] private readonly ComboBox cbCredentialSource;
		[Builder.Object] private readonly ComboBox cbDisplayMode;
		[Builder.Object] private readonly ComboBox cbDisplayMonitor;
		[Builder.Object] private readonly ComboBox cbHostMode;
		[Builder.Object] private readonly ComboBox cbHostSession;
		[Builder.Object] private readonly Entry txtName;
		[Builder.Object] private readonly Entry txtUserVaultSearch;
		#pragma warning restore 169

		/// <summary>
		/// Same as the main constructor with a null engine passed to the base view.
		/// </summary>
		public ConnectionGeneralSettingsView(Connection connection, ConnectionEditMode connectionEditMode, bool isNew, string selectedGroup = null)
		: this(null, connection, connectionEditMode, isNew, selectedGroup)
		{
		}

		public ConnectionGeneralSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode, bool isNew, string selectedGroup = null)
		: base(engine, connection, connectionEditMode)
		{
			// For a duplicate we need to create a new ID
			this.IsNew = isNew;

			// Load jump type in temp member variables because we want the Connection unmodified
			// until they click OK
			this.JumpType             = connection.Jump.JumpType;
			// Kept as a string because the jump dialog and FindConnection take the ID as text;
			// SaveInConnection turns it back into a Guid.
			this.JumpConnectionID     = connection.Jump.ConnectionID.ToString();
			this.FilterIsJumpHost     = connection.Jump.FilterIsJumpHost;
			this.PrivateVaultSearchString = connection.Jump.PrivateVaultSearchString;

			// Re-wraps the builder's native folder combo handle in an AutoCompleteComboBox,
			// assigning the read-only field here in the constructor.
			this.cbFolderList = new AutoCompleteComboBox(this.cbFolderList.OwnedHandle);

			// On SaveInConnection, change hte values if the modification did save.
			this.CredentialDynamicValue = this.Connection.CredentialDynamicValue;
			this.CredentialDynamicDescription = this.Connection.CredentialDynamicDescription;

			// Groups load for every entry type, Report included, because the folder list stays
			// visible on Report entries.
			this.LoadGroups(connection, selectedGroup);

			if (connection.ConnectionType != ConnectionType.Report)
			{
				// Report entries skip the display, monitor, credential and host lists;
				// SetControlStates later hides those controls for them.
				this.FillDisplayMode();
				this.FillDisplayMonitor();
				this.FillCredentialSource(this.cbCredentialSource);
				// Filling the host modes also feeds the saved host ID into the HostConnectionID
				// setter, which looks for that host in the host list.
				this.FillHostSource();
			}

			// The search entry serves two modes: in PamRepository it shows the PAM account name,
			// otherwise it shows the saved search string used by Ticket mode.
			if (this.GetCurrentCredentialSourceMode() == CredentialSourceMode.PamRepository)
			{
				this.PamCredentialName = this.Connection.PamCredentialName ?? string.Empty;
				this.pamCredentialID = this.Connection.PamCredentialID;
				this.pamCredentialVaultID = this.Connection.PamCredentialVaultID;
			}
			else
			{
				this.txtUserVaultSearch.Text = this.Connection.CredentialPrivateVaultSearchString ?? string.Empty;
			}

			// Runs last so that visibility and labels reflect the lists just filled.
			SetControlStates();
		}

		#endregion

		#region Interface implementation

		/// <summary>
		/// Only a "ConnectionImage" option carrying an image is handled; every other option name or
		/// value type is ignored.
		/// </summary>
		public void OptionChanged(string optionName, object option)
		{
			if (optionName == "ConnectionImage")
			{
				if (option is Daldevel.Drawing.Image j)
				{
					this.ImagePanel.AssignImage(j, false);
				}
			}
		}

		#endregion

		#region Virtual methods

		/// <summary>
		/// Steps run in order: base checks, group permission, image, then the mode fields; a false
		/// return at any step stops the save.
		/// </summary>
		public override bool SaveInConnection(Connection connectionToSave)
		{
			if (!base.SaveInConnection(connectionToSave))
			{
				return false;
			}

			// The check uses the newly chosen group.
			if (!this.CanSaveInGroup(this.CurrentGroup, this.IsNewButNotDuplicate))
			{
				return false;
			}

			var group = this.CurrentGroup;
			connectionToSave.Group = group == string.Empty ? string.Empty : group;

			this.ImagePanel.SaveConnectionFromControls(connectionToSave);

			// Report entries keep only group and image; display, credential, jump and host fields
			// are left as they were.
			if (connectionToSave.ConnectionType == ConnectionType.Report)
			{
				return true;
			}

			connectionToSave.DisplayMode = this.DisplayMode;

			// With no active monitor row the save fails, though the group and image already
			// written above stay on connectionToSave.
			if (!this.cbDisplayMonitor.GetActiveIter(out TreeIter displayMonitorTreeIter))
			{
				return false;
			}

			connectionToSave.DisplayMonitor          = (DisplayMonitor)(this.cbDisplayMonitor.Model.GetValue(displayMonitorTreeIter, 1));
			// Every credential field is blanked first so that only the mode chosen below leaves
			// values behind; switching from PamRepository to Ticket, for example, drops the PAM
			// ID, name and vault.
			connectionToSave.CredentialConnectionID  = string.Empty;
			connectionToSave.CredentialConnectionSavedPath = string.Empty;
			connectionToSave.CredentialConnectionGroup = string.Empty;
			connectionToSave.PersonalConnectionID = string.Empty;
			connectionToSave.CredentialDynamicValue = string.Empty;
			connectionToSave.CredentialDynamicDescription = string.Empty;
			connectionToSave.CredentialPrivateVaultSearchString = string.Empty;
			connectionToSave.CredentialInheritedMode = CredentialInheritedMode.Default;
			connectionToSave.PamCredentialID = string.Empty;
			connectionToSave.PamCredentialName = string.Empty;
			connectionToSave.PamCredentialVaultID = string.Empty;
			// The jump values come from the members loaded in the constructor or changed in the
			// jump dialog, not from the entry itself.
			connectionToSave.Jump.ConnectionID = this.JumpConnectionID.ToGuid();
			connectionToSave.Jump.JumpType = this.JumpType;
			connectionToSave.Jump.FilterIsJumpHost = this.FilterIsJumpHost;
			connectionToSave.Jump.PrivateVaultSearchString = this.PrivateVaultSearchString;

			switch (this.GetCurrentCredentialSourceMode())
			{
				case CredentialSourceMode.Embedded:
					connectionToSave.CredentialConnectionID = "0C0C8D0A-CE6D-40E7-84D0-343D488E2DBA";
					break;
				case CredentialSourceMode.Vault:
					connectionToSave.CredentialConnectionID = "9F3C3BCF-068A-4927-B996-CA52154CAE3B";
					break;
				case CredentialSourceMode.Inherited:
					connectionToSave.CredentialConnectionID = "B87B29D9-9239-4D7B-86D8-9B53DCD3BA9F";
					break;
				case CredentialSourceMode.Pam:
				case CredentialSourceMode.PamDH:
					connectionToSave.CredentialConnectionID = "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF";
					break;
				// Dynamic mode stores the fixed ID plus the personal credential picked in the list
				// and the dynamic value it uses.
				case CredentialSourceMode.Dynamic:
					connectionToSave.CredentialConnectionID = "245A4245-48E7-4DF5-9C4C-11861D8E1F81";

					if (this.cbCredentials.GetActiveIter(out TreeIter personalCredential))
					{
						connectionToSave.PersonalConnectionID = (this.cbCredentials.Model.GetValue(personalCredential, COMBOBOX_COLUMN_VALUE) as Connection)?.ID.ToString() ?? string.Empty;
					}

					connectionToSave.CredentialDynamicValue = this.CredentialDynamicValue;
					connectionToSave.CredentialDynamicDescription = this.CredentialDynamicDescription;
					break;
				case CredentialSourceMode.Ticket:
					connectionToSave.CredentialConnectionID = "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC";
					connectionToSave.CredentialPrivateVaultSearchString = this.txtUserVaultSearch.Text;
					break;
				// Repository stores the real credential's ID and full path; when no credential is
				// selected the ID stays empty.
				case CredentialSourceMode.Repository:
					if (this.cbCredentials.GetActiveIter(out TreeIter dataSourceCredential))
					{
						if (this.cbCredentials.Model.GetValue(dataSourceCredential, COMBOBOX_COLUMN_VALUE) is Connection credential)
						{
							connectionToSave.CredentialConnectionID        = credential.ID.ToString();
							connectionToSave.CredentialConnectionSavedPath = credential.GetNameFull() ?? string.Empty;
						}
					}

					connectionToSave.CredentialDynamicValue = this.CredentialDynamicValue;
					connectionToSave.CredentialDynamicDescription = this.CredentialDynamicDescription;
					break;
				case CredentialSourceMode.PamRepository:
					connectionToSave.CredentialConnectionID = "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE";
					connectionToSave.PamCredentialID = this.pamCredentialID;
					connectionToSave.PamCredentialName = this.pamCredentialName;
					connectionToSave.PamCredentialVaultID = this.pamCredentialVaultID;
					break;
				case CredentialSourceMode.SecureVault:
					connectionToSave.CredentialConnectionID = "0BCD4B51-1E29-4FCF-9B01-15684E1FA033";
					break;
			}

			// The host ID is kept only in Repository mode; every other mode saves an empty ID.
			connectionToSave.HostConnectionID = string.Empty;
			connectionToSave.HostSourceMode = this.HostSourceMode;
			if (this.HostSourceMode == HostSourceMode.Repository)
			{
				connectionToSave.HostConnectionID = this.HostConnectionID;
			}

			// We don't use Host when using the Host connections
			if (connectionToSave.HostSourceMode != HostSourceMode.Undefined)
			{
				// This will clear the connection Host Path
				connectionToSave.SetHost(string.Empty);
			}

			return true;
		}

		/// <summary>
		/// Picks the default large image by the entry's type and subtype.
		/// </summary>
		protected override Daldevel.Drawing.Image GetDefaultLargeImage()
		{
			return ImageManager.GetDefaultLargeImage(this.Connection.ConnectionType, this.Connection.ConnectionSubType);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Does nothing when PAM is not supported; otherwise the prompt's account name, ID and
		/// vault are stored for SaveInConnection and the name is shown in the search entry.
		/// </summary>
		private void BrowsePAMAccount()
		{
			if (!PAMManager.IsSupported())
			{
				return;
			}

			(string connectionId, string name, string vaultId) = PAMManager.SelectPAMCredentialFromPrompt(ConnectionManager.DataSource as RDMSConnectionDataSource);
			this.txtUserVaultSearch.Text = name;
			this.pamCredentialName = name;
			this.pamCredentialID = connectionId;
			this.pamCredentialVaultID = vaultId;
		}

		/// <summary>
		/// The browse dialog lists credentials from the data source in Repository mode and from the
		/// private vault otherwise, matching the sources LoadCredentials uses.
		/// </summary>
		private void BrowseCredentials()
		{
			var credential = ActionManager.BrowseCredentials(GetCurrentCredentialSourceMode() == CredentialSourceMode.Repository ? EngineCurrencyManager.DataSourceEngine.CredentialsAndCredentialDataEntries : EngineCurrencyManager.PrivateVaultEngine.CredentialsAndCredentialDataEntries);

			if (credential != null)
			{
				var store = this.cbCredentials.Model as ListStore;

				if (store == null)
				{
					return;
				}

				// Check if the current selected credential is the same as the browsed one.
				if (this.cbCredentials.GetActiveIter(out TreeIter activeIter))
				{
					var c = (Connection)store.GetValue(activeIter, COMBOBOX_COLUMN_VALUE);

					if (credential.ID == c.ID)
					{
						// No need to do anything.
						return;
					}
				}

				// Looks for the browsed credential among rows already in the list and selects it;
				// a credential not in the list leaves the selection unchanged.
				int i = 0;

				// we don't want to have duplicated credentials
				while (store.IterNthChild(out TreeIter iter, i++))
				{
					var c = (Connection)store.GetValue(iter, COMBOBOX_COLUMN_VALUE);

					if (credential.ID == c.ID)
					{
						this.cbCredentials.SetActiveIter(iter);
						return;
					}
				}
			}
		}

		/// <summary>
		/// Offers every host mode except Repository_QuickAccess and preselects the entry's saved
		/// mode.
		/// </summary>
		private void FillHostSource()
		{
			var exclude = new List<HostSourceMode>()
			{
				HostSourceMode.Repository_QuickAccess
			};

			WidgetUtils.PopulateLocalized(this.cbHostMode, value => value == this.Connection.HostSourceMode, exclude.ToArray());

			this.HostConnectionID = this.Connection.HostConnectionID;
		}

		/// <summary>
		/// Builds the list of modes to offer and preselects the entry's saved display mode.
		/// </summary>
		private void FillDisplayMode()
		{
			// Default is always offered; Embedded and External only when the entry's type supports them.
			var possibleDisplayModes = new List<ConnectionDisplayMode> { ConnectionDisplayMode.Default };
			if (Daldevel.RemoteDesktopManager.Kernel.ConnectionTypeService.SupportEmbedded(this.Connection))
			{
				possibleDisplayModes.Add(ConnectionDisplayMode.Embedded);
			}

			if (Daldevel.RemoteDesktopManager.Kernel.ConnectionTypeService.SupportExternal(this.Connection))
			{
				possibleDisplayModes.Add(ConnectionDisplayMode.External);
			}

			WidgetUtils.PopulateLocalizedFromList(this.cbDisplayMode, possibleDisplayModes, value => value == this.Connection.DisplayMode);
		}

		/// <summary>
		/// Preselects the saved monitor; PrimaryMonitor is passed as the trailing array argument,
		/// the position FillHostSource uses for excluded values.
		/// </summary>
		private void FillDisplayMonitor()
		{
			WidgetUtils.PopulateLocalized<DisplayMonitor>(this.cbDisplayMonitor, value => value == this.Connection.DisplayMonitor, [DisplayMonitor.PrimaryMonitor]);
		}

		/// <summary>
		/// With no active row the mode reads as Inherited, and CredentialConnectionID returns that
		/// mode's fixed ID.
		/// </summary>
		private CredentialSourceMode GetCurrentCredentialSourceMode()
		{
			return this.cbCredentialSource.GetActiveIter(out TreeIter treeIter) ? (CredentialSourceMode)(this.cbCredentialSource.Model.GetValue(treeIter, 1)) : CredentialSourceMode.Inherited;
		}

		/// <summary>
		/// Rebuilds the credential list for Repository mode from the available data-source
		/// credentials, and for other modes from personal credentials.
		/// </summary>
		private void LoadCredentials()
		{
			var currentMode = this.GetCurrentCredentialSourceMode();

			// Load
			var store = this.cbCredentials.Model as ListStore;
			store?.Clear();

			var credentials = currentMode == CredentialSourceMode.Repository ? Helpers.UIHelper.GetAvailableCredentials() : Helpers.UIHelper.GetAvailablePersonalCredentials();

			// Dynamic mode finds the saved personal credential by ID, other modes find the saved
			// credential by its full path.
			Predicate<Connection> selected = currentMode == CredentialSourceMode.Dynamic ? cred => cred.ID.ToString() == this.Connection.PersonalConnectionID : cred => cred.GetNameFull() == this.Connection.CredentialConnectionSavedPath;

			var first = true;

			foreach (Connection i in credentials)
			{
				// A null store still walks the list but appends nothing, using TreeIter.Zero.
				var iter = store?.AppendValues(i.GetNameFull(), i) ?? TreeIter.Zero;

				// If a credential is not found, we select the first one
				if (first || selected(i))
				{
					// The first row is always selected, and any later matching row replaces it;
					// with rows A, B, C and a saved path of B, A is selected, then B, and B stays.
					this.cbCredentials.SetActiveIter(iter);
					first = false;
				}
			}
		}

		/// <summary>
		/// Fills the folder list and records the starting group in OldGroup.
		/// </summary>
		private void LoadGroups(Connection connection, string selectedGroup)
		{
			var store = this.cbFolderList.Model as ListStore;

			// The folder list allows typing every possible value, we don't need the ability to create a new Virtual Group in the database.
			if (this.IsGroupEnabled)
			{
				// Every group the engine knows is passed to GetAvailableGroups, which yields the
				// groups offered in the list.
				var availableGroups = this.Engine.Connections;

				var availableForUser = new List<Connection>();

				foreach (var availableGroup in availableGroups)
				{
					if (this.Engine.Security.CanAddInGroup(selectedGroup).Result)
					{
						availableForUser.Add(availableGroup);
					}
				}

				foreach (var group in GroupConnectionManager.GetAvailableGroups(availableGroups, connection, this.Engine))
				{
					// Add all (could be spaced)
					var iter = this.folderStore.AppendValues(group.Group);

					// The row equal to selectedGroup becomes active.
					if (group.Group == selectedGroup)
					{
						this.cbFolderList.SetActiveIter(iter);
					}
				}

				// An empty row is always appended; an entry with no group selects it, replacing
				// any earlier selection.
				var emptyIter = store?.AppendValues(string.Empty) ?? TreeIter.Zero;

				if (connection.Group == string.Empty)
				{
					this.cbFolderList.SetActiveIter(emptyIter);
				}
			}
			else
			{
				// We need to append this so it get the apparence of being Filled.
				this.cbFolderList.SetActiveIter(store?.AppendValues(selectedGroup) ?? TreeIter.Zero);

				// When groups can't be changed, the list shows only selectedGroup as a single
				// active row and the combo is disabled.
				this.cbFolderList.Sensitive = false;
			}

			// Captured after the selection above, so OldGroup holds the group shown at load time.
			this.OldGroup = this.CurrentGroup;
		}

		/// <summary>
		/// Reloads every data-source host and preselects the first one; a null host list leaves the
		/// combo empty with nothing selected.
		/// </summary>
		private void LoadHosts()
		{
			var store = this.cbHostSession.Model as ListStore;
			store?.Clear();

			var connections = EngineCurrencyManager.DataSourceEngine.Hosts;

			if (connections == null)
			{
				return;
			}

			var first = true;

			foreach (Connection i in connections)
			{
				var iter = store?.AppendValues(i.GetNameFull(), i) ?? TreeIter.Zero;

				if (first)
				{
					this.cbHostSession.SetActiveIter(iter);
				}

				first = false;
			}
		}

		/// <summary>
		/// Opens the group picker starting at the current folder; with no active folder row the
		/// picker is not shown.
		/// </summary>
		private void OnBrowseFolder(object sender, EventArgs args)
		{
			var availableGroups = EngineCurrencyManager.CurrentUIEngine.Connections;

			if (!this.cbFolderList.GetActiveIter(out TreeIter activeIter))
			{
				return;
			}

			var group = this.folderStore.GetValue(activeIter, 0) as string;
			var browser = new SelectGroupWindow();

			// When virtual groups are allowed, all connections are offered; otherwise only the
			// groups available for this entry.
			browser.LoadConnectionList(group, ConnectionManager.DataSourceSettings.AllowVirtualGroups ? availableGroups : availableGroups.GetAvailableGroups(this.Connection, this.Engine), true, false);

			using (browser)
			{
				if (browser.Run() != (int)ResponseType.Ok)
				{
					return;
				}

				group = GroupConnectionTypeManager.SanitizeGroup(browser.CurrentGroup);
			}

			// If we are using departments, we removed it from the group, because it have been added in the SelectGroupView.
			if (!ConnectionManager.DataSource.Filters.Departments.IsNullOrEmpty())
			{
				// Empty segments are dropped and the rest rejoined with a leading separator:
				// "Dept;;Sub" splits to Dept, empty, Sub and joins to ";Dept;Sub".
				var splitGroup = group.Split(';');
				group = splitGroup.Where(it => !string.IsNullOrEmpty(it)).Aggregate(string.Empty, (p, n) => p + ";" + n);
			}

			// Selects the folder row whose text equals the picked group; when none matches, the
			// selection is unchanged.
			this.folderStore.Foreach((model, path, iter) =>
			                         {
				                         if (model.GetValue(iter, 0) is string groupIter && groupIter.Equals(group))
				                         {
					                         this.cbFolderList.SetActiveIter(iter);
					                         return true;
				                         }

				                         return false;
			                         });
		}

		/// <summary>
		/// Clears the working dynamic value and description; the entry itself changes only when it
		/// is saved.
		/// </summary>
		private void OnClearCredentialDynamicValue(object sender, EventArgs args)
		{
			this.CredentialDynamicValue = string.Empty;
			this.CredentialDynamicDescription = string.Empty;

			this.SetControlStates();
		}

		/// <summary>
		/// The dialog edits the temporary jump members, and they are replaced only on OK, so Cancel
		/// leaves them untouched.
		/// </summary>
		private void OnConfigureJump(object sender, EventArgs args)
		{
			using var dlg = new RDMJumpWindow(this.Connection.ID, this.JumpType, this.JumpConnectionID, this.FilterIsJumpHost, this.PrivateVaultSearchString);

			if (dlg.Run() == (int)ResponseType.Ok)
			{
				this.JumpType             = dlg.JumpType;
				// A dialog with no linked connection leaves the jump ID null.
				this.JumpConnectionID     = dlg.LinkedConnection?.ID.ToString();
				this.FilterIsJumpHost     = dlg.FilterIsJumpHost;
				this.PrivateVaultSearchString = dlg.PrivateVaultSearchString;
				this.SetControlStates();
			}
		}

		/// <summary>
		/// Tells other option-aware views which credential was picked, then refreshes the
		/// dynamic-value link for it.
		/// </summary>
		private void OnCredentialChanged(object sender, EventArgs args)
		{
			if (!this.cbCredentials.GetActiveIter(out TreeIter activeIter))
			{
				return;
			}

			var cred = this.cbCredentials.Model.GetValue(activeIter, COMBOBOX_COLUMN_VALUE) as Connection;

			OptionChangeManager.SignalChanges(this, "CredentialSession", cred);

			this.SetControlStates();
		}

		/// <summary>
		/// Connected before the default handler, and RetVal true marks the link as handled, so the
		/// "dummy" href set in SetControlStates is never opened.
		/// </summary>
		[GLib.ConnectBefore]
		private void OnCredentialDynamicParameter(object sender, ActivateLinkArgs args)
		{
			args.RetVal = true;
			CredentialDynamicParameterBrowseResult result;

			// In Dynamic mode the credential is the personal one, looked up in the private vault;
			// otherwise the ID is looked up in the data source.
			if (CredentialConnectionID == "245A4245-48E7-4DF5-9C4C-11861D8E1F81")
			{
				result = CredentialTypeManager.BrowseDynamicValue(this.Connection, EngineCurrencyManager.PrivateVaultEngine.FindConnection(PersonalCredentialConnectionID), this.CredentialDynamicValue, this.CredentialDynamicDescription);
			}
			else
			{
				result = CredentialTypeManager.BrowseDynamicValue(this.Connection, EngineCurrencyManager.DataSourceEngine.FindConnection(this.CredentialConnectionID), this.CredentialDynamicValue, this.CredentialDynamicDescription);
			}

			// Only a browse that returns a result with Result set replaces the value and
			// description; a null result or a cancel keeps the old ones.
			if (result != null && result.Result)
			{
				this.CredentialDynamicValue = result.Value;
				this.CredentialDynamicDescription = result.Description;

				this.SetControlStates();
			}
		}

		/// <summary>
		/// Shows the controls each credential source needs; the box holding them is visible when
		/// either the list or the search entry is.
		/// </summary>
		private void OnCredentialModeChanged(object sender, EventArgs args)
		{
			var currentMode = this.GetCurrentCredentialSourceMode();

			// Vault don't use selection as the Browse button override the entire panel.
			this.cbCredentials.Visible     = currentMode is CredentialSourceMode.Repository or CredentialSourceMode.Dynamic;
			this.txtUserVaultSearch.Visible = currentMode is CredentialSourceMode.Ticket or CredentialSourceMode.PamRepository;
			this.butCredentialSettings.Visible    = currentMode is CredentialSourceMode.Dynamic or CredentialSourceMode.Repository or CredentialSourceMode.Embedded or CredentialSourceMode.Vault or CredentialSourceMode.PamRepository or CredentialSourceMode.SecureVault;
			// Hidden here; SetControlStates shows it again when the selected credential supports a
			// dynamic value.
			this.butCredentialDynamicValue.Visible = false;
			this.boxCreds.Visible            = this.cbCredentials.Visible || this.txtUserVaultSearch.Visible;

			// Only these two modes use the credential list, so only they reload it.
			if (currentMode == CredentialSourceMode.Repository || currentMode == CredentialSourceMode.Dynamic)
			{
				this.LoadCredentials();
			}

			// This signal Control Option so the connection will know to be used.
			OptionChangeManager.SignalChanges(this, "CredentialConnectionID", currentMode);

			this.SetControlStates();
		}

		/// <summary>
		/// Runs the action for the current source; Pam, PamDH and modes without a case do nothing.
		/// </summary>
		private void OnCredentialSettings(object sender, EventArgs args)
		{
			switch (this.GetCurrentCredentialSourceMode())
			{
				case CredentialSourceMode.Repository:
				case CredentialSourceMode.Dynamic:
					this.BrowseCredentials();
					break;
				case CredentialSourceMode.Embedded:
					this.EditEmbeddedCredentialEntry();
					break;
				case CredentialSourceMode.Vault:
					ActionManager.EditMyPersonalCredentials();
					break;
				case CredentialSourceMode.PamRepository:
					BrowsePAMAccount();
					break;
				case CredentialSourceMode.SecureVault:
					ActionManager.EditMyPrivilegedAccount();
					break;
				case CredentialSourceMode.Pam:
				case CredentialSourceMode.PamDH:
					break;
			}
		}

		/// <summary>
		/// Signals the new mode to other views and refreshes the monitor combo, which is disabled
		/// in Console mode.
		/// </summary>
		private void OnDisplayModeChanged(object sender, EventArgs args)
		{
			OptionChangeManager.SignalChanges(this, "DisplayMode", this.DisplayMode);
			this.SetControlStates();
		}

		/// <summary>
		/// Hosts are reloaded only in Repository mode, which is the only mode that shows the host
		/// list.
		/// </summary>
		private void OnHostModeChanged(object sender, EventArgs args)
		{
			if (this.HostSourceMode == HostSourceMode.Repository)
			{
				this.LoadHosts();
			}

			OptionChangeManager.SignalChanges(this, "UseHostRepository", this.UseHostRepository);

			this.SetControlStates();
		}

		/// <summary>
		/// A cancelled browse returns null and leaves the host selection as it was; otherwise the
		/// setter finds the host's row or warns that it is missing.
		/// </summary>
		private void OnHostSession(object sender, EventArgs args)
		{
			var browsedHostSession = ActionManager.BrowseHosts(this.Engine);

			if (browsedHostSession == null)
			{
				return;
			}

			this.HostConnectionID = browsedHostSession.ID.ToString();
		}

		/// <summary>
		/// Recomputes visibility, sensitivity and labels from the current combo values and members;
		/// handlers call it after each change.
		/// </summary>
		private void SetControlStates()
		{
			// Display
			this.cbDisplayMonitor.Sensitive = this.DisplayMode != ConnectionDisplayMode.Console;

			// Host
			var isHostAware = ConnectionTypeManager.SupportHostRepository(this.Connection.ConnectionType, this.Connection.ConnectionSubType);
			this.cbHostMode.Visible          = isHostAware;
			this.lblHost.Visible             = isHostAware;
			// The host combo and its browse button show only in Repository mode and only for types
			// that support hosts.
			this.butHostSession.Visible      = this.cbHostSession.Visible = this.HostSourceMode == HostSourceMode.Repository && isHostAware;
			this.butClearCredentialDynamicValue.Visible = false;

			this.ImagePanel.IsViewMode = this.IsViewMode;

			// Report entries hide display, credential and jump controls and skip the rest.
			if (this.Connection.ConnectionType == ConnectionType.Report)
			{
				this.lblDisplay.Visible     = this.cbDisplayMode.Visible     = this.cbDisplayMonitor.Visible = false;
				this.lblCredentials.Visible = this.cbCredentials.Visible     = this.cbCredentialSource.Visible   = this.butCredentialSettings.Visible = false;
				this.lblJump.Visible        = this.btnJump.Visible = false;
				return;
			}

			// The jump button shows Off, Inherited, or the linked entry's expanded name, with a
			// generic session label when that entry can't be found.
			switch (this.JumpType)
			{
				case JumpType.Off:
					this.btnJump.Label = UIResources.lblOff;
					break;
				case JumpType.Inherited:
					this.btnJump.Label = UIResources.lblInherited;
					break;
				default:
					var con = EngineCurrencyManager.CurrentUIEngine.FindConnection(this.JumpConnectionID);
					this.btnJump.Label = con?.GetNameExpanded() ?? UIResources.lblSession;
					break;
			}

			// Without a selected credential the method stops here, so the dynamic-value link and
			// clear button keep the hidden state set above and in OnCredentialModeChanged.
			if (!this.cbCredentials.GetActiveIter(out TreeIter active))
			{
				return;
			}

			var cred = this.cbCredentials.Model.GetValue(active, COMBOBOX_COLUMN_VALUE) as Connection;

			if (cred == null)
			{
				return;
			}

			var credMode             = this.GetCurrentCredentialSourceMode();
			// Repository checks support through CredentialConnectionID, which in that mode is the
			// selected credential's ID; Dynamic checks the selected personal credential's ID with
			// the extra flag set.
			var isDynamicAware       = (credMode == CredentialSourceMode.Repository && CredentialTypeManager.SupportCredentialDynamicValue(this.CredentialConnectionID)) || (credMode == CredentialSourceMode.Dynamic && CredentialTypeManager.SupportCredentialDynamicValue(cred.ID.ToString(), true));
			this.butCredentialDynamicValue.Visible = isDynamicAware;

			var text = UIResources.butCredentialDynamicValue;
			if (!string.IsNullOrEmpty(this.CredentialDynamicDescription) && isDynamicAware)
			{
				// The description goes into Pango markup, so it is escaped: "A&B" becomes
				// "A&amp;B".
				text                                       = System.Security.SecurityElement.Escape(this.CredentialDynamicDescription);
				this.butClearCredentialDynamicValue.Visible = true;
			}

			// Wrapped as a link so that clicking it raises OnCredentialDynamicParameter.
			this.butCredentialDynamicValue.Markup = "<a href=\"dummy\">" + text + "</a>";
		}

		#endregion
	}
}
