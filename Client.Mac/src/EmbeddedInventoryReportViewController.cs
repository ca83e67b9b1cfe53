/*
 * Runs and shows an inventory report for one connection on the Mac client: it gathers the system
 * information in the background, renders it as HTML in a web view and a tree, and keeps a history
 * of reports. Setup checks the entry and permissions, Connect optionally pings the host, and then
 * GenerateInventoryReport starts the BackgroundWorker. DoWork picks a source (the local plist, a
 * plist fetched over SSH, or remote WMI commands) and stores a callback in the result.
 * RunWorkerCompleted then runs that callback on the UI thread. The shared _inventoryDict feeds the
 * save, export, compare and save-to-connection actions, and bound properties raise key-value
 * notifications for the nib.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Foundation;
using static Daldevel.RemoteDesktopManager.Kernel;
using WebKit;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Registered under this name so the nib can create the controller and connect its outlets and
	/// actions.
	/// </summary>
	[Register("EmbeddedInventoryReportViewController")]
	public class EmbeddedInventoryReportViewController : BaseEmbeddedViewController
	{
		/// <summary>
		/// Exposed to bindings as reportTree. It is cleared before every HTML render because it is
		/// handed to the HTML builder along with the inventory.
		/// </summary>
		readonly TreeList ReportTree = new TreeList();
		/// <summary>
		/// Does one report run at a time. RunWorkerAsync throws if it is called while a run is
		/// still going.
		/// </summary>
		readonly BackgroundWorker _inventoryWorker = new BackgroundWorker();
		/// <summary>
		/// The inventory that is shown now. It stays null until the first run succeeds, and most
		/// actions do nothing while it is null.
		/// </summary>
		InventorySystemInformation _inventoryDict;

		bool _canCompare;
		bool _generating;
		int _selectedTab = 0;
		bool _canSaveToConnection = true;
		string _host;
		bool _hostBold = false;

		public EmbeddedInventoryReportViewController(IntPtr handle) : base(handle) { }
		
		public EmbeddedInventoryReportViewController(EmbeddedConnectionResult embeddedConnectionResult) : base(embeddedConnectionResult, Resources.UI_ConnectionType_InventoryReport) { }

		[Outlet]
		NSArrayController acHistory { get; set; }

		[Outlet]
		NSLayoutConstraint butSaveToConnectionRight { get; set; }

		[Outlet]
		NSLayoutConstraint butSaveToConnectionWidth { get; set; }

		[Outlet]
		LoadingOverlay loLoadingOverlay { get; set; }

		[Outlet]
		NSOutlineView ovReport { get; set; }

		[Outlet]
		NSSegmentedControl tabControls { get; set; }

		[Outlet]
		NSTreeController tcReport { get; set; }

		[Outlet]
		WebView wvReport { get; set; }

		public EmbeddedInventoryReportView View => (EmbeddedInventoryReportView)base.View;
		
		/// <summary>
		/// Enabled only when exactly two history items are selected, as set in ObserveValue.
		/// </summary>
		[Export("canCompare")]
		public bool CanCompare
		{
			get => _canCompare;
			set
			{
				// The Will/DidChangeValue pair lets nib bindings on this key see the new value.
				// The other bound properties below follow the same pattern.
				WillChangeValue("canCompare");
				_canCompare = value;
				DidChangeValue("canCompare");
			}
		}

		/// <summary>
		/// Hides the base member. The setter also copies the value to the container's IsProcessing
		/// flag so the hosting UI shows that work is under way.
		/// </summary>
		[Export("generating")]
		public new bool Generating
		{
			get => _generating;
			set
			{
				WillChangeValue("generating");
				_generating = value;
				DidChangeValue("generating");
				if (EmbeddedContainer != null)
					EmbeddedContainer.IsProcessing = value;
			}
		}
		
		[Export("reportTree")] TreeList EmbeddedDataViewerReportTree => ReportTree;
		
		[Export("selectedTab")]
		int SelectedTab
		{
			get => _selectedTab;
			set
			{
				WillChangeValue("selectedTab");
				_selectedTab = value;
				DidChangeValue("selectedTab");
			}
		}

		[Export("host")]
		string Host
		{
			get => _host;
			set
			{
				WillChangeValue("host");
				_host = value;
				DidChangeValue("host");
			}
		}

		[Export("hostBold")]
		bool HostBold
		{
			get => _hostBold;
			set
			{
				WillChangeValue("hostBold");
				_hostBold = value;
				DidChangeValue("hostBold");
			}
		}
		
		[Action("butPrintClick:")]
		void butPrintClick(NSObject sender)
		{
			// Prints the frame view that shows the rendered report, with the print panel attached
			// to this view's window.
			DialogHelper.ShowPrintWebViewPanel(wvReport.MainFrame.FrameView, View.Window);
		}

		[Action("butRefreshClick:")]
		void butRefreshClick(NSObject sender)
		{
			// Refreshing always shows the options sheet first, and cancelling it aborts the
			// refresh.
			if (!OpenConnectionOptionsPrompt())
				return;
			
			// OnInventoryRefreshed replaces any existing inventory and does not write history. The
			// first generation in Connect does write history.
			GenerateInventoryReport(OnInventoryRefreshed);
		}
		
		[Action("butSaveClick:")]
		void butSaveClick(NSObject sender)
		{
			if(_inventoryDict == null)
				return;
			
			// Builds a default file name from the computer name. The saved file is the web view's
			// current HTML, not the serialized inventory.
			var tempFileName = string.Format(MsgResources.InventoryReport_XFilterName, _inventoryDict.ComputerName);
			DialogHelper.ShowSavePanel(FilterConsts.HTML_FILTER, tempFileName, true, true, filename =>
			{
				if (filename == null)
					return;

				File.WriteAllText(filename, wvReport.GetDocumentText());
			}, parentWindow: View.Window);
		}

		/// <summary>
		/// Copies inventory facts into the metadata of the parent entry (the one named by
		/// ParentConnectionID) and saves that entry.
		/// </summary>
		[Action("butSaveToConnectionClick:")]
		void butSaveToConnectionClick(NSObject sender)
		{
			var connection = EngineCurrencyManager.DataSourceEngine.FindConnection(Connection.InventoryReport.ParentConnectionID);
			if (connection == null)
				return;

			if (_inventoryDict == null)
				return;
			
			// An empty system object stands in so the Domain, SystemType and Manufacturer reads
			// below do not dereference null.
			if (_inventoryDict.System == null)
				_inventoryDict.System = new RemoteComputerSystem();
			
			connection.MetaInformation.Domain = _inventoryDict.System.Domain;
			connection.MetaInformation.MAC = _inventoryDict.MACAddress;
			// The IP comes from a fresh resolve of the report host, not from the inventory.
			connection.MetaInformation.IP = PingManager.ResolveHostIP(Connection.InventoryReport.Host, true)?.ToString();
			connection.MetaInformation.OS = _inventoryDict.OSName;
			connection.MetaInformation.Architecture = _inventoryDict.System.SystemType;
			
			if (_inventoryDict.Products != null)
			{
				// Softwares is reset only when there are products, so an empty product list leaves
				// the stored value untouched. Each name is followed by CRLF.
				if (_inventoryDict.Products.Any())
				{
					connection.MetaInformation.Softwares = string.Empty;
					foreach (var product in _inventoryDict.Products)
					{
						connection.MetaInformation.Softwares += product.Name + "\r\n";
					}
				}
			}

			if (_inventoryDict.Processors != null)
			{
				if (_inventoryDict.Processors.Any())
				{
					// Only the first processor is recorded, and its core counts go through
					// Convert.ToInt32.
					connection.MetaInformation.Cpu = _inventoryDict.Processors[0].Name;
					connection.MetaInformation.CPUCoreCount = Convert.ToInt32(_inventoryDict.Processors[0].NumberOfCores);
					connection.MetaInformation.LogicalCPUCount = Convert.ToInt32(_inventoryDict.Processors[0].NumberOfLogicalProcessors);
				}
			}

			// The value is divided by 1024 twice before formatting. For example, 16777216 becomes
			// 16 in the lblXGB text.
			if (_inventoryDict.TotalPhysicalMemory > 0)
				connection.MetaInformation.Memory = string.Format(UIResources.lblXGB, _inventoryDict.TotalPhysicalMemory / 1024.0 / 1024.0).ToString(CultureInfo.InvariantCulture);
			
			if (_inventoryDict.LogicalDrives != null)
			{
				// Each drive adds name, type and file system lines plus a free/size line. Drives
				// after the first are preceded by " / ". The sizes are divided by 1024 three times
				// before formatting.
				if (_inventoryDict.LogicalDrives.Any())
				{
					connection.MetaInformation.Drives = string.Empty;
					foreach (var drive in _inventoryDict.LogicalDrives)
					{
						if(!string.IsNullOrEmpty(connection.MetaInformation.Drives))
							connection.MetaInformation.Drives += " / ";
						connection.MetaInformation.Drives += UIResources.lblName + ": " + drive.Name;
						connection.MetaInformation.Drives += "\r\n";
						connection.MetaInformation.Drives += UIResources.lblType + ": " + drive.DriveType;
						connection.MetaInformation.Drives += "\r\n";
						connection.MetaInformation.Drives += UIResources.lblFileSystem + ": " + drive.FileSystem;
						connection.MetaInformation.Drives += "\r\n";
						connection.MetaInformation.Drives += UIResources.lblFreeSpace + ": " + string.Format(UIResources.lblXGB, drive.FreeSpace / 1024 / 1024 / 1024) + " / " + string.Format(UIResources.lblXGB, drive.Size / 1024 / 1024 / 1024);
					}
				}
			}

			connection.MetaInformation.Vendor = _inventoryDict.System.Manufacturer;
			connection.MetaInformation.SerialNumber = _inventoryDict.SerialNumber;

			// Records when the metadata was last loaded from an inventory.
			connection.MetaInformation.LastLoadFromInventoryDate = DateTime.Now;

			ConnectionManager.SaveConnection(ConnectionManager.DataSource, connection, null);
			
			MessageBoxHelper.ShowInformation(string.Format(MsgResources.SuccessfullyFilledOutTheInformationForXEntry, connection.Name));
		}

		[Action("mnuCollapseAllClick:")]
		void mnuCollapseAllClick(NSObject sender)
		{
			ovReport.CollapseAll();
		}

		[Action("mnuCompareClick:")]
		void mnuCompareClick(NSObject sender)
		{
			// A comparison needs exactly two selected history items. This is the same condition
			// that drives CanCompare.
			if(acHistory.SelectedObjects == null || acHistory.SelectedObjects.Length != 2)
				return;

			var firstItem = acHistory.SelectedObjects[0] as AttachmentItemModel;
			var firstInventory = SerializationManager.LoadObjectFromBytes(DataSourceService.DataSource.Attachment.GetDocument(firstItem.AttachmentItem), typeof(InventorySystemInformation)) as InventorySystemInformation;
			var secondItem = acHistory.SelectedObjects[1] as AttachmentItemModel;
			var secondInventory = SerializationManager.LoadObjectFromBytes(DataSourceService.DataSource.Attachment.GetDocument(secondItem.AttachmentItem), typeof(InventorySystemInformation)) as InventorySystemInformation;

			if(firstItem == null || secondItem == null)
				return;
			
			// Diffs the two inventories as serialized text, labels each side with its creation
			// date, styles the result with report.css, and shows it in a sheet.
			var result = DialogHelper.RunSheetForController(new CompareViewController(DiffPlexHelper.GenerateDiffHtml(firstItem.AttachmentItem.CreationDate.ToString(CultureInfo.CurrentCulture), SerializationManager.SaveObjectToString(firstInventory), secondItem.AttachmentItem.CreationDate.ToString(CultureInfo.CurrentCulture), SerializationManager.SaveObjectToString(secondInventory), ManifestManager.GetText("report.css")), UIResources.FrmCompare_Inventory_WizardTitle));
		}

		[Action("mnuExpandAllClick:")]
		void mnuExpandAllClick(NSObject sender)
		{
			ovReport.ExpandAll();
		}

		[Action("mnuLoadInventoryClick:")]
		void mnuLoadInventoryClick(NSObject sender)
		{
			// Loading a saved inventory is possible only once a report is already present. A null
			// result from the loader, such as a cancelled choice, leaves the current report in
			// place.
			if (_inventoryDict == null)
				return;

			var embeddedInventory = InventoryManager.LoadInventorySystemInformation();
			if (embeddedInventory == null)
				return;

			_inventoryDict = embeddedInventory;
			
			ClearReportTree();
			FillWebView(_inventoryDict);
		}
		
		[Action("mnuSaveInventoryClick:")]
		void mnuSaveInventoryClick(NSObject sender)
		{
			if(_inventoryDict == null)
				return;
			
			// Falls back to the connection name when the inventory has no computer name.
			var tempFileName = string.Format(MsgResources.SaveInventoryFilterName, string.IsNullOrWhiteSpace(_inventoryDict.ComputerName) ? Connection.Name : _inventoryDict.ComputerName, FilterConsts.INVENTORY_FILTER);
			DialogHelper.ShowSavePanel(FilterConsts.INVENTORY_FILTER, tempFileName, false, true, filename =>
			{
				if (string.IsNullOrWhiteSpace(filename))
					return;
				
				// Writes the inventory object itself, so it can be read back by
				// mnuLoadInventoryClick.
				SerializationManager.SaveObjectToFile(filename, _inventoryDict);
			}, parentWindow: View.Window);
		}

		/// <summary>
		/// Disposes each outlet and sets it to null. Code that touches an outlet afterwards, such
		/// as the CanSaveToConnection setter, must check for null.
		/// </summary>
		void CleanupOutlets()
		{
			if (acHistory != null)
			{
				acHistory.Dispose();
				acHistory = null;
			}

			if (butSaveToConnectionRight != null)
			{
				butSaveToConnectionRight.Dispose();
				butSaveToConnectionRight = null;
			}

			if (butSaveToConnectionWidth != null)
			{
				butSaveToConnectionWidth.Dispose();
				butSaveToConnectionWidth = null;
			}

			if (ovReport != null)
			{
				ovReport.Dispose();
				ovReport = null;
			}

			if (tabControls != null)
			{
				tabControls.Dispose();
				tabControls = null;
			}

			if (tcReport != null)
			{
				tcReport.Dispose();
				tcReport = null;
			}

			if (wvReport != null)
			{
				wvReport.Dispose();
				wvReport = null;
			}

            if (loLoadingOverlay != null)
            {
                loLoadingOverlay.Dispose();
                loLoadingOverlay = null;
            }
        }

		[Export("canSaveToConnection")]
		bool CanSaveToConnection
		{
			get => _canSaveToConnection;
			set
			{
				WillChangeValue("canSaveToConnection");
				_canSaveToConnection = value;
				DidChangeValue("canSaveToConnection");

				// Setting both constraints to 0 collapses the save-to-connection button. The
				// values 42 and 8 restore its width and right spacing. The check covers calls made
				// before the outlets are loaded or after they are cleaned up.
				if (butSaveToConnectionWidth != null && butSaveToConnectionRight != null)
				{
					butSaveToConnectionWidth.Constant = _canSaveToConnection ? 42 : 0;
					butSaveToConnectionRight.Constant = _canSaveToConnection ? 8 : 0;
				}
			}
		}

		/// <summary>
		/// Writes the rendered report HTML to filePath. It returns false when no document is loaded
		/// or the path has no directory part.
		/// </summary>
		public bool AutoExport(ReportExportType exportType, string filePath)
		{
			if (wvReport.MainFrameDocument == null)
				return false;
			
			// While the page text still contains "loading", it polls up to 100 times with a 100 ms
			// sleep, so about 10 seconds at most. After that it writes whatever text is there.
			if(wvReport.GetDocumentText().ToLowerInvariant().Contains("loading"))
			{
				int sleepCount = 0;
				while (sleepCount < 100 && wvReport.GetDocumentText().ToLowerInvariant().Contains("loading"))
				{
					Kernel.UIService.Sleep(100);
					sleepCount++;
				}
			}

			var directory = Path.GetDirectoryName(filePath);
			if (string.IsNullOrEmpty(directory))
				return false;
			
			// Creates missing folders so a nested export path works.
			if (!Directory.Exists(directory))
				Directory.CreateDirectory(directory);

			File.WriteAllText(filePath, wvReport.GetDocumentText());
			return true;
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// The segment order fixes the tab indices: 0 is the tree, 1 the report and 2 the
			// history.
			tabControls.SetLabel(UIResources.gbTree, 0);
			tabControls.SetLabel(UIResources.gbReport, 1);
			tabControls.SetLabel(UIResources.gbHistory, 2);
			
			loLoadingOverlay.LabelValue = MsgResources.RetrievingSystemInformation;

			// Watches the history selection to update CanCompare. Release removes this observer.
			acHistory.AddObserver(this, "selectedObjects", NSKeyValueObservingOptions.New, IntPtr.Zero);
		}

		public override bool Connect()
		{
			// A per-entry True forces the ping and False skips it. Unset defers to the global
			// option.
			if (Connection.InventoryReport.PingBeforeInventory == TriStateBoolean.True || (Connection.InventoryReport.PingBeforeInventory == TriStateBoolean.Unset && OptionManager.Options.PingBeforeLoadFromInventory))
			{
				var host = Connection.InventoryReport.Host;
				var ip = PingManager.ResolveHostIP(host, false);
				// A host that cannot be resolved, or a failed ping, aborts the connect with a
				// warning before any report is started.
				if (ip != null)
				{
					if (!PingManager.ExecutePing(ip, 2000, 1))
					{
						MessageBoxHelper.ShowWarning(string.Format(MsgResources.UnableToPingHostX, host), owner: View.Window);
						return false;
					}
				}
				else
				{
					var result = MessageBoxHelper.ShowWarning(MsgResources.UnableToResolveHostName, owner: View.Window);
					return false;
				}
			}

			HostBold = true;

			// Starts the background run. Its result arrives in OnInventoryReportGenerated on the
			// UI thread.
			GenerateInventoryReport(OnInventoryReportGenerated);
			return true;
		}

		public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, IntPtr context)
		{
			// Only selection changes on the history controller are handled here. Every other
			// notification goes to the base class.
			if (keyPath == "selectedObjects")
			{
				if (observed == acHistory)
				{
					CanCompare = acHistory.SelectedObjects != null && acHistory.SelectedObjects.Length == 2;
					return;
				}
			}

			base.ObserveValue(keyPath, observed, change, context);
		}

		public override bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
		{
			Connection = connection;
			UpdateTitle(Connection);

			// Saving to the entry needs a parent ID, edit rights on that parent, and the right to
			// view information.
			CanSaveToConnection = !string.IsNullOrEmpty(connection.InventoryReport.ParentConnectionID) && SecurityManager.EnableEdit(EngineCurrencyManager.DataSourceEngine.FindConnection(connection.InventoryReport.ParentConnectionID)) && SecurityManager.CanViewInformations;

			if (!ValidateParentConnection(connection))
				return false;

			// These checks run only before the first inventory exists. A controller that already
			// has data skips the remote-command check and the options prompt.
			if (_inventoryDict == null)
			{
				if (!string.IsNullOrWhiteSpace(Connection.InventoryReport.ParentConnectionID))
				{
					// A non-Mac parent needs remote command support, because the Windows path runs
					// remote commands. Without that support, Setup shows a message and fails.
					if (!OSManager.IsMac(EngineCurrencyManager.DataSourceEngine.FindConnection(Connection.InventoryReport.ParentConnectionID)))
					{
						if (!RemoteCommandManager.SupportsRemoteCommands(Connection))
						{
							Kernel.UIService.ShowMessage(MsgResources.GeneratingInventoryReportsOnlyAvailableInBRAROVANOrWithDaldevelProxy, View.Window.ToIWindow());
							return false;
						}
					}
				}

				if (Connection.InventoryReport.PromptForOptions)
				{
					if (!OpenConnectionOptionsPrompt())
						return false;
				}
			}

			return true;
		}

		public override bool Release()
		{
			// The observer is removed only when the base release succeeds, so a refused release
			// keeps the controller fully wired.
			if (!base.Release())
				return false;
			
			acHistory.RemoveObserver(this, "selectedObjects", IntPtr.Zero);
			return true;
		}

		protected override void Initialize()
		{
			base.Initialize();
			// Hooks the worker once. Initialize must run before GenerateInventoryReport, or runs
			// would have no handlers.
			_inventoryWorker.DoWork += _inventoryWorker_DoWork;
			_inventoryWorker.RunWorkerCompleted += _inventoryWorker_RunWorkerCompleted;
		}

		/// <summary>
		/// A null status counts as success, so sections that were not requested pass. An error
		/// shows a message naming the command and returns false.
		/// </summary>
		bool CheckStatus(RemoteCommandBatchStatus status, string commandName)
		{
			var hasError = status != null && status.Exception != null;
			if (hasError)
				Kernel.UIService.ShowErrorMessage(string.Format(MsgResources.ErrorGettingXInformations, commandName), View.Window.ToIWindow(), false);

			return !hasError;
		}

		InventoryBatchStatus AddInventoryRemoteCommands(RemoteCommandBatchContext batchContext)
		{
			var status = new InventoryBatchStatus();
			// ShowSystemInformations turns on all the hardware, OS and device sections together.
			// The other flags each control one section.
			var parameters = new InventoryBatchParameters
			{
				IncludeBios = Connection.InventoryReport.ShowSystemInformations,
				IncludeCDRom = Connection.InventoryReport.ShowSystemInformations,
				IncludeComputer = Connection.InventoryReport.ShowSystemInformations,
				IncludeMemory = Connection.InventoryReport.ShowSystemInformations,
				IncludeMonitor = Connection.InventoryReport.ShowSystemInformations,
				IncludeMotherBoard = Connection.InventoryReport.ShowSystemInformations,
				IncludeOperatingSystem = Connection.InventoryReport.ShowSystemInformations,
				IncludeProcessor = Connection.InventoryReport.ShowSystemInformations,
				IncludeSound = Connection.InventoryReport.ShowSystemInformations,
				IncludeVideo = Connection.InventoryReport.ShowSystemInformations,
				IncludeLogicalDisk = Connection.InventoryReport.ShowLogicalDrives,
				IncludeNetwork = Connection.InventoryReport.ShowNetworkAdapters,
				IncludeAccount = Connection.InventoryReport.ShowLocalAccounts,
				IncludeProgram = Connection.InventoryReport.ShowProducts,
				IncludeHotFixes = Connection.InventoryReport.ShowWindowsHotFixs,
				IncludeShare = Connection.InventoryReport.ShowShares,
				IncludeDevice = Connection.InventoryReport.ShowSystemInformations,
				IncludePrinters = Connection.InventoryReport.ShowPrinters,
				IncludeStartUp = Connection.InventoryReport.ShowStartUp,
			};
			status.AddRemoteCommands(batchContext, parameters);
			return status;
		}

		void GenerateInventoryReport(Action<InventorySystemInformation> callback)
		{
			_inventoryWorker.RunWorkerAsync(callback);
		}

		/// <summary>
		/// Returns null for null or dynamic entries. Otherwise it returns the parent entry when a
		/// parent ID is set, else the entry itself. History is stored against that result.
		/// </summary>
		Connection GetConnection(Connection connection)
		{
			if (connection == null || connection.IsDynamic)
				return null;

			var result = EngineCurrencyManager.DataSourceEngine.FindConnection(connection.ID, null);
			if (!string.IsNullOrWhiteSpace(Connection.InventoryReport.ParentConnectionID))
				result = EngineCurrencyManager.DataSourceEngine.FindConnection(Connection.InventoryReport.ParentConnectionID);

			return result;
		}

		void _inventoryWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Completion is marshalled to the UI thread. Generating is cleared in finally, so the
			// busy state ends even on errors or when there is no callback.
			Kernel.UIService.Invoke(() =>
			{
				try
				{
					if (e.Error != null)
					{
						Kernel.UIService.Invoke(() => MessageBoxHelper.ShowInformation(MsgResources.UnableToAccessInventoryReport));
						LogManager.LogDebug(e.Error, false, true);
						return;
					}

					// DoWork stores an Action that already captures the inventory, or null. A null
					// Result, as on the cancel path, runs nothing.
					var callback = e.Result as Action;
					callback?.Invoke();
				}
				finally
				{
					Generating = false;
				}
			});
		}

		void _inventoryWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			// Runs on the worker thread. UI state such as Generating is changed only through
			// UIService.Invoke.
			Kernel.UIService.Invoke(() =>
			{
				Generating = true;
			});

			// Without a callback, nothing is gathered and Result stays null.
			var callback = e.Argument as Action<InventorySystemInformation>;
			if (callback == null)
				return;

			var inventory = new InventorySystemInformation();

			var batchContext = new RemoteCommandBatchContext();
			batchContext.ConnectionContext = new ConnectionContext
			{
				Host = Connection.InventoryReport.Host,
				HostUsername = Connection.InventoryReport.UserName,
				HostPassword = Connection.InventoryReport.Password,
				HostDomain = Connection.InventoryReport.Domain,
			};

			if (string.Equals(Connection.InventoryReport.Host, "127.0.0.1"))
			{
				var tempFileName = string.Format("REMDOTMAC{0}", Guid.NewGuid());
				var tempFilePath = FileUtils.Combine(FileManager.TempDirectory, tempFileName);

				var process = new Process
				{
					StartInfo = new ProcessStartInfo("plutil", "-convert xml1 -s no -o " + tempFilePath + " /Library/Preferences/com.apple.SystemProfiler.plist"),
				};
				var started = process.Start();
				process.WaitForExit();
				process.Dispose();

				try
				{
					inventory = InventoryManager.LoadInventoryPList(Connection.InventoryReport, tempFilePath);
				}
				finally
				{
					File.Delete(tempFilePath);
				}
			}
			else
			{
				// With no parent ID and a non-local host, none of the branches below run, and the
				// empty inventory created above is passed to the callback.
				var isMac = false;
				if (!string.IsNullOrWhiteSpace(Connection.InventoryReport.ParentConnectionID))
				{
					var parent = EngineCurrencyManager.DataSourceEngine.FindConnection(Connection.InventoryReport.ParentConnectionID);
					isMac = OSManager.IsMac(parent);

					if (!isMac)
					{
						if (!OSManager.IsWindows(parent))
						{
							// When the parent's OS is neither Mac nor Windows, the user chooses:
							// Yes means Windows, No means macOS, and Cancel closes the view with
							// no callback.
							var ret = Kernel.UIService.ShowYesNoCancelMessage(ImageResources.SessionInventoryReportLarge, MsgResources.TheOSWasNotSpecifiedForTheInventoryReport, UIResources.butWindows, UIResources.lblMacOS, UIResources.butCancel);
							if (ret == DialogResult.Cancel)
							{
								e.Result = null;
								ThreadManager.Invoke(() => EmbeddedViewManager.Close(EmbeddedContainer));
								return;
							}

							isMac = ret == DialogResult.No;
						}
					}
				
					if (isMac)
					{
						var tempFileName = string.Format("REMDOTMAC{0}", Guid.NewGuid());
						var tempFilePath = FileUtils.Combine(FileManager.TempDirectory, tempFileName);

						// The macOS path logs in over SSH, then downloads the plist over SFTP on
						// the same session into a temp file and parses it.
						var connection = new Rebex.Net.Ssh();
						connection.Connect(batchContext.ConnectionContext.Host);
						connection.Login(batchContext.ConnectionContext.HostUsername, batchContext.ConnectionContext.HostPassword);
						var output = connection.RunCommand("plutil -convert xml1 -s no -r -o - /Library/Preferences/com.apple.SystemProfiler.plist");

						var sftp = new Rebex.Net.Sftp();
						sftp.Bind(connection.Session);
						sftp.GetFile(@"Library/Preferences/com.apple.SystemProfiler.plist", tempFilePath);
						
						inventory = InventoryManager.LoadInventoryPList(Connection.InventoryReport, tempFilePath);
					}
					else
					{
						// The Windows path queues one remote command per requested section. The
						// returned status object collects each section's result after execution.
						var status = AddInventoryRemoteCommands(batchContext);
						
						try
						{
							RemoteCommandManager.ExecuteRemoteCommands(Connection, batchContext);
						}
						catch (Exception ex)
						{
							// If execution throws, the user is told, the error is logged, and the
							// callback still runs with null so the caller can react.
							Kernel.UIService.Invoke(() =>
							{
								MessageBoxHelper.ShowInformation(MsgResources.UnableToAccessInventoryReport);
								LogManager.LogDebug(ex, false, true);
							});
							e.Result = new Action(() => callback(null));
							return;
						}

						// The || chain stops at the first failed section, so at most one error
						// message is shown. Any failure discards the whole report by passing null.
						if (!CheckStatus(status.BiosStatus, "Get-WmiObject -Class Win32_BIOS") ||
						    !CheckStatus(status.OperatingSystemStatus, "Get-WmiObject -Class Win32_OperatingSystem") ||
						    !CheckStatus(status.TimeZoneStatus, "Get-WmiObject -Class Win32_TimeZone") ||
						    !CheckStatus(status.ComputerStatus, "Get-WmiObject -Class Win32_ComputerSystem") ||
						    !CheckStatus(status.MotherboardStatus, "Get-WmiObject -Class Win32_BaseBoard") ||
						    !CheckStatus(status.MonitorStatus, "Get-WmiObject -Namespace root\\wmi -Class WMIMonitorID") ||
						    !CheckStatus(status.CDRomStatus, "Get-WmiObject -Class Win32_CDROMDrive") ||
						    !CheckStatus(status.MemoryStatus, "Get-WmiObject -Class Win32_PhysicalMemory") ||
						    !CheckStatus(status.ShareStatus, "Get-WmiObject -Class Win32_Share") ||
						    !CheckStatus(status.StartUpStatus, "Get-WmiObject -Class Win32_StartupCommand") ||
						    !CheckStatus(status.ProcessorStatus, "Get-WmiObject -Class Win32_Processor") ||
						    !CheckStatus(status.NetworkStatus, "Get-WmiObject -Class Win32_NetworkAdapterConfiguration") ||
						    !CheckStatus(status.VideoStatus, "Get-WmiObject -Class Win32_VideoController") ||
						    !CheckStatus(status.ProgramStatus, "Get-WmiObject -Class Win32_Product") ||
						    !CheckStatus(status.LogicalDiskStatus, "Get-WmiObject -Class Win32_LogicalDisk") ||
						    !CheckStatus(status.AccountStatus, "Get-WmiObject -Class Win32_UserAccount | Where-Object { $_.Disabled -eq $False}") ||
						    !CheckStatus(status.HotFixStatus, "Get-WmiObject -Class Win32_QuickFixEngineering") ||
						    !CheckStatus(status.DeviceStatus, "Get-WmiObject -Class Win32_PNPEntity") ||
						    !CheckStatus(status.SoundStatus, "Get-WmiObject -Class Win32_SoundDevice"))
						{
							e.Result = new Action(() => callback(null));
							return;
						}

						// Fills the inventory from the collected statuses, then adds the resolved
						// IP of the host.
						inventory.Fill(status);
						inventory.IPAddress = PingManager.ResolveHostIP(Connection.InventoryReport.Host, true)?.ToString();
					}
				}
			}
			
			e.Result = new Action(() => callback(inventory));
		}

		void ClearReportTree()
		{
			ReportTree.Clear();
		}

		void FillWebView(InventorySystemInformation inventorySystemInformation)
		{
			// The HTML builder receives ReportTree together with the inventory and host text.
			// Callers clear the tree before each call.
			wvReport.MainFrame.LoadHtmlString(InventoryManager.GetSystemInformationHtml(Connection, inventorySystemInformation, _host, Connection.InventoryReport.ShowSystemInformations, ReportTree), null);
		}
		
		/// <summary>
		/// Shows the options sheet. Only on OK does it copy six Show flags back to the connection.
		/// Other flags, such as shares, printers and start-up, keep their values.
		/// </summary>
		bool OpenConnectionOptionsPrompt()
		{
			var controller = new InventoryReportOptionsViewController(Connection);
			var result = DialogHelper.RunSheetForController(controller, View.Window);
			if(result != DialogResult.OK)
				return false;

			Connection.InventoryReport.ShowSystemInformations = controller.InventoryReport.ShowSystemInformations;
			Connection.InventoryReport.ShowLogicalDrives = controller.InventoryReport.ShowLogicalDrives;
			Connection.InventoryReport.ShowNetworkAdapters = controller.InventoryReport.ShowNetworkAdapters;
			Connection.InventoryReport.ShowLocalAccounts = controller.InventoryReport.ShowLocalAccounts;
			Connection.InventoryReport.ShowProducts = controller.InventoryReport.ShowProducts;
			Connection.InventoryReport.ShowWindowsHotFixs = controller.InventoryReport.ShowWindowsHotFixs;

			return true;
		}

		void SaveHistory(InventorySystemInformation inventorySystemInformation)
		{
			if(inventorySystemInformation == null)
				return;
			
			var connection = GetConnection(Connection);
			if (connection == null)
				return;
			
			// Writes a history entry only when there is no previous inventory or when the
			// serialized text differs from the last one. Unchanged runs add nothing.
			var lastInventory = InventoryHistoryManager.GetLastInventory(connection);
			var lastInventoryDict = SerializationManager.LoadObjectFromBytes(DataSourceService.DataSource.Attachment.GetDocument(lastInventory), typeof(InventorySystemInformation)) as InventorySystemInformation;
			
			if (lastInventoryDict == null)
			{
				InventoryHistoryManager.SaveHistory(connection, inventorySystemInformation);
				return;
			}
			
			if (InventoryManager.InventoryIsEqual(SerializationManager.SaveObjectToString(inventorySystemInformation), SerializationManager.SaveObjectToString(lastInventoryDict)))
				return;
			
			InventoryHistoryManager.SaveHistory(connection, inventorySystemInformation);
		}

		/// <summary>
		/// A report of an entry needs that entry in the data source; a report of no entry (My inventory) has none to find.
		/// </summary>
		static bool ValidateParentConnection(Connection connection) =>
			string.IsNullOrWhiteSpace(connection.InventoryReport.ParentConnectionID) || EngineCurrencyManager.DataSourceEngine.FindConnection(connection.InventoryReport.ParentConnectionID) != null;

		/// <summary>
		/// Sets the window text from the entry name and the bound host caption from the report
		/// host.
		/// </summary>
		void UpdateTitle(Connection connection)
		{
			Text = connection.Name;
			Host = string.Format(MsgResources.InventoryInformationOfX, Connection.InventoryReport.Host);
		}

		void OnInventoryRefreshed(InventorySystemInformation inventorySystemInformation)
		{
			// A failed refresh leaves the existing report and _inventoryDict unchanged.
			if (inventorySystemInformation == null)
			{
				MessageBoxHelper.ShowWarning(MsgResources.ErrorRefreshingInventory);
				return;
			}

			_inventoryDict = inventorySystemInformation;
			ClearReportTree();
			FillWebView(_inventoryDict);
		}

		void OnInventoryReportGenerated(InventorySystemInformation inventorySystemInformation)
		{
			// Only the first result is adopted. A null result at that point closes the view,
			// because there is nothing to show.
			if (_inventoryDict == null)
			{
				_inventoryDict = inventorySystemInformation;
				if (_inventoryDict == null)
				{
					EmbeddedViewManager.Close(EmbeddedContainer);
					return;
				}

				if (_inventoryDict.Products != null)
				{
					// Products are sorted by name before history is saved, so the same software
					// set in a different order compares as equal to the last saved inventory.
					if (_inventoryDict.Products.Any())
						_inventoryDict.Products = _inventoryDict.Products.OrderBy(product => product.Name).ToArray();
				}

				SaveHistory(_inventoryDict);
			}

			ClearReportTree();
			FillWebView(_inventoryDict);
		}
	}
}
