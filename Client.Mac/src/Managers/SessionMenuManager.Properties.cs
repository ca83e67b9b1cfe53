/*
 * Handles part of the session menu on macOS: importing session files, picking the menu layout,
 * working out readiness states, adding entries from templates, copying and pasting entries through
 * the clipboard, and rebuilding the session-tool items under the tools group. When no source has
 * been assigned, Source and TreeSource fall back to the main form's current and tree sources, so
 * the actions work on whichever view is active. RefreshSessionTools rebuilds the tools group only
 * when HasSessionToolChanges reports a change. It clears the old items with
 * ClearDynamicSessionTools, records a new stamp, adds one item per supported tool and then updates
 * control states.
 */
using System;
using System.Linq;
using Client;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Client.Mac.Forms;
using Daldevel.RemoteDesktopManager.Networking.Shared.Data.Scope;

namespace Daldevel.RemoteDesktopManager.Managers
{
	public partial class SessionMenuManager : BaseMenuManager
	{
		private void mnuImportFromVisionApp_Click(object sender, EventArgs e)
		{
			// An expired data source stops the command before any file panel opens.
			if (ConnectionManager.DataSource.IsExpired)
			{
				DialogHelper.ShowSubscriptionExpiredPanel();
				return;
			}

			DialogHelper.ShowOpenPanel(FilterConsts.VRE_VRD_RDE_CSV_FILTER, false,
				fileNames =>
				{
					// A null list of names ends the callback without importing anything.
					if(fileNames is object)
					{
					    foreach(var file in fileNames )
					    {
					        // Each file is imported on its own (a CSV export or a session list); a
					        // failure is logged and shown, and the loop continues with the remaining files.
					        try
					        {
					            // The extension alone picks the importer, ignoring case:
					            // "list.CSV" goes to the CSV importer, and any other name goes to
					            // the RDE importer.
					            SelectImportSessionList(null, file.EndsWith(".csv", StringComparison.OrdinalIgnoreCase) ? Business.Importers.VisionAppCsvImporter.Import(file) : Business.Importers.VisionAppRdeImporter.Import(file));
					        }
					        catch (Exception exception)
					        {
					            LogManager.LogError(exception);
					            DialogHelper.ShowError(MsgResources.UnableToLoadTheSessionFromFile + file);
					        }
					    }
					}
				}, true, true);
		}

		/// <summary>
		/// With no assigned source, this is true when the main form has a tree source; with one
		/// assigned, it is true only if that source implements ITreeConnectionSource.
		/// </summary>
		public bool IsTreeSource => source == null ? Kernel.UIService.FrmMain.TreeSource != null : source is ITreeConnectionSource;

		#region Base Member Implementation

		public override IToolStripMenuItem[] Menus
		{
			get
			{
				// The legacy layout lists the edit commands one by one (edit, overrides, batch
				// edit, group shortcut, sort, rename, status), where the default layout puts
				// MnuModify in their place; it also shows View before Open URL.
				if (OptionManager.Options.UseOldEditContextMenu)
				{
					return new[]
					{
						  MnuSelectAndOpen,
						  MnuSwitchConnectionRepository,
						  MnuDataEntryView,
						  MnuDataEntryOpenUrl,
						  SepDataEntry,
						  MnuDataEntryPasswordView,
						  MnuDataEntryCopyUserNameAndPassword,
						  MnuDataEntryCopyUserName,
						  MnuDataEntryCopyPassword,
						  SepDataEntryRunTypingMacro,
						  MnuDataEntryRunTypingMacro,
						  MnuOpenConnection,
						  MnuCheckIn,
						  MnuCheckOut,
						  MnuOpen,
						  MnuCloseAll,
						  MnuLogOffAll,
						  MnuPasswordView,
						  MnuClipboardUserNameAndPassword,
						  MnuClipboardUserName,
						  MnuClipboardPassword,
						  MnuExportDocument,
						  SepLoggedActions,
						  MnuFocus,
						  MnuUnhideCurrent,
						  MnuClose,
						  MnuReconnect,
						  MnuLogOff,
						  SepReconnect,
						  MnuActions,
						  SepActions,
						  MnuAddEntry,
						  MnuCloneConnection,
						  MnuAdd,
						  SepAdd,
						  MnuEditConnection,
						  MnuUpdateDocument,
						  MnuEditConnectionOverride,
						  MnuEditConnectionLocalOverride,
						  MnuBatchEdit,
						  SepEditionGroup1,
						  MnuMoveToAnotherGroup,
						  MnuCreateGroupShortcut,
						  MnuSortEntries,
						  SepEditionGroup2,
						  MnuDeleteConnection,
						  MnuRenameConnection,
						  MnuStatus,
						  MnuAddToLocalFavorites,
						  MnuRemoveFromLocalFavorites,
						  MnuPlayList,
						  MnuIntelAMTSep,
						  MnuIntelAMT,
						  SepTools,
						  MnuClipboard,
						  MnuRunTypingMacro,
						  MnuToolsGroup,
						  MnuView,
						  SepImportExport,
						  MnuImportGroup,
						  MnuExportGroup,
						  SepTreeView,
						  MnuExpandAll,
						  MnuCollapseAll,
						  SepProperties,
						  MnuProperties,
						};
				}

				return new[]
				{
					MnuSelectAndOpen,
					MnuSwitchConnectionRepository,
					MnuDataEntryOpenUrl,
					MnuDataEntryView,
					SepDataEntry,
					MnuDataEntryPasswordView,
					MnuDataEntryCopyUserNameAndPassword,
					MnuDataEntryCopyUserName,
					MnuDataEntryCopyPassword,
					SepDataEntryRunTypingMacro,
					MnuDataEntryRunTypingMacro,
					MnuOpenConnection,
					MnuCheckIn,
					MnuCheckOut,
					MnuOpen,
					MnuCloseAll,
					MnuLogOffAll,
					MnuPasswordView,
					MnuClipboardUserNameAndPassword,
					MnuClipboardUserName,
					MnuClipboardPassword,
					MnuExportDocument,
					SepLoggedActions,
					MnuFocus,
					MnuUnhideCurrent,
					MnuClose,
					MnuReconnect,
					MnuLogOff,
					SepReconnect,
					MnuActions,
					SepActions,
					MnuAddEntry,
					MnuCloneConnection,
					MnuAdd,
					SepAdd,
					MnuModify,
					MnuMoveToAnotherGroup,
					MnuDeleteConnection,
					MnuAddToLocalFavorites,
					MnuRemoveFromLocalFavorites,
					MnuPlayList,
					MnuIntelAMTSep,
					MnuIntelAMT,
					SepTools,
					MnuClipboard,
					MnuRunTypingMacro,
					MnuToolsGroup,
					MnuView,
					SepImportExport,
					MnuImportGroup,
					MnuExportGroup,
					SepTreeView,
					MnuExpandAll,
					MnuCollapseAll,
					SepProperties,
					MnuProperties
				};
			}
		}

		#endregion

		#region Properties

		public SessionMenuMode Mode { get; private set; }

		/// <summary>
		/// Assigning null brings back the fallback, so each read then returns the main form's
		/// current source.
		/// </summary>
		public IConnectionSourceMac Source
		{
			get => source ?? Kernel.UIService.FrmMain.CurrentSource;
			set => source = value;
		}

		/// <summary>
		/// An assigned source that is not a tree source gives null here, with no fallback to the
		/// main form.
		/// </summary>
		public ITreeConnectionSource TreeSource => source != null ? (source as ITreeConnectionSource) : Kernel.UIService.FrmMain.TreeSource;

		private bool IsReady
		{
			get
			{
				// Registration must be ready before anything else is checked.
				if (!RegistrationService.IsReady())
				{
					return false;
				}

				var ready = ConnectionManager.IsReady
							&& (!RepositoryManager.IsNoneRepositoryCurrent
								|| PrivateConnectionManager.IsCurrent);

				// When the private connection is current, its own readiness replaces the result
				// above: for example, it counts as ready even if ConnectionManager is not ready,
				// as long as PrivateConnectionManager.IsReady is true.
				if (PrivateConnectionManager.IsCurrent)
				{
					ready = PrivateConnectionManager.IsReady;
				}

				return ready;
			}
		}

		private bool LicenseNotExpired => !RegistrationManager.SubscriptionExpired;

		/// <summary>
		/// Uses the same repository rule as IsReady but also accepts offline mode, and has no
		/// override for the private connection.
		/// </summary>
		private bool IsReadyOrOffline => RegistrationService.IsReady()
												&& (ConnectionManager.IsReadyOrOffline()
													&& (!RepositoryManager.IsNoneRepositoryCurrent
														|| PrivateConnectionManager.IsCurrent));

		#endregion

		public static void ExecuteTypingMacro()
		{
			// Reads the main form's current source directly, so a source assigned to this manager
			// is not used here.
			ActionManager.ExecuteTypingMacro(Kernel.UIService.FrmMain.CurrentSource.CurrentConnection, ExecuteMacroScriptMode.Native, null);
		}

		public void AddFromTemplate(string templateID)
		{
			// The new entry goes into the current group of Source, created from the template ID as
			// an RDPConfigured connection.
			var connection = ConnectionManager.CreateNewConnection(Source.CurrentGroup, templateID, ConnectionType.RDPConfigured);
			DoAddConnection(connection, false);
			// In offline mode the offline changes are merged and then the whole connection view is
			// reloaded.
			if (OfflineManager.IsOffline)
			{
				OfflineManager.MergeOfflineChanges();
				Kernel.UIService.FrmMain.LoadAllConnectionView(true);
			}
		}

		/// <summary>
		/// Export makes this overload callable through an Objective-C selector; it passes the call
		/// to the EventArgs overload.
		/// </summary>
		[Export("AddFromTemplateToolStripMenuItemOnClick:")]
		public void AddFromTemplateToolStripMenuItemOnClick(Foundation.NSObject sender)
		{
			AddFromTemplateToolStripMenuItemOnClick(sender, EventArgs.Empty);
		}

		public void AddFromTemplateToolStripMenuItemOnClick(object sender, EventArgs args)
		{
			var item = sender as IToolStripMenuItem;
			if (item == null)
			{
				return;
			}

			// The Tag carries the template ID; a Tag that is not a string passes null.
			AddFromTemplate(item.Tag as string);
		}

		public void ClearDynamicSessionTools()
		{
			dynamicSessionToolMenus.Clear();

			// Walks backwards so that RemoveAt does not shift items not yet visited. A null item
			// ends the whole loop early. Any item tagged with a Connection is removed, including
			// the separator added in RefreshSessionTools.
			for (var i = MnuToolsGroup.DropDownItems.Count - 1; i > -1; i--)
			{
				var menuItem = MnuToolsGroup.DropDownItems[i];

				if (menuItem == null)
				{
					return;
				}

				if (menuItem.Tag is Daldevel.RemoteDesktopManager.Business.Connection)
				{
					MnuToolsGroup.DropDownItems.RemoveAt(i);
				}
			}
		}

		public void ClipboardCopy()
		{
			// Keeps only entries whose password may be viewed and that may be edited; if none
			// remain, nothing is copied.
			var selectedConnections = Source.CurrentConnectionsWithGroups
				.Where(c => ActionManager.CanViewPassword(c)
							&& SecurityManager.EnableEdit(c))
				.Select(c => c.Clone(true, true))
				.ToArray();

			if (selectedConnections.Length == 0)
			{
				return;
			}

			foreach (var c in selectedConnections)
			{
				// Credentials are cleared on the entries whose password may not be revealed,
				// before the options dialog sees them.
				if (!SecurityManager.AllowRevealPassword(c, false))
					c.ClearCredential();
			}

			var viewController = new CopyOptionsViewController(selectedConnections);

			// Any result other than OK cancels the copy.
			if (DialogHelper.RunSheetForController(viewController) != System.Windows.Forms.DialogResult.OK)
			{
				return;
			}

			ClipboardService.Copy(selectedConnections, Source.CurrentConnectionsWithGroups, viewController.CopyParameters.ConnectionCopyParameters);
			Kernel.UIService.RefreshView(false);
		}

		public void ClipboardPaste()
		{
			// Pasted entries go into the current group; a null or empty result leaves the view
			// untouched.
			var connections = ClipboardService.Paste(Source.CurrentGroup);

			if (connections.IsNullOrEmpty())
			{
				return;
			}

			Kernel.UIService.RefreshView(false);

			if (Kernel.UIService.FrmMain.CurrentSource != null)
			{
				// Selects the first pasted entry.
				Kernel.UIService.FrmMain.CurrentSource.SelectConnection(connections[0]);
			}
		}

		/// <summary>
		/// Refresh the tool with the list of session-type connections.
		/// </summary>
		/// <returns>true if the tool contains changes</returns>
		public bool RefreshSessionTools()
		{
			// While the tools are hidden nothing is rebuilt and false is returned.
			if (!ToolsShown)
			{
				return false;
			}

			var sessionTools = EngineCurrencyManager.Engine(ConnectionManager.DataSource).SessionTools;

			// With no change, only the control states are refreshed and the existing items are
			// kept.
			if (!HasSessionToolChanges(sessionTools))
			{
				SetControlStates();
				return false;
			}

			ClearDynamicSessionTools();

			// The stamp is stored so that the next call can compare against this set of tools.
			sessionToolStamp = ConnectionService.CreateStamp(sessionTools);

			if (sessionTools.Length > 0)
			{
				IToolStripSeparator sep = new ToolStripSeparator();
				// The separator is tagged with a connection instance so that
				// ClearDynamicSessionTools removes it along with the tool items.
				sep.Tag = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured, false);
				MnuToolsGroup.DropDownItems.Add(sep);
			}

			foreach (var item in sessionTools)
			{
				// Unsupported tools are skipped, so if every tool is unsupported the separator is
				// left on its own.
				if (ConnectionTypeService.IsSupported(item))
				{
					IToolStripMenuItem menuItem = new ToolStripMenuItem();
					menuItem.Name = item.Name;
					menuItem.Image = ImageManager.GetSmallImage(item);
					menuItem.LargeImage = ImageManager.GetLargeImage(item);
					menuItem.Text = item.Name;
					menuItem.Tag = item;
					// A click is routed to SessionTool_Click, and the item is also tracked in
					// dynamicSessionToolMenus.
					menuItem.Command = new Command { Target = this, Handler = SessionTool_Click };
					MnuToolsGroup.DropDownItems.Add(menuItem);
					dynamicSessionToolMenus.Add(menuItem);
				}
			}

			SetControlStates();

			return true;
		}
	}
}
