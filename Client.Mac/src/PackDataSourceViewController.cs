/*
 * Runs a pass over the stored connection entries: each is decrypted, deserialized and serialized
 * again, then compared by size and metadata. Results go to a table, and entries that shrank or
 * whose metadata differs can optionally be saved. Button clicks and a context-menu item all go
 * through SplitAndOptimizeDatabase, which disables both buttons, loads the raw diagnostic table
 * and starts a background thread that runs SplitAndOptimizeDatabase2. The worker changes the two
 * table lists, the counters and the progress bar only through WriteRow, WriteLog, setSpaceSaved
 * and ProgressBarRefreshPosition. Each of these queues its work onto the main thread. The nested
 * delegate and data-source classes read those lists to draw the results and log tables.
 */
using System;
using System.Collections.Generic;

using AppKit;
using Foundation;

using Client;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

using Core.Graphics;
using Daldevel.Utils;
using System.Data;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Common;
using System.Threading;

namespace Daldevel.RemoteDesktopManager
{
	public partial class PackDataSourceViewController : BaseViewController
	{
		#region Member

		/// <summary>
		/// Last position posted by ProgressBarRefreshPosition; updateProgressBar shows it in the
		/// processing label.
		/// </summary>
		private int packDataSourcePosition;
		private int packDataSourceMax;
		/// <summary>
		/// Checked before each entry is processed; InitializeProgressBar resets it to false at the
		/// start of every run.
		/// </summary>
		private bool cancelAnalysis;
		/// <summary>
		/// Set by the worker to the row count of the loaded table and shown as the denominator of
		/// the processing label.
		/// </summary>
		private int progressBarMax;
		/// <summary>
		/// Table loaded at the start of each run; FindConnectionRowIndex searches it and the worker
		/// reads it.
		/// </summary>
		private DataTable connections;
		private int optimizedEntriesCount;
		/// <summary>
		/// Sum of the byte differences passed to setSpaceSaved.
		/// </summary>
		private int spaceSavedCount;
		/// <summary>
		/// Sum of the re-serialized lengths, not the original ones, so the percent shown is saved
		/// space relative to the new total.
		/// </summary>
		private int spaceTotalCount;
		/// <summary>
		/// One row per processed entry with four strings: upper-case ID, name, "Yes" or empty for
		/// changed metadata, and the savings message or empty. DelegateListView2 reads them by
		/// index 0 to 3.
		/// </summary>
		private readonly List<List<String>> tvDataSource = new List<List<String>>();
		private readonly List<String> lvDataSourceLog = new List<string>();
		/// <summary>
		/// Clicked results row captured by MenuWillOpen; -1 means no row was clicked.
		/// </summary>
		private int contextualMenuWhichItem = -1;
		private readonly NSButton analyzeButton = new NSButton();
		private readonly NSButton optimizeButton = new NSButton();

		#endregion

		#region Properties

		/// <summary>
		/// Hands the Analyze and Optimize buttons built in Initialize to the dialog host as extra
		/// controls.
		/// </summary>
		public override IEnumerable<NSControl> AdditionalDialogControls
		{
			get { return new[] {this.analyzeButton, this.optimizeButton}; }
		}

		public new PackDataSourceView View
		{
			get { return (PackDataSourceView) base.View; }
		}

		protected BaseConnectionDataSource DataSource
		{
			get { return ConnectionManager.DataSource; }
		}


		#endregion

		#region Constructors

		public PackDataSourceViewController(nint handle) : base(handle)
		{	
		}
		
		[Export("initWithCoder:")]
		public PackDataSourceViewController(NSCoder coder) : base(coder)
		{
		}
		
		public PackDataSourceViewController()
			: base("PackDataSourceView", NSBundle.MainBundle)
		{
		}
		

		#endregion

		#region Methods

		/// <summary>
		/// Connects both table views to their nested delegate and data-source objects, attaches the
		/// context menu, and fills the labels with zero-byte text before any run.
		/// </summary>
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.headerView.Title = UIResources.FrmPackDatabaseResult_WizardTitle;
			this.headerView.Image = ImageResources.RibbonPackDataSourceLarge;

			this.tvElementsLog.Delegate = new DelegateListView(this);
			this.tvElementsLog.DataSource = new DataSourceListView(this);

			this.tvElements.Delegate = new DelegateListView2(this);
			this.tvElements.DataSource = new DataSourceListView2(this);

			this.tvElements.Menu = this.menuTvElement;
			this.menuTvElement.Delegate = new NSMenuDelegateImpl(this);

			// Only the OK button, retitled, stays visible to dismiss the dialog.
			this.DialogHost.CancelButton.Hidden = true;
			this.DialogHost.OKButton.Title = "Close";

			var ofString = " of ";
			// The initial label is filled with placeholder text.
			this.lblProcessing.StringValue = string.Format("{0}{1}{2}{0}", ofString, UIResources.lblOf, ofString);
			this.lblSpaceSaved.StringValue = string.Format("Space saved: {0}{1} {2} {3}", FormatManager.FormatByteToString(0), ofString, UIResources.lblOf, FormatManager.FormatByteToString(0));
		}

		/// <summary>
		/// Configures the two extra buttons and wires their Activated events to the click handlers.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();

			this.analyzeButton.Title = UIResources.butAnalyze;
			this.analyzeButton.BezelStyle = NSBezelStyle.Rounded;
			this.analyzeButton.Bordered = true;
			this.analyzeButton.Font = NSFont.SystemFontOfSize(13);
			this.analyzeButton.SetButtonType(NSButtonType.MomentaryPushIn);
			this.analyzeButton.Activated += this.buttonAnalysis_Click;


			this.optimizeButton.Title = UIResources.butOptimize;
			this.optimizeButton.BezelStyle = NSBezelStyle.Rounded;
			this.optimizeButton.Bordered = true;
			this.optimizeButton.Font = NSFont.SystemFontOfSize(13);
			this.optimizeButton.SetButtonType(NSButtonType.MomentaryPushIn);
			this.optimizeButton.Activated += this.buttonOptimization_Click;
		}

		/// <summary>
		/// Called from the worker thread; the list change and reload are queued together so the
		/// table view never sees a row count that differs from the list.
		/// </summary>
		private void WriteRow(List<string> row)
		{
			BeginInvokeOnMainThread(() =>
			{
				this.tvDataSource.Add(row);
				this.tvElements.ReloadData();
			});
		}

		/// <summary>
		/// Decryption is keyed by the entry's ID column as well as the data source.
		/// </summary>
		private string Decrypt(DataRow row, string text)
		{
			return new BasicSecurityProvider().Decrypt(this.DataSource, (Guid) row["ID"], text);			
		}

		private DataTable GetDiagnosticDataRAW()
		{
			return this.DataSource.GetDiagnosticDataRAW();
		}

		private void WriteLog(string log)
		{
			
			this.BeginInvokeOnMainThread(() =>
			{
				this.lvDataSourceLog.Add(log);
				this.tvElementsLog.ReloadData();
			});
		}


		/// <summary>
		/// Runs on the main thread so the counters and labels change together. A positive amount
		/// counts one more optimized entry, and zero only refreshes the labels.
		/// </summary>
		private void setSpaceSaved(int space)
		{
			BeginInvokeOnMainThread(() =>
			{
				if (space > 0)
				{
					this.optimizedEntriesCount = this.optimizedEntriesCount + 1;
				}
				this.spaceSavedCount = this.spaceSavedCount + space;
				updateProgressBar();
			});
		}

		/// <summary>
		/// Context-menu handler that reprocesses the clicked entry with optimizeDatabase true, so
		/// the entry can be saved.
		/// </summary>
		private void AnalyzeDatabase(object row, EventArgs s)
		{
			if (this.contextualMenuWhichItem != -1)
			{
				this.SplitAndOptimizeDatabase(true, false, this.contextualMenuWhichItem);
			}
		}

		/// <summary>
		/// zip becomes optimizeDatabase and hash becomes forceUpdate. A disabled Analyze button
		/// means a run is in progress, so a second call returns at once.
		/// </summary>
		private void SplitAndOptimizeDatabase(bool zip, bool hash, int whichIndex = -1)
		{
			if (!this.analyzeButton.Enabled)
			{
				return;
			}
			this.SetButtonsEnabled(false);

			// Counters and the log are reset before the new table is loaded.
			this.InitializeProgressBar();
			this.connections = this.GetDiagnosticDataRAW();

			if (this.connections != null)
			{
				// The single-entry path keeps tvDataSource so the clicked index still points at
				// the right row; a full run clears it.
				if (whichIndex != -1)
				{
					// The clicked table row is matched to its DataTable row by entry ID.
					var rowIndex = this.FindConnectionRowIndex(this.tvDataSource[whichIndex][0]);
					if (rowIndex == -1)
					{
						this.WriteLog("Unable to find the selected entry.");
						this.SetButtonsEnabled(true);
						return;
					}
					// The finally block re-enables the buttons on the main thread even when the
					// worker throws.
					Thread t = new Thread(() => { try { this.SplitAndOptimizeDatabase2(this.connections, zip, hash, rowIndex); } finally { this.BeginInvokeOnMainThread(() => this.SetButtonsEnabled(true)); } });
					t.Start();
				}
				else
				{
					this.tvDataSource.Clear();
					Thread t = new Thread(() => { try { this.SplitAndOptimizeDatabase2(this.connections, zip, hash); } finally { this.BeginInvokeOnMainThread(() => this.SetButtonsEnabled(true)); } });
					t.Start();
				}
			}
			else
			{
				this.WriteLog("Unable to connect to the data source.");
				this.SetButtonsEnabled(true);
			}

			// The buttons are re-enabled when the worker finishes.
		}

		private void SetButtonsEnabled(bool enabled)
		{
			this.analyzeButton.Enabled = enabled;
			this.optimizeButton.Enabled = enabled;
		}

		/// <summary>
		/// Returns the DataTable index whose ID equals the given text, or -1. The Guid constructor
		/// ignores case, so the upper-case ID stored in column 0 matches. Malformed text throws.
		/// </summary>
		private int FindConnectionRowIndex(string id)
		{
			var guid = new Guid(id);
			for (var i = 0; i < this.connections.Rows.Count; i++)
			{
				if (this.toGuid(this.connections.Rows[i]["ID"]) == guid)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Processes one row, when whichIndex is given, or every row in order. For each row it
		/// decrypts, reloads and re-serializes the entry, logs the size difference, and saves when
		/// optimizeDatabase is set and the data or metadata changed.
		/// </summary>
		private void SplitAndOptimizeDatabase2(DataTable connectionTable, bool optimizeDatabase, bool forceUpdate, int whichIndex = -1)
		{
			this.progressBarMax = connectionTable.Rows.Count;
			if (whichIndex != -1)
			{
				var list = new List<string>();
				// The single-entry path reuses the full table that was freshly loaded by
				// SplitAndOptimizeDatabase. whichIndex is the DataTable row whose ID matches the
				// clicked table row.
				this.ProgressBarRefreshPosition(whichIndex+1, this.progressBarMax);
				try
				{
					if (this.cancelAnalysis)
					{
						this.WriteLog("Process canceled.");
						return;
					}
					
					var row = connectionTable.Rows[whichIndex];
					var originalEncrypted = row["Data"].ToString();
					var originalMetadata = row["MetaData"].ToString();
					var secGroup = toGuid(row["SecurityGroup"]);
					var originalDecrypted = this.Decrypt(row, originalEncrypted);
					var entry = SerializationManager.LoadObjectFromString<Connection>(originalDecrypted);

					if (entry == null)
					{
						return;
					}

					this.WriteLog("\"" + entry.Name + ", " + entry.ID + "\".");

					var newEncrypted = SerializationManager.SaveObjectToString(entry);
					var newMetadata = RDMOBusinessHelper.GetMetaDataString(entry);
					var newEncryptedChanged = false;
					var newMetadataChanged = false;
					if (originalMetadata != newMetadata)
					{
						newMetadataChanged = true;
					}

					// The re-serialized length is added even when nothing is saved, so the total
					// covers every entry that deserialized.
					this.spaceTotalCount += newEncrypted.Length;

					// A saving is counted only when the new text is strictly shorter and
					// forceUpdate is false. Example: 1000 original and 800 new characters give
					// diff 200, logged as "200 bytes (20%)"; the percent is truncated, so 199
					// gives 19%.
					if ((originalDecrypted == newEncrypted) || (originalDecrypted.Length <= newEncrypted.Length) || forceUpdate)
					{
						list.Add(string.Empty);
						this.setSpaceSaved(0);
					}
					else
					{
						newEncryptedChanged = true;
						var diff = originalDecrypted.Length - newEncrypted.Length;

						var message = string.Format("{0} bytes ({1}%)",
							diff,
							(diff*100/originalDecrypted.Length));
						this.WriteLog(string.Format("Optimized: {0}", message));
						this.setSpaceSaved(diff);
					}

					// The security group read from the row is put back on the entry before it is
					// saved.
					if (optimizeDatabase && (newEncryptedChanged || newMetadataChanged))
					{
						this.WriteLog("Saving optimized entry");
						entry.SecurityGroup = secGroup;
						this.SaveConnection(entry);
					}

				}
				catch (Exception ex)
				{
					Console.WriteLine(ex);
					this.WriteLog(string.Format("Error: {0}", ex.Message));
				}
				this.ProgressBarRefreshPosition(this.progressBarMax, this.progressBarMax);
			}
			else
			{
				// Each iteration sets the bar to the current entry, then to the maximum after the
				// entry is done.
				for (var p = 0; p < this.progressBarMax; p++)
				{
					var list = new List<string>();
					this.ProgressBarRefreshPosition(p + 1, this.progressBarMax);
					try
					{
						if (this.cancelAnalysis)
						{
							this.WriteLog("Process canceled.");
							break;
						}

						var row = connectionTable.Rows[p];
						var originalEncrypted = row["Data"].ToString();
						var originalMetadata = row["MetaData"].ToString();
						var secGroup = toGuid(row["SecurityGroup"]);
						var originalDecrypted = this.Decrypt(row, originalEncrypted);
						var entry = SerializationManager.LoadObjectFromString<Connection>(originalDecrypted);

						if (entry == null)
						{
							// Entries that fail to deserialize are skipped without a result row.
							continue;
						}

						this.WriteLog("\"" + entry.Name + ", " + entry.ID + "\".");

						var newEncrypted = SerializationManager.SaveObjectToString(entry);
						var newMetadata = RDMOBusinessHelper.GetMetaDataString(entry);
						var originalMetadataChanged = string.Empty;
						var newEncryptedChanged = false;
						var newMetadataChanged = false;

						// Column 0 holds the upper-case ID that FindConnectionRowIndex later
						// parses for context-menu runs.
						list.Add(entry.ID.ToString().ToUpperInvariant());
						list.Add(entry.Name);

						if (originalMetadata != newMetadata)
						{
							originalMetadataChanged = "Yes";
							newMetadataChanged = true;
						}

						list.Add(originalMetadataChanged);

						this.spaceTotalCount += newEncrypted.Length;

						if ((originalDecrypted == newEncrypted) || (originalDecrypted.Length <= newEncrypted.Length) || forceUpdate)
						{
							list.Add(string.Empty);
							this.setSpaceSaved(0);
						}
						else
						{
							newEncryptedChanged = true;
							var diff = originalDecrypted.Length - newEncrypted.Length;

							var message = string.Format("{0} bytes ({1}%)",
								diff,
								(diff*100/originalDecrypted.Length));
							this.WriteLog(string.Format("Optimized: {0}", message));
							this.setSpaceSaved(diff);
							list.Add(message);
						}

						// A row is added for every deserialized entry, including entries where
						// nothing changed.
						this.WriteRow(list);

						if (optimizeDatabase && (newEncryptedChanged || newMetadataChanged))
						{
							this.WriteLog("Saving optimized entry");
							entry.SecurityGroup = secGroup;
							this.SaveConnection(entry);
						}

					}
					catch (Exception ex)
					{
						Console.WriteLine(ex);
						this.WriteLog(string.Format("Error: {0}", ex.Message));
					}
					this.ProgressBarRefreshPosition(this.progressBarMax, this.progressBarMax);
					
				}
			}
		}

		/// <summary>
		/// Null gives Guid.Empty, as does DBNull, because its ToString returns an empty string. A
		/// Guid is returned unchanged, and any other text is parsed, which throws when it is not a
		/// valid Guid.
		/// </summary>
		private Guid toGuid(object value)
		{
			if (value == null)
			{
				return Guid.Empty;
			}

			if (value is Guid)
			{
				return (Guid)value;
			}

			var id = value.ToString();
			if (string.IsNullOrEmpty(id))
			{
				return Guid.Empty;
			}

			return new Guid(id);
		}

		/// <summary>
		/// Called on the main thread before the worker starts. The log list is cleared here, but
		/// the log table only redraws on the next WriteLog.
		/// </summary>
		private void InitializeProgressBar()
		{
			this.lvDataSourceLog.Clear();
			this.pbPackDataSource.DoubleValue = 0;
			this.cancelAnalysis = false;
			this.spaceTotalCount = 0;
			this.spaceSavedCount = 0;
			this.optimizedEntriesCount = 0;
			this.progressBarMax = 0;
		}
		/// <summary>
		/// The result of the save is not examined.
		/// </summary>
		private void SaveConnection(Connection entry)
		{
			var saveConnectionResult = this.DataSource.SaveConnection(entry);
		}
		private void UpdateUIProgressBar()
		{
			this.BeginInvokeOnMainThread(this.updateProgressBar);
		}

		/// <summary>
		/// Queued to the main thread; the stored position is what updateProgressBar prints next
		/// time it runs.
		/// </summary>
		private void ProgressBarRefreshPosition(int progress, int max)
		{
			this.BeginInvokeOnMainThread(() =>
			{
				this.pbPackDataSource.MaxValue = (double)max;
				this.pbPackDataSource.DoubleValue = (double)progress;
				this.packDataSourcePosition = progress;
			});
		}

		/// <summary>
		/// Must run on the main thread because it sets label text. Example: 300 saved of 1200 total
		/// shows "(25%)"; with a zero total the percent is left out to avoid dividing by zero.
		/// </summary>
		private void updateProgressBar()
		{
			// The format shows the position, then the max.
			this.lblProcessing.StringValue = string.Format("{0} {1} {2}", this.packDataSourcePosition, UIResources.lblOf, this.progressBarMax);
			this.lblOptimizedEntries.StringValue = this.optimizedEntriesCount.ToString();

			var percent = string.Empty;

			if (this.spaceTotalCount > 0)
			{
				percent = String.Format(" ({0}%)", (this.spaceSavedCount*100/this.spaceTotalCount));
			}

			this.lblSpaceSaved.StringValue = string.Format("Space saved: {0}{1} {2} {3}", FormatManager.FormatByteToString(this.spaceSavedCount), percent, UIResources.lblOf, FormatManager.FormatByteToString(this.spaceTotalCount));
		}



		#endregion

		#region Event

		void buttonAnalysis_Click(object sender, EventArgs e)
		{
			this.SplitAndOptimizeDatabase(false, true);
		}

		void buttonOptimization_Click(object sender, EventArgs e)
		{
			this.SplitAndOptimizeDatabase(true, false);
		}

		#endregion

		#region Nested Types

		/// <summary>
		/// Rebuilds the context menu each time it opens so that its single item refers to the row
		/// that was clicked.
		/// </summary>
		class NSMenuDelegateImpl : NSMenuDelegate
		{
			private readonly PackDataSourceViewController parent;

			public NSMenuDelegateImpl(PackDataSourceViewController parent)
			{
				this.parent = parent;
			}

			public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
			{

			}

			public override void MenuWillOpen(NSMenu menu)
			{
				menu.RemoveAllItems();

				var row = this.parent.tvElements.ClickedRow;
				if (row != -1)
				{
					// The item title includes the string in column 1 of the clicked results row.
					var entryGuid = this.parent.tvDataSource[(int)this.parent.tvElements.ClickedRow][1].ToString();
					// Remembered so that AnalyzeDatabase knows which row the item refers to.
					this.parent.contextualMenuWhichItem = ((int)row);
					menu.AddItem(new NSMenuItem(UIResources.butOptimize + " (" + entryGuid + " )", this.parent.AnalyzeDatabase));
				}

			}
		}

		/// <summary>
		/// Supplies the log table's row count from lvDataSourceLog.
		/// </summary>
		class DataSourceListView : NSTableViewDataSource
		{
			PackDataSourceViewController controller;

			public DataSourceListView(PackDataSourceViewController controller)
			{
				this.controller = controller;
			}

			public override nint GetRowCount(NSTableView tableView)
			{
				return this.controller.lvDataSourceLog.Count;
			}
		}

		/// <summary>
		/// Builds the results-table cells, choosing a tvDataSource column by the table column's
		/// identifier.
		/// </summary>
		class DelegateListView2 : NSTableViewDelegate
		{
			PackDataSourceViewController controller;

			public DelegateListView2(PackDataSourceViewController controller)
			{
				this.controller = controller;
			}

			public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
			{
				var view = tableView.MakeView(tableColumn.Identifier, this) as NSTableCellView;

				// Row 0 is tinted. Other rows get the default color, since cell views are reused.
				if (row == 0)
				{
					view.TextField.TextColor = NSColor.FromRgb(66,134,244);
				}
				else
				{
					view.TextField.TextColor = NSColor.ControlText;
				}
				if (tableColumn.Identifier == "ID")
				{
					view.TextField.StringValue = (NSString)this.controller.tvDataSource[(int)row][0];
				}
				if (tableColumn.Identifier == "colName")
				{
					view.TextField.StringValue = (NSString)this.controller.tvDataSource[(int)row][1];
				}
				if (tableColumn.Identifier == "MetaData")
				{
					view.TextField.StringValue = (NSString)this.controller.tvDataSource[(int)row][2];
				}
				if (tableColumn.Identifier == "colOptDBs")
				{
					view.TextField.StringValue = (NSString)this.controller.tvDataSource[(int)row][3];
				}

				// The context menu is attached to each cell so that right-clicking a cell opens it
				// as well.
				view.Menu = controller.menuTvElement;

				return view;
			}
		}

		/// <summary>
		/// Supplies the results table's row count from tvDataSource.
		/// </summary>
		class DataSourceListView2 : NSTableViewDataSource
		{
			PackDataSourceViewController controller;

			public DataSourceListView2(PackDataSourceViewController controller)
			{
				this.controller = controller;
			}

			public override nint GetRowCount(NSTableView tableView)
			{
				return this.controller.tvDataSource.Count;
			}
		}

		/// <summary>
		/// Builds the log-table cells; only the colDBLog column gets text.
		/// </summary>
		class DelegateListView : NSTableViewDelegate
		{
			PackDataSourceViewController controller;

			public DelegateListView(PackDataSourceViewController controller)
			{
				this.controller = controller;
			}

			public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
			{
				var view = tableView.MakeView(tableColumn.Identifier, this) as NSTableCellView;

				if (tableColumn.Identifier == "colDBLog")
				{
					view.TextField.StringValue = (NSString)this.controller.lvDataSourceLog[(int)row];
				}

				return view;
			}
		}
		#endregion
	}
}
