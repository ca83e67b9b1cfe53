/*
 * Builds the script dashboard settings form, which controls which vault entries feed the
 * dashboard. There is one row each for shared, system and user vault entries, and the shared and
 * system rows also carry a script-mode pop-up and a browse button. A browse button opens a
 * checklist of scripts and, on OK, stores the IDs of the checked ones in the model.
 * SetControlStates decides whether each browse button is enabled; it runs once after the layout is
 * built and again whenever a mode or include flag changes.
 */
using System;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Daldevel.UIGrid.Category;
using Daldevel.UIGrid.Misc;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	[EditorForTypeDescriptor(typeof(ScriptDashboardConnectionTypeDescriptor))]
	public class ScriptDashboardConnectionSettingsViewController : BaseSettingsViewController
	{
		private UIButtonCell browseSharedEntries;
		private UIButtonCell browseSystemEntries;

		/// <summary>
		/// The handle and coder constructors let the native runtime create or unarchive the
		/// controller; the editor itself uses the engine and descriptor constructor.
		/// </summary>
		public ScriptDashboardConnectionSettingsViewController(NativeHandle handle) : base(handle)
		{
		}
		
		public ScriptDashboardConnectionSettingsViewController(NSCoder coder) : base(coder)
		{
		}	

		public ScriptDashboardConnectionSettingsViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(engine, descriptor)
		{
		}

		public override void LoadView()
		{
			base.LoadView();

			UIGrid.UIGrid grid = new UIGrid.UIGrid(Class.Name);
			UIBox scriptModeBox = grid.CreateBox(false);

			UICheckBoxCell includeSharedVaultEntriesCell = new UICheckBoxCell(UIResources.lblIncludeSharedVaultEntries, BaseWidth);
			includeSharedVaultEntriesCell.NativeButton.Bind("value", this, "self.connectionModel.scriptDashboard.includeSharedVaultEntries");
			includeSharedVaultEntriesCell.TopPadding = BaseSpacing;

			UIPopUpButtonCell sharedScriptModeCell = new UIPopUpButtonCell(200);
			sharedScriptModeCell.NativeButton.Bind("content", this, "self.connectionModel.scriptDashboard.availableScriptModes");
			sharedScriptModeCell.NativeButton.Bind("contentValues", this, "self.connectionModel.scriptDashboard.availableScriptModes.text");
			sharedScriptModeCell.NativeButton.Bind("selectedObject", this, "self.connectionModel.scriptDashboard.sharedScriptMode");
			// The mode pop-up follows the include checkbox, so it is dead while shared entries
			// are excluded; the browse button is set in SetControlStates.
			sharedScriptModeCell.NativeButton.Bind("enabled", this, "self.connectionModel.scriptDashboard.includeSharedVaultEntries");

			browseSharedEntries = new UIButtonCell(NSImage.ImageNamed(NSImageName.ActionTemplate));

			// Registered through EventSubscriptionHandler with add and remove lambdas, so the
			// handler can be detached later without keeping a separate field for it.
			EventSubscriptionHandler.RegisterEventHandler(BrowseSharedEntries, handler => browseSharedEntries.NativeButton.Activated += handler, handler => browseSharedEntries.NativeButton.Activated -= handler);

			scriptModeBox.CreateStandardRow(includeSharedVaultEntriesCell, sharedScriptModeCell, browseSharedEntries);

			UICheckBoxCell includeSystemVaultEntriesCell = new UICheckBoxCell(UIResources.lblIncludeSystemVaultEntries, BaseWidth);
			includeSystemVaultEntriesCell.NativeButton.Bind("value", this, "self.connectionModel.scriptDashboard.includeSystemVaultEntries");
			includeSystemVaultEntriesCell.TopPadding = BaseSpacing;

			UIPopUpButtonCell systemScriptModeCell = new UIPopUpButtonCell(200);
			systemScriptModeCell.NativeButton.Bind("content", this, "self.connectionModel.scriptDashboard.availableScriptModes");
			systemScriptModeCell.NativeButton.Bind("contentValues", this, "self.connectionModel.scriptDashboard.availableScriptModes.text");
			systemScriptModeCell.NativeButton.Bind("selectedObject", this, "self.connectionModel.scriptDashboard.systemScriptMode");
			systemScriptModeCell.NativeButton.Bind("enabled", this, "self.connectionModel.scriptDashboard.includeSystemVaultEntries");

			// Must be assigned before SetControlStates runs, since that method dereferences both
			// browse buttons.
			browseSystemEntries = new UIButtonCell(NSImage.ImageNamed(NSImageName.ActionTemplate));

			EventSubscriptionHandler.RegisterEventHandler(BrowseSystemEntries, handler => browseSystemEntries.NativeButton.Activated += handler, handler => browseSystemEntries.NativeButton.Activated -= handler);

			scriptModeBox.CreateStandardRow(includeSystemVaultEntriesCell, systemScriptModeCell, browseSystemEntries);

			// User entries get only a checkbox: no mode pop-up, no browse button, and no state
			// handling in SetControlStates.
			UICheckBoxCell includeUserVaultEntriesCell = new UICheckBoxCell(UIResources.lblIncludeUserVaultEntries, BaseWidth);
			includeUserVaultEntriesCell.NativeButton.Bind("value", this, "self.connectionModel.scriptDashboard.includeUserVaultEntries");

			scriptModeBox.CreateCheckboxRow(includeUserVaultEntriesCell);

			View.PreferredSize = grid.GetMinimumSize(false, false);
			grid.EmbedUnder(View, null, null);

			// Runs before the observers are added, because observers registered with the New
			// option fire only on later changes.
			SetControlStates();

			ObservingHandler.StartObserving(this, "self.connectionModel.scriptDashboard.sharedScriptMode", NSKeyValueObservingOptions.New, SetControlStates);
			ObservingHandler.StartObserving(this, "self.connectionModel.scriptDashboard.systemScriptMode", NSKeyValueObservingOptions.New, SetControlStates);
			ObservingHandler.StartObserving(this, "self.connectionModel.scriptDashboard.includeSharedVaultEntries", NSKeyValueObservingOptions.New, SetControlStates);
			ObservingHandler.StartObserving(this, "self.connectionModel.scriptDashboard.includeSystemVaultEntries", NSKeyValueObservingOptions.New, SetControlStates);
		}

		private void BrowseSharedEntries(object sender, EventArgs e)
		{
			var engine = Engine;
			// Shared scripts come from this controller's Engine; the list starts all checked.
			SelectConnectionsWithCheckBoxViewController fileNameController = new SelectConnectionsWithCheckBoxViewController(EmbeddedScriptDashboardViewController.GetScripts(engine));

			if (fileNameController.ShowDialog(null) != System.Windows.Forms.DialogResult.OK)
				return;			

			// On OK, the checked scripts' IDs are turned into strings and replace the previous
			// list; an empty selection stores an empty array, and cancelling leaves the model
			// unchanged.
			ConnectionModel.Connection.ScriptDashboard.SharedScriptsIDs = fileNameController.CheckedConnections.Select(c => c.ID.ToString()).ToArray();
		}

		private void BrowseSystemEntries(object sender, EventArgs e)
		{
			// System scripts come from the global engine rather than this controller's Engine.
			var engine = EngineCurrencyManager.GlobalEngine;
			SelectConnectionsWithCheckBoxViewController fileNameController = new SelectConnectionsWithCheckBoxViewController(EmbeddedScriptDashboardViewController.GetScripts(engine));

			if (fileNameController.ShowDialog(null) != System.Windows.Forms.DialogResult.OK)
				return;

			ConnectionModel.Connection.ScriptDashboard.SystemScriptsIDs = fileNameController.CheckedConnections.Select(c => c.ID.ToString()).ToArray();
		}

		private void SetControlStates()
		{
			// A browse button is enabled only while its entries are included and the mode is File.
			browseSharedEntries.Enabled = IsIncluded("self.connectionModel.scriptDashboard.includeSharedVaultEntries") && ConnectionModel.Connection.ScriptDashboard.SharedScriptsMode == ScriptDashboardScriptsMode.File;
			// For example, with system entries included but a mode other than File, the button
			// stays disabled.
			browseSystemEntries.Enabled = IsIncluded("self.connectionModel.scriptDashboard.includeSystemVaultEntries") && ConnectionModel.Connection.ScriptDashboard.SystemScriptsMode == ScriptDashboardScriptsMode.File;
		}

		/// <summary>
		/// Reads the key path through key-value coding; a null or non-NSNumber value counts as
		/// false.
		/// </summary>
		private bool IsIncluded(string keyPath)
		{
			return (ValueForKeyPath(new NSString(keyPath)) as NSNumber)?.BoolValue ?? false;
		}
	}
}
