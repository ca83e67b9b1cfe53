/*
 * Builds the general tab for a contact entry: a group (folder) picker, a display-mode list and a
 * display-monitor list, all backed by Gtk list stores loaded from the builder. The constructor
 * fills the three combos. SaveInConnection later reads the active rows back into the connection,
 * so each combo must have an active row for a save to succeed. Group selection can also change
 * through a browse dialog, which matches the chosen path against rows already in the folder store.
 * OnDisplayModeChanged keeps the monitor combo enabled only while the chosen mode is not Embedded.
 */
using System;
using System.Linq;
using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Shared;
using Daldevel.Utils;
using Gtk;
using DisplayMode = Daldevel.RemoteDesktopManager.ConnectionDisplayMode;

namespace Client.Views.Connections.ContactSettings;

/// <summary>
/// Contact General Settings view.
/// </summary>
public class ContactGeneralSettingsView : BaseGeneralSettingsView, IOptionChangeAware
{
	/// <summary>
	/// Column index of the displayed text; the folder store holds the group path here.
	/// </summary>
	private const int COLUMN_TEXT = 0;
	/// <summary>
	/// Column index of the enum value in the display and monitor stores.
	/// </summary>
	private const int COLUMN_ENUM = 1;

	/// <summary>
	/// Initializes a new instance of the <see cref="ContactGeneralSettingsView"/> class.
	/// </summary>
	/// <param name="connection">The connection.</param>
	/// <param name="connectionEditMode">The connection edit mode.</param>
	/// <param name="selectedGroup">The selected group. If this parameter is null, the group selector will display all the groups available to the connection.</param>
	public ContactGeneralSettingsView(Connection connection, ConnectionEditMode connectionEditMode, string selectedGroup = null) : base(connection, connectionEditMode)
	{
		// Replaces the builder-created combo with an AutoCompleteComboBox over the same native
		// handle; this must run before LoadGroups, which appends rows and sets the active row
		// through this field.
		cbFolderList = new AutoCompleteComboBox(cbFolderList.OwnedHandle);

		LoadGroups(connection, selectedGroup);
		this.FillDisplayMode();
		cbDisplayMonitor.PopulateLocalized(v => v == Connection.DisplayMonitor);
	}

	/// <inheritdoc/>
	public override string CurrentGroup
	{
		get
		{
			// With no active row this returns an empty string, the same value as the blank "no
			// group" row, so callers cannot tell the two apart.
			if (cbFolderList.GetActiveIter(out TreeIter iter))
			{
				return cbFolderList.Model?.GetValue(iter, COLUMN_TEXT) as string;
			}

			return string.Empty;
		}
	}

	/// <inheritdoc/>
	public void OptionChanged(string optionName, object option)
	{
		switch (optionName)
		{
			case "SelectedTypeChanged":
				if (option is ContactTypeDescriptor ctd)
				{
					butConnectionImage.Image = ctd.GetLargeImage(ctd.SubType);
				}

				break;
		}
	}

	/// <inheritdoc/>
	public override bool SaveInConnection(Connection connectionToSave)
	{
		// Encryption is switched on before the base save runs, so it is set even when a later
		// check returns false.
		connectionToSave.Encrypt = true;

		if (!base.SaveInConnection(connectionToSave))
		{
			return false;
		}

		// The base class checks the chosen group; IsNewButNotDuplicate is passed along with it.
		if (!CanSaveInGroup(CurrentGroup, IsNewButNotDuplicate))
		{
			return false;
		}

		this.ImagePanel.SaveConnectionFromControls(connectionToSave, false);
		
		// Returns false when no display mode is selected; values written by the earlier steps stay
		// on connectionToSave.
		if (!cbDisplayMode.GetActiveIter(out TreeIter modeIter)) return false;
		connectionToSave.DisplayMode = (DisplayMode)displayStore.GetValue(modeIter, COLUMN_ENUM);

		if (!cbDisplayMonitor.GetActiveIter(out TreeIter monitorIter)) return false;
		connectionToSave.DisplayMonitor = (DisplayMonitor)monitorStore.GetValue(monitorIter, COLUMN_ENUM);
		
		var currentGroup = CurrentGroup;
		connectionToSave.Group = currentGroup == string.Empty ? string.Empty : currentGroup;

		return true;
	}

	/// <inheritdoc/>
	public override void SetViewOnly()
	{
		base.SetViewOnly();
		this.ImagePanel.IsViewMode = true;
	}

	/// <inheritdoc/>
	protected override Daldevel.Drawing.Image GetDefaultLargeImage()
	{
		return ImageManager.GetDefaultLargeImage(Connection.MetaInformation.ContactType, Connection.MetaInformation.ConnectionSubType);
	}

	/// <summary>
	/// Two cases. Editing, or opening with no preset group, lists every available group. Creating
	/// an unnamed entry with a preset group shows only that group and locks the combo.
	/// </summary>
	private void LoadGroups(Connection connection, string selectedGroup)
	{
		if (selectedGroup == null || connection.Name != string.Empty)
		{
			Connection[] availableGroups = Engine.Connections;
			var authorizedGroup = new System.Collections.Generic.List<Connection>();
			foreach (Connection conn in availableGroups)
			{
				if (Engine.Security.CanAddInGroup(selectedGroup).Result)
				{
					authorizedGroup.Add(conn);
				}
			}

			// A row is selected when its group equals selectedGroup, or the connection's own group
			// when selectedGroup is null; if several rows match, the last one appended stays
			// active.
			foreach (Connection con in GroupConnectionManager.GetAvailableGroups(availableGroups, connection, Engine))
			{
				var iter = folderStore.AppendValues(con.Group);
				if (con.Group == (selectedGroup ?? connection.Group))
				{
					cbFolderList.SetActiveIter(iter);
				}
			}

			// The blank row, meaning no group, is always added last; it becomes active when the
			// connection has no group and so overrides any earlier match.
			var emptyIter = folderStore.AppendValues(string.Empty);
			if (string.IsNullOrEmpty(connection.Group))
			{
				cbFolderList.SetActiveIter(emptyIter);
			}

			// Records the starting group for the base class once the active row is settled.
			OldGroup = CurrentGroup;
		}
		else
		{
			// Only reached when selectedGroup is non-null and the connection name is empty.
			var iter = folderStore.AppendValues(selectedGroup);
			cbFolderList.SetActiveIter(iter);
			cbFolderList.Sensitive = false;
		}
	}

	private void FillDisplayMode()
	{

		// Console and MultipleTabs are always offered; External is added by the check below.
		var displayModes = new System.Collections.Generic.List<DisplayMode>(new[] { DisplayMode.Console, DisplayMode.MultipleTabs });
		var foundSupportedDataEntryConnectionType = false;

		// The flag turns true at the first connection type whose descriptor reports
		// SupportExternal, and the loop stops there.
		foreach (var dataEntryConnectionTypeInfo in Connection.DataEntry.ConnectionTypeInfos)
		{
			if (DataEntryConnectionTypeManager.Find(dataEntryConnectionTypeInfo.DataEntryConnectionType, dataEntryConnectionTypeInfo.SubConnectionType).SupportExternal)
			{
				foundSupportedDataEntryConnectionType = true;
				break;
			}
		}

		// External is offered only when one of the data entry's connection types supports
		// external display; the loop stops at the first type that does.
		if (!foundSupportedDataEntryConnectionType)
		{
			displayModes.Add(DisplayMode.External);
		}
		
		// The row equal to the connection's current display mode becomes active.
		cbDisplayMode.PopulateLocalized(v => v == Connection.DisplayMode, displayModes.ToArray());
	}

	private void OnBrowseFolder(object sender, EventArgs args)
	{
		using (SelectGroupWindow selectGroupWindow = new SelectGroupWindow(false, false, false, true))
		{
			Connection[] availableGroups = EngineCurrencyManager.CurrentUIEngine.Connections;
			var group = CurrentGroup;
			// Virtual groups allowed: every connection is offered. Otherwise only the filtered
			// available groups are shown.
			selectGroupWindow.LoadConnectionList(group, ConnectionManager.DataSourceSettings.AllowVirtualGroups ? availableGroups : GroupConnectionManager.GetAvailableGroups(availableGroups, Connection, Engine), true, false, true);

			var result = selectGroupWindow.Run();

			if (result == (int)ResponseType.Ok)
			{
				// The group is only updated on OK; any other response returns without changing the
				// selection.
				group = GroupConnectionTypeManager.SanitizeGroup(selectGroupWindow.CurrentGroup);
			}
			else
			{
				return;
			}
		}

		// When department filters exist, empty segments from the ';'-separated path are dropped
		// before rejoining.
		if (!ConnectionManager.DataSource.Filters.Departments.IsNullOrEmpty())
		{
			var list = group.Split(';');
			group = list.Where(g => !string.IsNullOrEmpty(g)).Aggregate((p, n) => p + ";" + n, string.Empty);
		}

		// Gtk stops Foreach when the callback returns true, so the first matching row is selected;
		// if nothing matches, the active row stays as it was.
		folderStore.Foreach((model, path, iter) =>
		{
			if (model.GetValue(iter, 0) is string value && value.Equals(group))
			{
				cbFolderList.SetActiveIter(iter);
				return true;
			}

			return false;
		});
	}

	private void OnDisplayModeChanged(object sender, EventArgs args)
	{
		if (!cbDisplayMode.GetActiveIter(out TreeIter iter))
		{
			return;
		}

		// The monitor choice only matters outside Embedded mode, so the combo is disabled there.
		cbDisplayMonitor.Sensitive = (DisplayMode)displayStore.GetValue(iter, COLUMN_ENUM) != DisplayMode.Embedded;
	}

#pragma warning disable 0169, 0649
	#region Gtk Builder
	[Builder.Object] private readonly ComboBox cbDisplayMode;
	[Builder.Object] private readonly ComboBox cbDisplayMonitor;
	[Builder.Object] private readonly ComboBox cbFolderList;
	[Builder.Object] private readonly ListStore folderStore;
	[Builder.Object] private readonly ListStore displayStore;
	[Builder.Object] private readonly ListStore monitorStore;
	[Builder.Object] private readonly Entry txtName;
	#endregion
#pragma warning restore 0169, 0649
}
