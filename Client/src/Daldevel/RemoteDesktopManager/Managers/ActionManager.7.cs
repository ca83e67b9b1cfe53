/*
 * Handles user-triggered actions on connection entries: exporting them to native, JSON, XML, CSV,
 * HTML or RDP files, running queued actions, starting a backup, applying
 * copy/cut/paste/delete-style refactorings, batch-editing settings and choosing an entry's default
 * open mode. Export methods share one pattern: filter the entries by the engine's security and
 * role checks, detach password-variable entries by cloning, ask the user for options in a dialog,
 * then pass the survivors to ImportExportService or ImportExportManager. Methods that write
 * several entries wrap their saves in BeginBatch/EndBatch on the data source, and most of them
 * finish by refreshing the main view.
 */
using Client.Windows;
using Client.Windows.BatchEdit;
using Client.Windows.Export;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.DotNet;
using Daldevel.RemoteDesktopManager.Kernel.Messaging;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Rpc;
using Gtk;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Servers;
using Daldevel.RemoteDesktopManager.SSH;
using Daldevel.Utils;
using Environment = System.Environment;
using Point = System.Drawing.Point;
using Process = System.Diagnostics.Process;
using Daldevel.Cadeau;
using RemoteDesktopManager.Entity;
using Window = Client.Windows.Window;

namespace Daldevel.RemoteDesktopManager.Managers
{
	public static partial class ActionManager
	{
		/// <summary>
		/// Export all connections present in Connections treeview
		/// </summary>
		/// <param name="engine"></param>
		/// <param name="serializationFormat"></param>
		public static void ExportAllConnections(ConnectionEngine engine, SerializationFormat serializationFormat)
		{
			EngineCurrencyManager.AssertNotNull(ref engine);

			// A hub data source builds its own export list; otherwise private engines export every
			// entry and other engines keep only entries that pass CanExport.
			List<Connection> connections = null;
			if (engine.DataSource is HubConnectionDataSource hubDs)
			{
				connections = hubDs.GetConnectionsForExport();
			}
			else
			{
				connections = engine.IsPrivate
				? engine.Connections.ToList()
				: engine.Connections
					.Where(c => engine.Security.CanExport(c, false))
					.ToList();
			}

			// Nothing survived the filtering, so a warning is shown and the export dialog is never
			// opened.
			if (connections.Count == 0)
			{
				UIManager.ShowWarningMessage(MsgResources.NoEntriesAvailableForExport);
				return;
			}

			// Entries that allow password variables are cloned before the flag is cleared, so the
			// change below lands on copies and not on the engine's live entries; entries already
			// false are left as they are.
			connections = connections
				.Select(c => c.AllowPasswordVariable ? c.Clone(true, true) : c)
				.ToList();
			connections.ForEach(c => { c.AllowPasswordVariable = false; });

			UIService.ShowSelectExportMode(engine, serializationFormat, String.Empty, result =>
			{
				if (result.Canceled)
					return;

				// Maps the serialization format to the log format: Json to Json, Xml to Xml,
				// anything else to Rdm.
				var format = serializationFormat == SerializationFormat.Json ? LogConnectionExportedFormat.Json : serializationFormat == SerializationFormat.Xml ? LogConnectionExportedFormat.Xml : LogConnectionExportedFormat.Rdm;
				// The log records whether credentials were included and whether a non-empty master
				// key was supplied. The settings below pass LogExport = false, whereas
				// ExportCurrentConnections logs nothing itself and passes LogExport = true.
				LogManager.LogExportAll(engine, result.IncludeCredentials, !String.IsNullOrEmpty(result.MasterKey), format);

				ImportExportService.ExportToRDMFile(engine, result.FileName, connections.ToArray(), new ConnectionExportSettings
				{
					IncludeCredentials = result.IncludeCredentials,
					IncludeAttachments = result.IncludeAttachments,
					LogExport = false,
					IncludeRelated = false,
					MasterKey = result.MasterKey.ToSecureString(),
					RemoveAllGroups = result.RemoveAllFolders,
					ExcludeShortcuts = false,
					ExportSerializationFormat = serializationFormat,
					Version = result.ExportFileVersion,
					RememberFavorites = result.IncludeFavorite
				});
			});
		}

		/// <summary>
		/// Export the Selected connection
		/// </summary>
		/// <param name="engine"></param>
		/// <param name="source"></param>
		/// <param name="serializationFormat"></param>
		public static void ExportCurrentConnections(ConnectionEngine engine, IConnectionSource source, SerializationFormat serializationFormat)
		{
			EngineCurrencyManager.AssertNotNull(ref engine);

			// Returns silently when nothing is selected, unlike ExportAllConnections, which warns.
			if (source.CurrentConnectionsWithGroups.IsNullOrEmpty())
			{
				return;
			}

			// The suggested file name comes from the current entry's expanded name. When a group
			// is selected, the group's file name replaces it.
			string name = source.CurrentConnectionWithGroup.GetNameExpanded(engine).ReplaceInvalidChars();
			if (source.IsGroupSelected)
				name = source.CurrentGroup.GetFileName();

			Connection[] connections = source.CurrentConnectionsWithGroups;

			List<Connection> connectionList = new List<Connection>();

			if (engine.DataSource is HubConnectionDataSource hubDs)
			{
				connectionList = hubDs.GetConnectionsForExport(connections);
			}
			else
			{
				// An entry is kept only when its password can be viewed, the role's
				// sensitive-information check is not false, it is editable (or the source is
				// hub-personal) and it is not sealed. Entries whose parent is also in the
				// selection are dropped, so only the top-most selected entries are passed on.
				connectionList.AddRange(connections
					.Where(c =>
					{
						if (!engine.Security.CanViewPassword(c, false) || engine.Role.CanViewSensitiveInformation(c) == false)
							return false;

						return (engine.Security.EnableEdit(c) || engine.DataSource.IsHubPersonal) &&
						    (c.ParentLegacy == null || (c.ParentLegacy != null && !connections.Contains(c.ParentLegacy)))
						    && c.SealState != SealState.Sealed;
						    
					}));
			}

			// For example, a selection named "Servers" exported as Xml suggests "Servers.xml", and
			// a format other than Json or Xml uses the application's default extension.
			var extension = serializationFormat == SerializationFormat.Json ? ".json" : serializationFormat == SerializationFormat.Xml ? ".xml" : ApplicationManager.Descriptor.DefaultExtension;

			var suggestedFile = name + extension;

			UIService.ShowSelectExportMode(engine, serializationFormat, suggestedFile, result =>
			{
				if (result.Canceled)
					return;

				ImportExportService.ExportToRDMFile(engine, result.FileName, connectionList.ToArray(), new ConnectionExportSettings
				{
					IncludeCredentials = result.IncludeCredentials,
					IncludeAttachments = result.IncludeAttachments,
					IncludeDocumentation = result.IncludeDocumentation,
					LogExport = true,
					IncludeRelated = true,
					MasterKey = result.MasterKey.ToSecureString(),
					RemoveAllGroups = result.RemoveAllFolders,
					ExcludeShortcuts = result.ExcludeShortcuts,
					ExportSerializationFormat = serializationFormat,
					Version = result.ExportFileVersion,
					RememberFavorites = result.IncludeFavorite
				});
			}, true);
		}

		/// <summary>
		/// Export a connection to different custom format (Csv, XML, Html)
		/// </summary>
		/// <param name="engine"></param>
		/// <param name="connectionExportType"></param>
		/// <param name="connections"></param>
		public static void ExportDataEntry(ConnectionEngine engine, ConnectionExportType connectionExportType, Connection[] connections)
		{
			EngineCurrencyManager.AssertNotNull(ref engine);

			// Without the role's export right, the method returns without any message.
			if (!engine.Role.CanExport)
				return;

			if (connections == null)
				return;

			// A null array returns silently, while an empty one shows an error.
			if (!connections.Any())
			{
				UIManager.ShowErrorMessage(MsgResources.NoDataEntryFoundToExport);
				return;
			}

			// Per-entry CanExport filtering runs after the emptiness check above, so this array
			// can shrink here. The clone-then-clear steps keep the engine's own entries untouched,
			// as in ExportAllConnections.
			connections = connections
				.Where(c => engine.Security.CanExport(c, true))
				.Select(c => c.AllowPasswordVariable ? c.Clone(true, true) : c)
				.ToArray();

			//Remove credential flag as we want to populate it
			connections.ForEach(c => { c.AllowPasswordVariable = false; });

			Connection[] toExportConnections = Array.Empty<Connection>();

			string password = string.Empty;

			bool createZipFile = false;
			bool resolveVariables = false;

			// A single entry of type None with no contact password and no children skips the
			// options dialog and uses a fixed password with the default zip and variable settings.
			if (connections.Length == 1)
			{
				if (connections[0].ConnectionType == ConnectionType.None &&
				    string.IsNullOrEmpty(connections[0].MetaInformation.ContactPassword) &&
				    connections[0].HasChildrenLegacy == false)
				{
					toExportConnections = connections;
					password = "Daldevel";
				}
				else
				{
					ExportSingleConnectionWindow win = new ExportSingleConnectionWindow(connectionExportType);

					try
					{
						// -5 is Gtk's ResponseType.Ok; any other response ends the export, and the
						// finally block still disposes the window.
						if (win.Run() == -5)
						{
							toExportConnections = connections;
							password = win.Password;
							resolveVariables = win.ResolveVariables;
							createZipFile = win.CreateZipFile;
						}
						else
						{
							return;
						}
					}
					finally
					{
						win.Dispose();
					}
				}
			}

			else
			{
				var exportMultipleConnectionsWindow = new ExportMultipleConnectionsWindow(connections, connectionExportType);

				try
				{
					if (exportMultipleConnectionsWindow.Run() != -5 && exportMultipleConnectionsWindow.SelectedConnections.Any())
					{
						return;
					}

					toExportConnections = exportMultipleConnectionsWindow.SelectedConnections;
					password = exportMultipleConnectionsWindow.Password;
					resolveVariables = exportMultipleConnectionsWindow.ResolveVariables;
					createZipFile = exportMultipleConnectionsWindow.CreateZipFile;
				}
				finally
				{
					exportMultipleConnectionsWindow.Dispose();
				}
			}

			if (!toExportConnections.Any())
				return;

			// Defaults to a zip filter and the name "EntryList.zip"; the branches below may
			// replace the filter or name before showing the save panel.
			var fileExtensions = FilterConsts.ZIP_FILTER;
			var fileName = "EntryList.zip";

			switch (connectionExportType)
			{
				case ConnectionExportType.Csv:
					if (!createZipFile)
						fileExtensions = FilterConsts.CSV_FILTER;
					// The save panel's callback overwrites fileName with the chosen path, and the
					// empty check that follows skips the export when no path comes back.
					UIService.ShowSavePanel(fileExtensions, fileName, false, true, s => fileName = s);
					if (!string.IsNullOrEmpty(fileName))
						ImportExportManager.ExportConnectionToCsvFile(engine, toExportConnections, fileName, createZipFile, password, resolveVariables);
					break;
				case ConnectionExportType.Html:
					if (!createZipFile)
					{
						fileName = "EntryList.html";
						// A lone entry gets a file name built from its expanded name with illegal
						// characters trimmed, followed by ".html".
						if (connections.Length == 1)
						{
							fileName = connections.First().GetNameExpanded(engine).TrimIllegalChars("_") + ".html";
						}

						UIService.ShowSavePanel(FilterConsts.HTML_FILTER, fileName, false, true, s => fileName = s);
						if (!string.IsNullOrEmpty(fileName))
						{
							ImportExportManager.ExportConnectionToHtmlFile(engine, toExportConnections, fileName, password, true, true, false);
							// After writing the file, the quoted path is opened in the browser so
							// the user sees the result.
							WebBrowserService.OpenBrowser(fileName.QuoteString());
						}
					}
					else
					{
						UIService.ShowSavePanel(FilterConsts.ZIP_FILTER, fileName, false, true, s => fileName = s);
						if (!string.IsNullOrEmpty(fileName))
							ImportExportManager.ExportConnectionToHtmlZipFile(engine, toExportConnections, fileName, password);
					}

					break;
				// XML export always uses the zip filter, whatever createZipFile says.
				case ConnectionExportType.Xml:
					UIService.ShowSavePanel(FilterConsts.ZIP_FILTER, fileName, false, true, s => fileName = s);
					if (!string.IsNullOrWhiteSpace(fileName))
					{
						ImportExportManager.ExportConnectionToXmlFile(engine, toExportConnections, fileName, password);
					}
					return;
				default:
					return;
			}
		}

		/// <summary>
		/// Export the current connection Rdp
		/// </summary>
		/// <param name="engine"></param>
		/// <param name="source"></param>
		public static void ExportConnectionToRDP(ConnectionEngine engine, IConnectionSource source)
		{
			EngineCurrencyManager.AssertNotNull(ref engine);

			Connection cnx = source.CurrentConnection;

			if (cnx == null)
				return;

			// cnx is replaced by the result of ApplyVariables, so the .rdp file receives the
			// resolved values rather than the raw ones.
			cnx = engine.ApplyVariables(false, false, cnx);

			UIManager.ShowSavePanel(FilterConsts.RDP_FILTER, source.CurrentConnectionWithGroup.GetNameExpanded(engine).ReplaceInvalidChars() + ".rdp",
				(selectedFile) =>
				{
					// A blank or whitespace-only path means the user gave no file, so nothing is
					// written.
					if (String.IsNullOrWhiteSpace(selectedFile))
						return;

					ImportExportManager.ExportToRDPFile(engine, cnx, selectedFile, OpenConnectionMode.Default);
				});
		}

		/// <summary>
		/// This function launch the action previously register
		/// </summary>
		public static void ExecuteActions()
		{
			// Drains the shared action list in FIFO order. Each action is removed under the lock
			// but invoked outside it, so an action can queue further actions without blocking, and
			// the loop keeps going until the list is empty. Null entries are skipped.
			while (true)
			{
				System.Action action;
				lock (actions)
				{
					if (actions.IsNullOrEmpty())
						break;
					action = actions[0];
					actions.RemoveAt(0);
				}

				action?.Invoke();
			}
		}

		/// <summary>
		/// This function execute an asynchronous backup of the engine passed in parameter
		/// </summary>
		/// <param name="engine"></param>
		public static void ExecuteBackupAsync(ConnectionEngine engine)
		{
			EngineCurrencyManager.AssertNotNull(ref engine);

			BackupDescriptor descriptor = BackupManager.GetBackupDescriptor(engine);
			// If the descriptor is not ready, the backup is abandoned without a message.
			if (!descriptor.EnsureReady())
				return;

			// When no backup is configured, the user is told and shown the configuration view, and
			// then the same descriptor is checked again; if it is still unconfigured, nothing
			// runs.
			if (!descriptor.IsConfigured)
			{
				UIManager.ShowMessage(MsgResources.NoBackupNameConfigured);
				ViewBackupConfiguration(engine.DataSource);
				if (!descriptor.IsConfigured)
					return;
			}

			// The backup runs on a thread-pool task that blocks on the forced backup's result and
			// then reports success or failure, so the caller returns at once.
			Task.Run(() =>
			{
				{
					if (BackupManager.BackupForceAsync(engine.DataSource, true).Result)
					{
						UIManager.ShowMessage(MsgResources.BackupCreated);
					}
					else
					{
						UIManager.ShowErrorMessage(MsgResources.BackupFailed);
					}
				}
			});
		}

		/// <summary>
		/// This function executes an action on selected connection defined by the 'RefactoringAction'
		/// (like copy, cut, paste, delete)
		/// </summary>
		/// <param name="engine"></param>
		/// <param name="source"></param>
		/// <param name="refactoringAction"></param>
		/// <param name="targetParent"></param>
		/// <returns></returns>
		public static bool ExecuteRefactoring(ConnectionEngine engine, IConnectionSource source, RefactoringAction refactoringAction, Connection targetParent = null)
		{
			EngineCurrencyManager.AssertNotNull(ref engine);

			// Null action or source returns false before the engine is loaded or anything is
			// changed.
			if (refactoringAction == null || source == null)
				return false;

			// The action gets the engine before running, since Execute and
			// DoExecuteFromDragAndDrop both run after this call.
			refactoringAction.LoadEngine(engine);

			var connectionState = new ConnectionControlStates(engine, source);

			// A parent refactoring with a drop target runs the drag-and-drop path; every other
			// case runs Execute on the current selection. A false result stops here with no saves.
			if (refactoringAction is ParentConnectionRefactoring paternAction && targetParent != null)
			{
				if (!paternAction.DoExecuteFromDragAndDrop(connectionState.CurrentConnections, targetParent))
					return false;
			}
			else
			{
				if (!refactoringAction.Execute(connectionState.CurrentConnections))
					return false;
			}

			var addedConnectionWithEngine = refactoringAction.AddedConnection.Select(c => new { DataSource = engine, Connection = c }).ToArray();
			var deleteConnectionWithEngine = refactoringAction.DeletedConnection.Select(c => new { DataSource = engine, Connection = c }).ToArray();
			var editedConnectionWithEngine = refactoringAction.EditedConnection.Select(c => new { DataSource = engine, Connection = c }).ToArray();
			// Every record carries the same engine, so this yields at most one distinct engine,
			// and none at all when nothing was added, edited or deleted, in which case no batch is
			// opened.
			var datasources = addedConnectionWithEngine.Concat(deleteConnectionWithEngine).Concat(editedConnectionWithEngine).Select(i => i.DataSource).Distinct().ToArray();
			datasources.ForEach(e => {
				e.DataSource.BeginBatch(engine);
			});

			try
			{
				// Changes are persisted in a fixed order: additions, then edits, then deletions.
				foreach (var data in addedConnectionWithEngine)
				{
					Connection con = data.Connection;

					if (con != null)
					{
						//on add refresh the local connection for visual recalculation
						if (con.ParentLegacy != null)
						{
							// A child is removed from its parent and added back so the parent
							// recalculates it, and then the parent is saved with history; a
							// top-level entry is saved by itself.
							var parent = con.ParentLegacy;

							//Remove
							con.ParentLegacy.RemoveChildLegacy(con);

							//Add
							parent.AddChild(con);

							ConnectionManager.SaveConnection(data.DataSource, con.ParentLegacy, saveInHistory: true, storeUpdateLocalTime: true);
						}
						else
						{
							ConnectionManager.SaveConnection(data.DataSource, con, storeUpdateLocalTime: true);
						}
					}
				}

				foreach (var data in editedConnectionWithEngine)
				{
					Connection con = data.Connection;

					if (con != null)
					{
						//on edited refresh the local connection for visual recalculation
						if (con.ParentLegacy != null)
						{
							var parent = con.ParentLegacy;

							//Remove
							con.ParentLegacy.RemoveChildLegacy(con);

							//Add
							parent.AddChild(con);

							ConnectionManager.SaveConnection(data.DataSource, con.ParentLegacy, saveInHistory: true, storeUpdateLocalTime: true);
						}
						else
						{
							ConnectionManager.SaveConnection(data.DataSource, con, storeUpdateLocalTime: true);
						}
					}
				}

				foreach (var data in deleteConnectionWithEngine)
				{
					Connection con = data.Connection;

					if (con != null)
					{
						//on delete, refresh the local parent for visual recalculation
						if (con.ParentLegacy != null)
						{
							// A deleted child is only detached from its parent, and the parent is
							// saved; only a top-level entry goes through DeleteConnection.
							var parent = con.ParentLegacy;

							parent.RemoveChildLegacy(con);

							ConnectionManager.SaveConnection(data.DataSource, parent, saveInHistory: true, storeUpdateLocalTime: true);
						}
						else
						{
							ConnectionManager.DeleteConnection(data.DataSource, con);
						}
					}
				}
			}
			finally
			{
				// The batch is closed and the wait progress hidden even if a save throws, so the
				// data source is not left in batch mode.
				datasources.ForEach(e => {
					e.DataSource.EndBatch(e);
				});


				UIManager.HideWaitProgress();
			}

			UIManager.FrmMain.RefreshView();

			// After the view refreshes, any entries the action asked for are reselected.
			if (refactoringAction.ToSelectConnection.Length > 0)
			{
				source.SelectConnections(refactoringAction.ToSelectConnection);
			}

			return true;
		}

		public static void EditMyPrivilegedAccount(ConnectionEngine engine)
		{
			TemplateManager.EditMyPrivilegedAccount(engine);
		}

		/// <summary>
		/// This function modifies generals settings for one or multiple Connections
		/// </summary>
		/// <param name="engine"></param>
		/// <param name="source"></param>
		public static void EditEntriesGeneralSettings(ConnectionEngine engine, IConnectionSource source)
		{
			// Gathers the entries to edit from the source; the dialog opens only if
			// ValidateBatchEdit accepts them.
			Connection[] connections = PrepareBatchEdit(engine, false, source, false, false);

			var ds = engine.DataSource;

			if (ValidateBatchEdit(engine, connections))
			{
				var win = new BatchEditGeneralSettingsWindow(engine, connections);

				try
				{
					// Only an Ok response (-5) saves. The window edits the entries directly, so
					// each one is saved inside a single batch.
					if (win.Run() == -5)
					{
						ds.BeginBatch(engine);
						try
						{
							foreach (Connection commonConnection in connections)
							{
								ConnectionManager.SaveConnection(ds, commonConnection);
							}
						}
						finally
						{
							ds.EndBatch(engine);
						}
					}
				}
				finally
				{
					// The window is disposed and the view refreshed whether the dialog was
					// accepted or canceled.
					win.Dispose();
					UIManager.FrmMain.RefreshView();
				}
			}
		}
		/// <summary>
		/// This function modifies session settings for one or multiple Connections
		/// </summary>
		/// <param name="engine"></param>
		/// <param name="source"></param>
		public static void EditEntriesSessionTypeSettings(ConnectionEngine engine, IConnectionSource source)
		{
			//not supported
		}
		/// <summary>
		/// This function modifies asset settings for one or multiple Connections
		/// </summary>
		/// <param name="engine"></param>
		/// <param name="source"></param>
		public static void EditEntriesAsset(ConnectionEngine engine, IConnectionSource source)
		{
			//not supported
		}

		/// <summary>
		/// This function modifies user settings for one or multiple Connections
		/// </summary>
		/// <param name="engine"></param>
		/// <param name="source"></param>
		public static void EditEntriesUserSpecificSettings(ConnectionEngine engine, IConnectionSource source)
		{
			// Delegates to the override batch edit in OverrideDefault mode.
			BatchEditConnectionOverride(engine, OverrideMode.OverrideDefault, source);
		}

		/// <summary>
		/// Open link for forgot password
		/// </summary>
		public static void ForgotRDMOPassword()
		{
			TrackingManager.OpenUrl("https://login.daldevel.com");
		}

		/// <summary>
		/// Type checks run in a fixed order and the first match decides the mode; VPN entries use
		/// the VPN-specific lookup on ConnectionTypeManager. An entry that matches none of the
		/// checks falls back to OpenConnectionMode.Default.
		/// </summary>
		public static OpenConnectionMode GetDefaultOpenConnectionMode(Connection currentConnection)
		{
			if (currentConnection.IsContactType())
			{
				return ContactTypeManager.GetDefaultAction(currentConnection);
			}

			if (currentConnection.IsDocumentType())
			{
				return DocumentTypeManager.GetDefaultAction(currentConnection);
			}

			if (currentConnection.IsGroupType())
			{
				return GroupConnectionTypeManager.GetDefaultAction(currentConnection);
			}

			if (currentConnection.IsSessionScriptToolType())
			{
				return SessionToolTypeManager.GetDefaultAction(currentConnection);
			}

			if (currentConnection.IsVPNType())
			{
				return ConnectionTypeManager.GetDefaultVPNAction(currentConnection);
			}
			
			if (currentConnection.IsSyncType())
			{
				return SyncTypeManager.GetDefaultAction(currentConnection);
			}
			
			if (currentConnection.IsDataEntryType())
			{
				return DataEntryConnectionTypeManager.GetDefaultAction(currentConnection);
			}
			
			if (currentConnection.IsCredentialType())
			{
				return CredentialTypeManager.GetDefaultAction(currentConnection);
			}

			if (currentConnection.IsSessionType())
			{
				return ConnectionTypeManager.GetDefaultAction(currentConnection);
			}

			return OpenConnectionMode.Default;
		}
	}
}
