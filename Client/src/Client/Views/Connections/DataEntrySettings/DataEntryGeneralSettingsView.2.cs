/*
 * Builds the general settings page for a data entry from three combo boxes: a folder list of the
 * groups available to the connection, a display mode list, and a monitor list. The constructor
 * fills all three, with the selected rows taken from the connection's current values.
 * SaveInConnection runs the base checks and the folder check, then writes the picked display mode,
 * monitor and folder back. The browse handler opens a group picker and selects the folder row
 * whose text matches the picked group. Changing the display mode turns the monitor choice on or
 * off.
 */
using System.Collections.Generic;
using System.Linq;
using Core;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Settings;
using Daldevel.Utils;
using Gtk;
using Client.Windows.Select;
using Image = Daldevel.Drawing.Image;

namespace Client.Views.Connections.DataEntrySettings
{
	public class DataEntryGeneralSettingsView : BaseGeneralSettingsView
	{
		/// <summary>
		/// Store column indexes: column 0 holds the row text (the only column read from the folder
		/// store), and column 1 holds the enum value read back when saving.
		/// </summary>
		private const int COLUMN_TEXT = 0;
		private const int COLUMN_ENUM = 1;
		[Builder.Object] private readonly ComboBox cbFolderList;
		[Builder.Object] private readonly ComboBox cbDisplayMode;
		[Builder.Object] private readonly ComboBox cbDisplayMonitor;
		[Builder.Object] private readonly ListStore folderStore;
		[Builder.Object] private readonly ListStore displayStore;
		[Builder.Object] private readonly ListStore monitorStore;

		public DataEntryGeneralSettingsView(Connection connection, ConnectionEditMode connectionEditMode, string selectedGroup = null)
			: this(null, connection, connectionEditMode, selectedGroup)
		{
		}

		public DataEntryGeneralSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode, string selectedGroup = null)
			: base(engine, connection, connectionEditMode)
		{
			// Replaces the builder-made combo with an AutoCompleteComboBox over the same native
			// handle, before LoadGroups fills its store.
			cbFolderList = new AutoCompleteComboBox(cbFolderList.OwnedHandle);

			LoadGroups(connection, selectedGroup);
			FillDisplayMode();

			cbDisplayMonitor.PopulateLocalized<DisplayMonitor>(value => (value == Connection.DisplayMonitor));
		}

		public override string CurrentGroup
		{
			get
			{
				// With no active row this returns an empty string, the same text as the root
				// folder row.
				if (cbFolderList.GetActiveIter(out var iter))
				{
					return cbFolderList.Model?.GetValue(iter, COLUMN_TEXT) as string;
				}

				return string.Empty;
			}
		}

		public override bool SaveInConnection(Connection connectionToSave)
		{
			connectionToSave.Encrypt = true;

			// Each failed check returns false at once, so the later display, monitor and group
			// values are not written, while Encrypt and the image settings may already be set.
			if (!base.SaveInConnection(connectionToSave))
				return false;

			// Checks the folder picked in the combo.
			if (!CanSaveInGroup(CurrentGroup, IsNewButNotDuplicate))
				return false;

			ImagePanel.SaveConnectionFromControls(connectionToSave, false);
			
			var iter = default(TreeIter);

			// Saving fails if either the display mode combo or the monitor combo has no active
			// row.
			if (!cbDisplayMode.GetActiveIter(out iter))return false;
			connectionToSave.DisplayMode = (ConnectionDisplayMode)displayStore.GetValue(iter, COLUMN_ENUM);

			if (!cbDisplayMonitor.GetActiveIter(out iter)) return false;
			connectionToSave.DisplayMonitor = (DisplayMonitor)monitorStore.GetValue(iter, COLUMN_ENUM);

			var group = this.CurrentGroup;
			connectionToSave.Group = (group == string.Empty) ? string.Empty : group;

			return true;
		}

		public override void SetViewOnly()
		{
			base.SetViewOnly();
			ImagePanel.IsViewMode = true;
		}

		protected override Image GetDefaultLargeImage()
		{
			return ImageManager.GetDefaultLargeImage(Connection.DataEntry.CommonConnectionType(), Connection.DataEntry.CommonConnectionSubType());
		}

		private void LoadGroups(Connection connection, string selectedGroup)
		{
			// A preselected group together with an empty connection name locks the combo to that
			// one folder; any other case lists every available group.
			if (selectedGroup == null || connection.Name != string.Empty)
			{
				var availableGroups = GroupConnectionManager.GetAvailableGroups(EngineCurrencyManager.CurrentUIEngine.Connections, connection, Engine);
				foreach (var con in availableGroups)
				{
					var folderIter = folderStore.AppendValues(con.Group);
					if (con.Group == selectedGroup)
					{
						cbFolderList.SetActiveIter(folderIter);
					}
				}

				// The empty-text row stands for the root folder and is appended last. If the
				// connection has no group, it becomes active even when the loop above already
				// matched selectedGroup.
				var rootFolderIter = folderStore.AppendValues(string.Empty);
				if (connection.Group == string.Empty)
				{
					cbFolderList.SetActiveIter(rootFolderIter);
				}

				// Read after both possible SetActiveIter calls, so it holds the final selection.
				OldGroup = CurrentGroup;
			}
			else
			{
				cbFolderList.SetActiveIter(folderStore.AppendValues(selectedGroup));
				cbFolderList.Sensitive = false;
			}
		}

		private void FillDisplayMode()
		{
			// External and Panel are always offered, and Default only when none of the entry's
			// connection types supports external display. For example, if the second of two types
			// has SupportExternal set, the loop stops there and the list stays External, Panel.
			var possibleDisplayModes = new List<ConnectionDisplayMode>
			{
				ConnectionDisplayMode.External,
				ConnectionDisplayMode.Panel
			};

            var isExternalSupported = false;
            foreach (var mode in Connection.DataEntry.ConnectionTypeInfos)
            {
                var metadata = DataEntryConnectionTypeManager.Find(mode.DataEntryConnectionType, mode.SubConnectionType);
                if (metadata.SupportExternal)
                {
                    isExternalSupported = true;
                    break;
                }
            }

			if (!isExternalSupported)
			{
				possibleDisplayModes.Add(ConnectionDisplayMode.Default);
			}

			cbDisplayMode.PopulateLocalized<ConnectionDisplayMode>(value => (value == Connection.DisplayMode), possibleDisplayModes.ToArray());
		}

		private void OnBrowseFolder(object sender, System.EventArgs args)
		{
			string group;
			using (var window = new SelectGroupWindow(false, false, false))
			{
                Connection[] connections = EngineCurrencyManager.CurrentUIEngine.Connections;
                group = CurrentGroup;
                // When virtual groups are allowed the picker gets every connection; otherwise it
                // gets only the groups available to this connection.
                window.LoadConnectionList(group, (ConnectionManager.DataSourceSettings.AllowVirtualGroups) ? connections : GroupConnectionManager.GetAvailableGroups(connections, Connection, Engine), true, false, true, ConnectionViewMode.Default);
				// Any response other than Ok leaves the current folder selection unchanged.
				if (window.Run() != (int)ResponseType.Ok)
				{
					return;
				}

				group = window.CurrentGroup;
            }
			group = GroupConnectionTypeManager.SanitizeGroup(group);

			if (!ArrayUtils.IsNullOrEmpty(ConnectionManager.DataSource.Filters.Departments))
			{
				// With department filters present, the group is split on ';' and its empty
				// segments are dropped before the parts are joined again.
				var groups = group.Split(';');
				group = groups.Where(g => !string.IsNullOrEmpty(g)).Aggregate((p, n) => p + ";" + n, string.Empty);
			}

			// Returning true stops the walk at the first row whose text equals the group; if no
			// row matches, the active folder stays as it was.
			folderStore.Foreach((model, path, iter) =>
			{
				if (!(model.GetValue(iter, COLUMN_TEXT) is string g))
					return false;
				if (!g.Equals(group))
					return false;
				cbFolderList.SetActiveIter(iter);
				return true;
			});
		}

		private void OnDisplayModeChanged(object sender, System.EventArgs args)
		{
			if (!this.cbDisplayMode.GetActiveIter(out var iter))return;

			// Column 1 is the enum column, as in SaveInConnection.
			var displayMode = (ConnectionDisplayMode)displayStore.GetValue(iter, 1);
			// The monitor combo is disabled only for Embedded mode.
			cbDisplayMonitor.Sensitive = (displayMode != ConnectionDisplayMode.Embedded);
		}
	}
}
