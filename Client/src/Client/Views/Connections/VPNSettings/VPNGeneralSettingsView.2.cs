/*
 * Builds and saves the general settings of a VPN entry in a GTK editor panel. The constructor
 * fills the folder, display, credential-source and host-source combo boxes from the entry, and
 * SaveInConnection writes the chosen values back to a Connection. Most combo boxes hold a display
 * string in one column and the underlying value (an enum or a Connection) in the other, and
 * private properties read the active row to work out the current mode. Change handlers call
 * SetControlStates to show or hide dependent widgets and announce changes through
 * OptionChangeManager. The dynamic value and its description stay in private properties between a
 * browse dialog and the save.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;

using Gtk;

using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Gdk;
using GLib;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

using Client;
using Client.Windows.Select;
using Client.Interfaces;
using Client.Utils;
using Client.Helpers;
using Client.Views.Controls;

using Window = Gtk.Window;
using Directory = System.IO.Directory;
using Path = System.IO.Path;
using File = System.IO.File;
using FileInfo = System.IO.FileInfo;
using Task = System.Threading.Tasks.Task;

namespace Client.Views.Connections.VPNSettings
{
	public partial class VPNGeneralSettingsView : BaseGeneralSettingsView, IOptionChangeAware
	{
		/// <summary>
		/// Column indexes shared by every two-column combo model here: column 0 holds the shown
		/// text and column 1 holds the stored value.
		/// </summary>
		private const int COMBOBOX_COLUMN_TEXT = 0;
		private const int COMBOBOX_COLUMN_VALUE = 1;

		/// <summary>
		/// Each field is bound by name to an object in the GTK Builder layout, so renaming a field
		/// without renaming the matching object leaves the field unbound.
		/// </summary>
		[Builder.ObjectAttribute] private readonly Box boxCreds;
		[Builder.ObjectAttribute] private readonly Label butCredentialDynamicValue;
		[Builder.ObjectAttribute] private readonly Label lblHost;
		[Builder.ObjectAttribute] private readonly Button butClearCredentialDynamicValue;
		[Builder.ObjectAttribute] private readonly Button butCredentialSettings;
		[Builder.ObjectAttribute] private readonly Button btnJump;
		[Builder.ObjectAttribute] private readonly Button butHostSession;
		[Builder.ObjectAttribute] private readonly ComboBox cbFolderList;
		[Builder.ObjectAttribute] private readonly ListStore folderStore;
		[Builder.ObjectAttribute] private readonly ComboBox cbCredentials;
		[Builder.ObjectAttribute] private readonly ComboBox cbCredentialSource;
		[Builder.ObjectAttribute] private readonly ComboBox cbDisplayMode;
		[Builder.ObjectAttribute] private readonly ComboBox cbDisplayMonitor;
		[Builder.ObjectAttribute] private readonly ComboBox cbHostMode;
		[Builder.ObjectAttribute] private readonly ComboBox cbHostSession;
		[Builder.ObjectAttribute] private readonly Entry txtUserVaultSearch;

		/// <summary>
		/// Passes a null engine on to the full constructor.
		/// </summary>
		public VPNGeneralSettingsView(Connection connection, ConnectionEditMode connectionEditMode, bool isNew, string selectedGroup)
			: this(null, connection, connectionEditMode, isNew, selectedGroup)
		{
		}

		public VPNGeneralSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode, bool isNew, string selectedGroup)
			: base(engine, connection, connectionEditMode)

		{
			// The order matters: the folder combo is wrapped before LoadGroups fills it, and
			// SetControlStates runs last because it reads the combos filled above it.
			this.IsNew = isNew;

			// Wraps the same native widget handle, so every later call on cbFolderList goes
			// through the auto-complete wrapper.
			this.cbFolderList = new AutoCompleteComboBox(this.cbFolderList.OwnedHandle);

			this.bkm.Text = connection.Name;
			this.CredentialDynamicValue = Connection.CredentialDynamicValue;
			this.CredentialDynamicDescription = Connection.CredentialDynamicDescription;

			LoadGroups(connection, selectedGroup);

			// Sets the jump button caption: fixed labels for None and Inherited; for any other
			// type, the expanded name of the linked connection.
			switch (connection.Jump.JumpType)
			{
				case JumpType.None:
					btnJump.Label = UIResources.lblOff;
					break;
				case JumpType.Inherited:
					btnJump.Label = UIResources.lblInherited;
					break;
				default:
					var xLink = connection.Jump.ConnectionID;
					var xConnection = EngineCurrencyManager.CurrentUIEngine.FindConnection(xLink);
					// Falls back to the generic session label when the linked connection can't be
					// found.
					btnJump.Label = xConnection?.GetNameExpanded() ?? UIResources.lblSession;
					break;
			}

			this.FillDisplayMode();
			this.FillDisplayMonitor();

			this.FillCredentialSource(this.cbCredentialSource);
			// Also preselects the saved host through the HostConnectionID setter, which can show a
			// validation message if that host isn't in the list.
			this.FillHostSource();

			this.txtUserVaultSearch.Text = this.Connection.CredentialPrivateVaultSearchString ?? string.Empty;

			this.SetControlStates();
		}

		public override string CurrentGroup
		{
			get
			{
				// Gives an empty string when no row is active, and null when the model is missing
				// or the cell isn't a string.
				return this.cbFolderList.GetActiveIter(out var iter) ? this.cbFolderList.Model?.GetValue(iter, COMBOBOX_COLUMN_TEXT) as string : string.Empty;
			}
		}

		public bool IsReady { get; set; }

		/// <summary>
		/// Each fixed mode maps to its own constant identifier, and Inherited maps to an empty
		/// string. Any mode not listed here gives the ID of the row selected in cbCredentials, or
		/// null when no row is selected.
		/// </summary>
		private string CredentialConnectionID
		{
			get
			{
				switch (this.GetCurrentCredentialSourceMode())
				{
					case CredentialSourceMode.Inherited:
						return string.Empty;
					case CredentialSourceMode.Embedded:
						return "0C0C8D0A-CE6D-40E7-84D0-343D488E2DBA";
					case CredentialSourceMode.Global:
						return "9F3C3BCF-068A-4927-B996-CA52154CAE3B";
					case CredentialSourceMode.Integrated:
					case CredentialSourceMode.IntegratedUser:
						return "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF";
					case CredentialSourceMode.DynamicPassword:
						return "245A4245-48E7-4DF5-9C4C-11861D8E1F81";
					case CredentialSourceMode.Prompt:
						return "B87B29D9-9239-4D7B-86D8-9B53DCD3BA9F";
					case CredentialSourceMode.VaultSearch:
						return "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC";
					case CredentialSourceMode.PAMCredential:
						return "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE";
					default:
						return this.cbCredentials.GetActiveIter(out var iter) ? (cbCredentials.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Connection)?.ID.ToString() : null;
				}
			}
		}

		private string CredentialDynamicDescription { get; set; }
		private string CredentialDynamicValue { get; set; }

		/// <summary>
		/// Defaults to FullScreen when no display-mode row is active.
		/// </summary>
		private ConnectionDisplayMode DisplayMode => this.cbDisplayMode.GetActiveIter(out var iter) ? (ConnectionDisplayMode)this.cbDisplayMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : ConnectionDisplayMode.FullScreen;

		/// <summary>
		/// Inherited and PAMAccountSelector yield an empty string; other modes yield the ID of the
		/// selected host, or null when no host row is active.
		/// </summary>
		private string HostConnectionID
		{
			get
			{
				var mode = this.HostSourceMode;
				if (mode == HostSourceMode.Inherited || mode == HostSourceMode.PAMAccountSelector) return string.Empty;
				return this.HostSession?.ID.ToString();
			}
			set
			{
				// A null or empty value leaves the current selection unchanged.
				if (string.IsNullOrEmpty(value))
				{
					return;
				}

				var connectionSelected = false;

				// When a saved path exists and the value is the entry's own saved host, rows are
				// first matched on their full name against that path; only if that finds nothing is
				// the ID compared.
				if (!string.IsNullOrEmpty(this.Connection.HostConnectionSavedPath) && string.Equals(value, this.Connection.HostConnectionID, StringComparison.OrdinalIgnoreCase))
				{
					this.cbHostSession.Model.Foreach((model, path, iter) =>
					{
						if ((this.cbHostSession.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Connection)?.GetNameFull() == this.Connection.HostConnectionSavedPath)
						{
							this.cbHostSession.SetActiveIter(iter);
							connectionSelected = true;
							return true;
						}
						return false;
					});

					if (connectionSelected)
						return;
				}

				// Compares IDs after upper-casing both sides, so an ID given in lower case still
				// matches a row whose ID is upper case.
				this.cbHostSession.Model.Foreach((model, path, iter) =>
				{
					var id = (this.cbHostSession.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Connection)?.ID.ToString().ToUpper();
					if (id == value.ToUpper())
					{
						this.cbHostSession.SetActiveIter(iter);
						connectionSelected = true;
						return true;
					}
					return false;
				});

				// If neither pass selects a row, the previously active row stays and the user is
				// warned that the host setting will be lost.
				if (!connectionSelected)
				{
					UIManager.ShowValidationMessage(MsgResources.UnableToFindTheHostSessionThisSettingWillBeLost);
				}
			}
		}

		private Connection HostSession => this.cbHostSession.GetActiveIter(out var iter) ? this.cbHostSession.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Connection : null;
		private HostSourceMode HostSourceMode => this.cbHostMode.GetActiveIter(out var iter) ? (HostSourceMode)this.cbHostMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : HostSourceMode.Inherited;
		private string PersonalCredentialConnectionID => this.cbCredentials.GetActiveIter(out var iter) ? (cbCredentials.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Connection)?.ID.ToString() ?? string.Empty : string.Empty;
		/// <summary>
		/// Embedded counts only once a host is actually selected; every other mode except Inherited
		/// counts as using the repository.
		/// </summary>
		private bool UseHostRepository => HostSourceMode == HostSourceMode.Embedded ? this.HostSession != null : (HostSourceMode != HostSourceMode.Inherited);

		/// <summary>
		/// Only a "ConnectionImage" change that carries an image is handled; every other option is
		/// ignored.
		/// </summary>
		public void OptionChanged(string optionName, object option)
		{
			if (optionName == "ConnectionImage")
			{
				if (option is Daldevel.Drawing.Image image)
				{
					this.ImagePanel.AssignImage(image, false);
				}
			}
		}

		/// <summary>
		/// The base save and the group permission check run first, and either one can stop the save
		/// before anything below is written.
		/// </summary>
		public override bool SaveInConnection(Connection connectionToSave)
		{
			if (!base.SaveInConnection(connectionToSave))
				return false;

			if (!this.CanSaveInGroup(this.CurrentGroup, this.IsNewButNotDuplicate))
			{
				return false;
			}

			var group = this.CurrentGroup;
			// Stores the folder chosen in the combo, which may be an empty string.
			connectionToSave.Group = group == string.Empty ? string.Empty : group;

			this.ImagePanel.SaveConnectionFromControls(connectionToSave, false);
			connectionToSave.DisplayMode = this.DisplayMode;

			// Returning here leaves the group, image and display mode already written to
			// connectionToSave, but none of the credential or host fields.
			if (!this.cbDisplayMonitor.GetActiveIter(out var iter))
				return false;

			connectionToSave.DisplayMonitor = (DisplayMonitor)this.cbDisplayMonitor.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
			// Every credential field is cleared first, so only the fields for the chosen mode
			// carry values. Switching from VaultSearch to Prompt, for example, leaves no stale
			// search string behind.
			connectionToSave.CredentialConnectionID = string.Empty;
			connectionToSave.CredentialConnectionSavedPath = string.Empty;
			connectionToSave.CredentialConnectionGroup = string.Empty;
			connectionToSave.PersonalConnectionID = string.Empty;
			connectionToSave.CredentialDynamicValue = string.Empty;
			connectionToSave.CredentialDynamicDescription = string.Empty;
			connectionToSave.CredentialPrivateVaultSearchString = string.Empty;
			connectionToSave.CredentialInheritedMode = CredentialInheritedMode.Inherit;
			connectionToSave.PamCredentialID = string.Empty;
			connectionToSave.PamCredentialName = string.Empty;

			// Modes without a case here, such as Inherited, keep the empty CredentialConnectionID
			// set above.
			switch (this.GetCurrentCredentialSourceMode())
			{
				case CredentialSourceMode.Embedded:
					connectionToSave.CredentialConnectionID = "0C0C8D0A-CE6D-40E7-84D0-343D488E2DBA";
					break;
				case CredentialSourceMode.Global:
					connectionToSave.CredentialConnectionID = "9F3C3BCF-068A-4927-B996-CA52154CAE3B";
					break;
				case CredentialSourceMode.Prompt:
					connectionToSave.CredentialConnectionID = "B87B29D9-9239-4D7B-86D8-9B53DCD3BA9F";
					break;
				case CredentialSourceMode.Integrated:
				case CredentialSourceMode.IntegratedUser:
					connectionToSave.CredentialConnectionID = "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF";
					break;
				case CredentialSourceMode.DynamicPassword:
					connectionToSave.CredentialConnectionID = "245A4245-48E7-4DF5-9C4C-11861D8E1F81";
					if (this.cbCredentials.GetActiveIter(out var personalIter))
					{
						connectionToSave.PersonalConnectionID = (this.cbCredentials.Model.GetValue(personalIter, COMBOBOX_COLUMN_VALUE) as Connection)?.ID.ToString() ?? string.Empty;
					}

					connectionToSave.CredentialDynamicValue = this.CredentialDynamicValue;
					connectionToSave.CredentialDynamicDescription = this.CredentialDynamicDescription;
					break;
				case CredentialSourceMode.VaultSearch:
					connectionToSave.CredentialConnectionID = "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC";
					connectionToSave.CredentialPrivateVaultSearchString = this.txtUserVaultSearch.Text;
					break;
				// Saves the real credential ID together with its full name, which LoadCredentials
				// later matches to reselect the same row.
				case CredentialSourceMode.EmbeddedLittleSpace:
					if (this.cbCredentials.GetActiveIter(out var littleSpaceIter))
					{
						var lsCred = cbCredentials.Model.GetValue(littleSpaceIter, COMBOBOX_COLUMN_VALUE) as Connection;
						connectionToSave.CredentialConnectionID = lsCred?.ID.ToString() ?? string.Empty;
						connectionToSave.CredentialConnectionSavedPath = lsCred?.GetNameFull() ?? string.Empty;
					}
					connectionToSave.CredentialDynamicValue = this.CredentialDynamicValue;
					connectionToSave.CredentialDynamicDescription = this.CredentialDynamicDescription;
					break;
				case CredentialSourceMode.PAMCredential:
					connectionToSave.CredentialConnectionID = "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE";
					break;
				case CredentialSourceMode.Mirror:
					connectionToSave.CredentialConnectionID = "0BCD4B51-1E29-4FCF-9B01-15684E1FA033";
					break;
			}

			// A host ID is kept only for Embedded; any host mode other than Inherited also clears
			// the entry's own host through SetHost.
			connectionToSave.HostConnectionID = string.Empty;
			connectionToSave.HostSourceMode = this.HostSourceMode;

			if (this.HostSourceMode == HostSourceMode.Embedded)
			{
				connectionToSave.HostConnectionID = this.HostConnectionID;
			}

			if (connectionToSave.HostSourceMode != HostSourceMode.Inherited)
			{
				connectionToSave.SetHost(string.Empty);
			}

			return true;
		}

		public override void SetViewOnly()
		{
			base.SetViewOnly();
			this.ImagePanel.IsViewMode = true;
		}

		protected override Daldevel.Drawing.Image GetDefaultLargeImage()
		{
			// Chooses the default image from the VPN application and its subtype.
			return ImageManager.GetDefaultLargeImage(this.Connection.VPN.Application, this.Connection.VPN.ApplicationSubType);
		}

		/// <summary>
		/// Opens a credential browser over the data source for EmbeddedLittleSpace, or over the
		/// private vault for other modes. The choice is only applied if it matches a row already in
		/// cbCredentials; a pick that isn't listed changes nothing.
		/// </summary>
		private void BrowseCredentials()
		{
			var dataSource = this.GetCurrentCredentialSourceMode() == CredentialSourceMode.EmbeddedLittleSpace ? EngineCurrencyManager.DataSourceEngine.CredentialsAndCredentialDataEntries : EngineCurrencyManager.PrivateVaultEngine.CredentialsAndCredentialDataEntries;
			var cred = ActionManager.BrowseCredentials(dataSource);
			if (cred != null)
			{
				if (!(this.cbCredentials.Model is ListStore lstore))
					return;

				if (this.cbCredentials.GetActiveIter(out var currentcreditIter))
				{
					var currentcredit = (Connection)lstore.GetValue(currentcreditIter, COMBOBOX_COLUMN_VALUE);

					// Choosing the credential that is already selected is a no-op.
					if (cred.ID == currentcredit.ID) return;
				}

				for (int i = 0; lstore.IterNthChild(out var iter, i); i++)
				{
					var value = (Connection)lstore.GetValue(iter, COMBOBOX_COLUMN_VALUE);

					if (cred.ID == value.ID)
					{
						this.cbCredentials.SetActiveIter(iter);
						break;
					}
				}
			}
		}

		private void FillHostSource()
		{
			// Dynamic is never offered as a host mode; the entry's saved mode is preselected.
			var omittedValues = new List<HostSourceMode> { HostSourceMode.Dynamic };
			WidgetUtils.PopulateLocalized(this.cbHostMode, value => value == this.Connection.HostSourceMode, omittedValues.ToArray());
			this.HostConnectionID = this.Connection.HostConnectionID;
		}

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

		private void FillDisplayMonitor()
		{
			// Specific is left out of the monitor choices.
			WidgetUtils.PopulateLocalized(this.cbDisplayMonitor, value => value == this.Connection.DisplayMonitor, new[] { DisplayMonitor.Specific });
		}

		private CredentialSourceMode GetCurrentCredentialSourceMode()
		{
			// Falls back to Prompt when no credential-source row is active.
			return this.cbCredentialSource.GetActiveIter(out var iter) ? (CredentialSourceMode)this.cbCredentialSource.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : CredentialSourceMode.Prompt;
		}

		/// <summary>
		/// Rebuilds the credential list for the current mode. The first row is always selected, and
		/// any later row that matches the saved credential replaces it. For example, with rows A, B
		/// and C where B matches, A is selected and then B, so B stays. If nothing matches, A
		/// stays; an empty list selects nothing.
		/// </summary>
		private void LoadCredentials()
		{
			var currentCredSource = this.GetCurrentCredentialSourceMode();

			var lstore = this.cbCredentials.Model as ListStore;
			lstore?.Clear();

			var connections = currentCredSource == CredentialSourceMode.EmbeddedLittleSpace ? Helpers.UIHelper.GetAvailableCredentials() : Helpers.UIHelper.GetAvailablePersonalCredentials();
			// DynamicPassword matches on the saved personal ID; other modes match on the saved
			// full credential name.
			var activeCondition = currentCredSource == CredentialSourceMode.DynamicPassword ? new Predicate<Connection>(cred => cred.ID.ToString() == this.Connection.PersonalConnectionID)
																							: new Predicate<Connection>(cred => cred.GetNameFull() == this.Connection.CredentialConnectionSavedPath);

			var shouldSetDefault = true;
			foreach (var connection in connections)
			{
				var iter = lstore?.AppendValues(connection.GetNameFull(), connection) ?? TreeIter.Zero;

				if (shouldSetDefault || activeCondition(connection))
				{
					this.cbCredentials.SetActiveIter(iter);
					shouldSetDefault = false;
				}
			}
		}

		/// <summary>
		/// When groups are enabled, the list holds each distinct group of a connection in which the
		/// user may add entries, followed by a trailing empty row for "no group". Otherwise it
		/// holds only selectedGroup and is disabled.
		/// </summary>
		private void LoadGroups(Connection connection, string selectedGroup)
		{
			var lstoreFolder = this.cbFolderList.Model as ListStore;

			if (this.IsGroupEnabled)
			{
				var connections = EngineCurrencyManager.CurrentUIEngine.Connections;
				var validConnections = new List<Connection>();

				foreach (var conn in connections)
				{
					// The check uses each connection's own group.
					var result = Engine.Security.CanAddInGroup(conn.Group);

					if (result.Result)
					{
						validConnections.Add(conn);
					}
				}

				foreach (var groupe in validConnections.Select(conn => conn.Group).Distinct().ToArray())
				{
					// Skips any group whose text ends with the entry's name; with a name "VPN1",
					// both "Site\VPN1" and "Site\MyVPN1" are left out.
					if (string.IsNullOrEmpty(connection.Name) || !groupe.EndsWith(connection.Name))
					{
						var iter = lstoreFolder?.AppendValues(groupe) ?? TreeIter.Zero;

						if (groupe == selectedGroup)
						{
							this.cbFolderList.SetActiveIter(iter);
						}
					}
				}

				var iterNoGroup = lstoreFolder?.AppendValues(string.Empty) ?? TreeIter.Zero;

				// An entry without a group selects the empty row, overriding any match made in the
				// loop above.
				if (connection.Group == string.Empty)
				{
					this.cbFolderList.SetActiveIter(iterNoGroup);
				}

				// Records the group selected at load time in OldGroup.
				this.OldGroup = CurrentGroup;
			}
			else
			{
				this.cbFolderList.SetActiveIter(lstoreFolder?.AppendValues(selectedGroup) ?? TreeIter.Zero);
				this.cbFolderList.Sensitive = false;
			}
		}

		/// <summary>
		/// Rebuilds the host list and selects the first host. If the data source has no host list,
		/// the combo is left empty.
		/// </summary>
		private void LoadHosts()
		{
			var lstore = this.cbHostSession.Model as ListStore;
			lstore?.Clear();

			var hosts = EngineCurrencyManager.DataSourceEngine.Hosts;
			if (hosts == null) return;

			var shouldSetDefault = true;
			foreach (var host in hosts)
			{
				var iter = lstore?.AppendValues(host.GetNameFull(), host) ?? TreeIter.Zero;

				if (shouldSetDefault)
				{
					this.cbHostSession.SetActiveIter(iter);
				}

				shouldSetDefault = false;
			}
		}

		private void OnBrowseFolder(object sender, EventArgs args)
		{
			var connections = EngineCurrencyManager.CurrentUIEngine.Connections;

			// Needs an active folder row, since its text seeds the dialog.
			if (!this.cbFolderList.GetActiveIter(out var iter))
				return;

			var dlg = new SelectGroupWindow(false, false, false, true);

			var xGroup = folderStore.GetValue(iter, 0) as string;
			// Passes every connection when virtual groups are allowed; otherwise it passes only
			// the groups available to this entry.
			dlg.LoadConnectionList(xGroup, ConnectionManager.DataSourceSettings.AllowVirtualGroups ? connections : GroupConnectionManager.GetAvailableGroups(connections, this.Connection, Engine), true, false, true);

			try
			{
				if (dlg.Run() != (int)ResponseType.Ok) return;

				xGroup = GroupConnectionTypeManager.SanitizeGroup(dlg.CurrentGroup);
			}
			finally
			{
				// The dialog is disposed whether it was confirmed or cancelled.
				dlg.Dispose();
			}

			// With department filters present, empty segments are removed and each remaining one
			// gets a leading semicolon: "a;;b" becomes ";a" and then ";a;b".
			if (!ConnectionManager.DataSource.Filters.Departments.IsNullOrEmpty())
			{
				var groups = xGroup.Split(';');
				xGroup = groups.Where(g => !string.IsNullOrEmpty(g)).Aggregate(string.Empty, (p, n) => $"{p};{n}");
			}

			// Selects the row whose text equals the chosen group exactly; if there is none, the
			// current selection stays.
			this.folderStore.Foreach((model, path, iter) =>
			{
				if (model.GetValue(iter, 0) is not string groupName || !groupName.Equals(xGroup))
					return false;

				this.cbFolderList.SetActiveIter(iter);
				return true;
			});
		}

		private void OnClearCredentialDynamicValue(object sender, EventArgs args)
		{
			// Clears both parts, so the link caption reverts to its default text and the clear
			// button is hidden.
			this.CredentialDynamicValue = string.Empty;
			this.CredentialDynamicDescription = string.Empty;
			this.SetControlStates();
		}

		private void OnConfigureJump(object sender, EventArgs args)
		{

		}

		private void OnCredentialChanged(object sender, EventArgs args)
		{
			if (!this.cbCredentials.GetActiveIter(out var iter))
				return;

			var currentCredential = this.cbCredentials.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Connection;
			// Announces the newly selected credential to listeners under the name
			// "CredentialSession".
			OptionChangeManager.SignalChanges(this, "CredentialSession", currentCredential);

			this.SetControlStates();
		}

		/// <summary>
		/// Runs before the label's default link handling, and setting RetVal to true marks the link
		/// as handled, so the placeholder href is never opened.
		/// </summary>
		[GLib.ConnectBefore]
		private void OnCredentialDynamicParameter(object sender, ActivateLinkArgs args)
		{
			args.RetVal = true;
			CredentialDynamicParameterBrowseResult result;

			// For the identifier that CredentialConnectionID returns in DynamicPassword mode, the
			// personal credential is looked up in the private vault; otherwise the credential ID
			// is looked up in the data source.
			if (CredentialConnectionID == "245A4245-48E7-4DF5-9C4C-11861D8E1F81")
			{
				result = CredentialTypeManager.BrowseDynamicValue(Connection, EngineCurrencyManager.PrivateVaultEngine.FindConnection(this.PersonalCredentialConnectionID), this.CredentialDynamicValue, this.CredentialDynamicDescription);
			}
            else
            {
				result = CredentialTypeManager.BrowseDynamicValue(Connection, EngineCurrencyManager.DataSourceEngine.FindConnection(CredentialConnectionID), this.CredentialDynamicValue, this.CredentialDynamicDescription);
			}

			// A cancelled or failed browse keeps the previous value and description.
			if (result == null || !result.Result)
				return;

			this.CredentialDynamicValue = result.Value;
			this.CredentialDynamicDescription = result.Description;
			this.SetControlStates();
		}

		private void OnCredentialModeChanged(object sender, EventArgs args)
		{
			var currentCredSource = this.GetCurrentCredentialSourceMode();

			// The credential list is shown only for the two modes that pick a specific entry; the
			// search box is shown only for VaultSearch.
			this.cbCredentials.Visible = currentCredSource == CredentialSourceMode.EmbeddedLittleSpace ||
										 currentCredSource == CredentialSourceMode.DynamicPassword;

			this.txtUserVaultSearch.Visible = currentCredSource == CredentialSourceMode.VaultSearch;

			this.butCredentialSettings.Visible = (currentCredSource == CredentialSourceMode.EmbeddedLittleSpace ||
												  currentCredSource == CredentialSourceMode.Embedded ||
												  currentCredSource == CredentialSourceMode.Global ||
												  currentCredSource == CredentialSourceMode.DynamicPassword ||
												  currentCredSource == CredentialSourceMode.Mirror);

			// The dynamic-value link is hidden here and shown again by SetControlStates when the
			// mode and credential support it.
			this.butCredentialDynamicValue.Visible = false;
			// The container is shown only when at least one of its children is visible.
			this.boxCreds.Visible = this.cbCredentials.Visible || this.txtUserVaultSearch.Visible;

			if (currentCredSource == CredentialSourceMode.EmbeddedLittleSpace ||
				currentCredSource == CredentialSourceMode.DynamicPassword)
			{
				LoadCredentials();
			}

			// Announces the new mode under the property name "CredentialConnectionID".
			OptionChangeManager.SignalChanges(this, nameof(this.CredentialConnectionID), currentCredSource);
			SetControlStates();
		}

		/// <summary>
		/// The settings button either browses the credential list or opens the editor for the
		/// current mode; modes without a case do nothing.
		/// </summary>
		private void OnCredentialSettings(object sender, EventArgs args)
		{
			switch (this.GetCurrentCredentialSourceMode())
			{
				case CredentialSourceMode.EmbeddedLittleSpace:
				case CredentialSourceMode.DynamicPassword:
					this.BrowseCredentials();
					break;
				case CredentialSourceMode.Embedded:
					this.EditEmbeddedCredentialEntry();
					break;
				case CredentialSourceMode.Global:
					{
						ActionManager.EditMyPersonalCredentials();

						break;
					}
				case CredentialSourceMode.Mirror:
					{
						ActionManager.EditMyPrivilegedAccount();
						break;
					}
			}
		}

		private void OnDisplayModeChanged(object sender, EventArgs args)
		{
			this.SetControlStates();
		}

		private void OnHostModeChanged(object sender, EventArgs args)
		{
			// Reloading the hosts resets the selection to the first host.
			if (this.HostSourceMode == HostSourceMode.Embedded)
			{
				LoadHosts();
			}

			// Listeners receive the recomputed UseHostRepository flag after any host reload.
			OptionChangeManager.SignalChanges(this, nameof(this.UseHostRepository), this.UseHostRepository);
			this.SetControlStates();
		}

		private void OnHostSession(object sender, EventArgs args)
		{
			// A cancelled browse returns null and keeps the current host; otherwise the setter
			// selects the matching row or shows a warning.
			var session = ActionManager.BrowseHosts(null);

			if (session == null)
				return;

			this.HostConnectionID = session.ID.ToString();
		}

		private void SetControlStates()
		{
			// A monitor choice has no effect in VirtualFullScreen, so the monitor combo is
			// disabled in that mode.
			this.cbDisplayMonitor.Sensitive = this.DisplayMode != ConnectionDisplayMode.VirtualFullScreen;
			// The host controls are shown only if the entry's type and subtype support a host
			// repository.
			var visibleHostUi = ConnectionTypeManager.SupportHostRepository(Connection.ConnectionType, Connection.ConnectionSubType);
			this.cbHostMode.Visible = visibleHostUi;
			this.lblHost.Visible = visibleHostUi;
			this.butHostSession.Visible = this.cbHostSession.Visible = this.HostSourceMode == HostSourceMode.Embedded && visibleHostUi;

			this.butClearCredentialDynamicValue.Visible = false;

			// Without a selected credential, the method stops here, and the dynamic-value link
			// keeps whatever visibility it already had.
			if (!this.cbCredentials.GetActiveIter(out var iter)) return;
			var currentCredential = this.cbCredentials.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Connection;
			if (currentCredential == null) return;

			var xRepoSource = this.GetCurrentCredentialSourceMode();

			// EmbeddedLittleSpace checks support against CredentialConnectionID; DynamicPassword
			// checks against the selected personal credential's ID with the second flag set.
			var visibleDynamicCred =
				xRepoSource == CredentialSourceMode.EmbeddedLittleSpace && CredentialTypeManager.SupportCredentialDynamicValue(CredentialConnectionID, false) ||
				xRepoSource == CredentialSourceMode.DynamicPassword && CredentialTypeManager.SupportCredentialDynamicValue(currentCredential.ID.ToString(), true);
			this.butCredentialDynamicValue.Visible = visibleDynamicCred;

			var label = UIResources.butCredentialDynamicValue;
			if (!string.IsNullOrEmpty(this.CredentialDynamicDescription) && visibleDynamicCred)
			{
				// The description is escaped because it goes into markup: "a<b" becomes "a&lt;b".
				label = System.Security.SecurityElement.Escape(this.CredentialDynamicDescription);
				this.butClearCredentialDynamicValue.Visible = true;
			}

			// The label is rendered as a link so that clicking it raises the activate-link event
			// handled by OnCredentialDynamicParameter.
			this.butCredentialDynamicValue.Markup = $"<a href=\"dummy\">{label}</a>";
		}
	}
}
