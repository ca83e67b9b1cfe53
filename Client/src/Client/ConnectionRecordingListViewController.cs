/*
 * Shows a table of session recording episodes for one connection, or for the root when no
 * connection is given, and lets the user download, play or open the log of each recording.
 * LoadConnectionInControls stores the connection and the root/connection flags, then calls
 * RefreshData, whose results reach BuildTable. BuildTable wraps each entity in an
 * EpisodeEntityModel, applies the search text and fills the acRecordings array controller.
 * TableViewDelegate builds a cell for each column and attaches the row's episode to its buttons,
 * so the click handlers can fetch URLs or bytes from the data source. The exported properties
 * raise key-value change notifications, so Cocoa bindings see every write.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using AppKit;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Server.Models.Shared.Enums;
using Daldevel.Utils;
using Foundation;
using ObjCRuntime;

namespace Client
{
	[Register("ConnectionRecordingListViewController")]
	public partial class ConnectionRecordingListViewController : BaseViewController
	{
		/// <summary>
		/// NSObject wrapper that exposes one episode's fields under KVC keys, which are the same
		/// strings as the table column identifiers, so the array controller and the bindings can
		/// read them.
		/// </summary>
		private class EpisodeEntityModel : NSObject
		{
			public EpisodeEntityModel(SessionRecordingEpisodeEntity entity)
			{
				this.Entity = entity;
			}

			public SessionRecordingEpisodeEntity Entity { get; private set; }

			[Export("createdBy")] public string CreatedBy => this.Entity.CreatedBy;
			/// <summary>
			/// The date is turned into text once, here, and BuildTable's search matches against
			/// this same text.
			/// </summary>
			[Export("date")] public string Date => this.Entity.CreationDate.ToString();
			[Export("folder")] public string Folder => this.Entity.ConnectionGroup;
			[Export("repositoryName")] public string RepositoryName => this.Entity.RepositoryName;
			[Export("sessionName")] public string SessionName => this.Entity.ConnectionName;
		}

		/// <summary>
		/// Registered so the nib can create it. Cells are reused, so the button itself carries the
		/// episode for the row it was last set up for, and the click handlers read it from the
		/// sender.
		/// </summary>
		[Register("TableButton")]
		private class TableButton : NSButton
		{
			public TableButton(NativeHandle handle) : base(handle)
			{
			}

			public TableButton(NSCoder coder) : base(coder)
			{
			}

			public SessionRecordingEpisodeEntity AttachedRecording { get; set; }
		}

		private class TableViewDelegate : NSTableViewDelegate
		{
			private readonly ConnectionRecordingListViewController controller;

			/// <summary>
			/// Only the controller is kept; the handlers reach the engine, connection and parent
			/// through it.
			/// </summary>
			public TableViewDelegate(ConnectionEngine engine, ConnectionRecordingListViewController controller)
			{
				this.controller = controller;
			}

			public override AppKit.NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
			{
				// Passes the data source's current engine on before this.controller.Engine is read
				// by the permission checks below.
				this.controller.PropagateEngineToViewControllers(ConnectionManager.DataSource.Engine);

				NSTableCellView cell = tableView.MakeView(tableColumn.Identifier, this) as NSTableCellView;
				EpisodeEntityModel model = this.controller.acRecordings.ArrangedObjects()[row] as EpisodeEntityModel;
				// From here on, a blank cell is the fallback that is returned when no column
				// branch sets a cell of its own or returns one.
				cell = new NSTableCellView();

				if (model is null)
				{
					return cell;
				}

				if (tableColumn.Identifier == "sessionName")
				{
					cell = tableView.MakeView("sessionName", this) as NSTableCellView;
					(cell.Subviews.First(b => b is NSTextField) as NSTextField).StringValue =
						model.SessionName;
				}

				if (tableColumn.Identifier == "repositoryName")
				{
					cell = tableView.MakeView("repositoryName", this) as NSTableCellView;
					(cell.Subviews.First(b => b is NSTextField) as NSTextField).StringValue = model.RepositoryName;
				}

				if (tableColumn.Identifier == "folder")
				{
					cell = tableView.MakeView("folder", this) as NSTableCellView;
					(cell.Subviews.First(b => b is NSTextField) as NSTextField).StringValue = model.Folder;
				}

				if (tableColumn.Identifier == "date")
				{
					cell = tableView.MakeView("date", this) as NSTableCellView;
					(cell.Subviews.First(b => b is NSTextField) as NSTextField).StringValue = model.Date;
				}

				if (tableColumn.Identifier == "createdBy")
				{
					cell = tableView.MakeView("createdBy", this) as NSTableCellView;
					(cell.Subviews.First(b => b is NSTextField) as NSTextField).StringValue = model.CreatedBy;
				}

				// Download, play and log buttons appear only for an RDMSConnectionDataSource when
				// the user may view recordings. Otherwise the download and log columns show a
				// "localRecording" cell with a success icon, and the play column falls through and
				// returns the blank cell.
				if (tableColumn.Identifier == "download")
				{
					SessionRecordingEpisodeEntity episode = model.Entity;
					if (ConnectionManager.DataSource is RDMSConnectionDataSource &&
					    SessionRecordingManager.CanViewSessionRecordings(this.controller.Engine, this.controller.connection))
					{
						cell = tableView.MakeView("download", this) as NSTableCellView;
						TableButton button = cell.Subviews.First(b => b is TableButton) as TableButton;
						button.Image = Resources.DownloadTemplate;
						button.Bordered = false;
						button.AttachedRecording = episode;
						// Because MakeView reuses cells, the handler is removed before it is
						// added, so each button has exactly one subscription; without this, each
						// reuse would add another handler and one click would run the download
						// several times.
						button.Activated -= downloadButton_Activated;
						button.Activated += downloadButton_Activated;

						return cell;
					}

					cell = tableView.MakeView("localRecording", this) as NSTableCellView;
					cell.ImageView.Image = ImageResources.StatusSuccessSmall;

					return cell;
				}

				if (tableColumn.Identifier == "play")
				{
					SessionRecordingEpisodeEntity episode = model.Entity;
					if (ConnectionManager.DataSource is RDMSConnectionDataSource &&
					    SessionRecordingManager.CanViewSessionRecordings(this.controller.Engine, this.controller.connection))
					{
						cell = tableView.MakeView("play", this) as NSTableCellView;
						TableButton button = cell.Subviews.First(b => b is TableButton) as TableButton;
						button.Image = Resources.RecordTemplate;
						button.AttachedRecording = episode;
						button.Bordered = false;
						button.Activated -= butPlay_Click;
						button.Activated += butPlay_Click;

						return cell;
					}
				}

				if (tableColumn.Identifier == "log")
				{
					SessionRecordingEpisodeEntity episode = model.Entity;
					if (ConnectionManager.DataSource is RDMSConnectionDataSource &&
					    SessionRecordingManager.CanViewSessionRecordings(this.controller.Engine, this.controller.connection))
					{
						cell = tableView.MakeView("log", this) as NSTableCellView;
						TableButton button = cell.Subviews.First(b => b is TableButton) as TableButton;
						button.Image = Resources.LogsTemplate;
						button.AttachedRecording = episode;
						button.Bordered = false;
						button.Activated -= butLog_Click;
						button.Activated += butLog_Click;

						return cell;
					}

					cell = tableView.MakeView("localRecording", this) as NSTableCellView;
					cell.ImageView.Image = ImageResources.StatusSuccessSmall;

					return cell;
				}

				return cell;
			}

			/// <summary>
			/// Opens the parent dashboard's log tab, passing the current date kind and date filter
			/// plus the recording's connection log ID as a string.
			/// </summary>
			private void butLog_Click(object sender, EventArgs e)
			{
				if (!(sender is TableButton button))
				{
					return;
				}

				this.controller.PropagateEngineToViewControllers(ConnectionManager.DataSource.Engine);

				string logID = button.AttachedRecording.ConnectionLogID.ToString();
				this.controller.parent.ShowLogTab(this.controller.selectedDateKind, (DateFilter) this.controller.selectedDateFilter, logID);
			}

			/// <summary>
			/// Builds a web player URL from the gateway's recording URL and opens it in an embedded
			/// player tab. It returns quietly when the data source is not RDMS, the sender or
			/// episode is missing, or the URL is empty.
			/// </summary>
			private void butPlay_Click(object sender, EventArgs e)
			{
				this.controller.PropagateEngineToViewControllers(ConnectionManager.DataSource.Engine);

				if (!(ConnectionManager.DataSource is RDMSConnectionDataSource dataSource))
				{
					return;
				}

				if (!(sender is TableButton button))
				{
					return;
				}

				SessionRecordingEpisodeEntity episode = button.AttachedRecording;
				if (episode == null)
				{
					return;
				}

				// Missing repository and gateway IDs are sent as Guid.Empty.
				Guid repositoryId = episode.RepositoryID ?? Guid.Empty;
				Guid gatewayId = episode.GatewayId ?? Guid.Empty;

				string url = dataSource.DaldevelGateway.GetRecordingUrl(
					episode.ID, dataSource.ID, repositoryId, gatewayId).Item1;

				if (string.IsNullOrEmpty(url))
				{
					return;
				}

				Uri videoUrl = new Uri(url);

				string subStr1 = videoUrl.AbsolutePath;
				int index1 = videoUrl.AbsolutePath.IndexOf("/pull/", StringComparison.InvariantCulture) + "/pull/".Length ;
				string sessionId = subStr1.Substring(index1, subStr1.Length - index1);
				sessionId = sessionId.Substring(0, sessionId.IndexOf('/'));
				subStr1 = videoUrl.Query;
				string param = subStr1.Substring(1, subStr1.Length - 1);
				string baseUrl = videoUrl.AbsolutePath.Substring(0, videoUrl.AbsolutePath.IndexOf("/pull/", StringComparison.InvariantCulture));
				// The port is always written out, even when it is the scheme's default port.
				string webUrl = $"{videoUrl.Scheme}://{videoUrl.Host}:{videoUrl.Port}{baseUrl}/play/index.html?recordingId={episode.ID}&sessionId={sessionId}&{param}";

				EmbeddedRecordPlayerViewController player = new EmbeddedRecordPlayerViewController(this.controller.Engine, episode, webUrl);

				EmbeddedViewManager.Open(this.controller.Engine, this.controller.connection, player, true,
					new OpenConnectionParameter(OpenConnectionMode.AutomaticForce), false,
					ImageResources.RibbonRecordSmall, true);
			}

			/// <summary>
			/// Replaces each character in Path.GetInvalidFileNameChars with "_", one invalid
			/// character at a time, so "Srv/01" becomes "Srv_01". Null or empty input gives
			/// string.Empty.
			/// </summary>
			public string RemoveIllegalPathCharacters(string path)
			{
				if (string.IsNullOrEmpty(path))
				{
					return string.Empty;
				}

				char[] invalidPathChars = Path.GetInvalidFileNameChars();
				return invalidPathChars.Aggregate(path, (current, currentChar) => current.Replace(currentChar.ToString(), "_"));
			}

			/// <summary>
			/// Downloads the row's recording and saves it where the user picks. Offline engines are
			/// refused with a message. Any exception is logged and its message is shown to the
			/// user.
			/// </summary>
			private void downloadButton_Activated(object sender, EventArgs e)
			{
				if (!(sender is TableButton button))
				{
					return;
				}

				if (!(ConnectionManager.DataSource is RDMSConnectionDataSource dataSource))
				{
					return;
				}

				this.controller.PropagateEngineToViewControllers(ConnectionManager.DataSource.Engine);

				if (this.controller.Engine.IsOffline)
				{
					UIService.ShowErrorMessage(MsgResources.RecordingsCannotBeDownloadedWhileInOfflineMode);
					return;
				}

				try
				{
					SessionRecordingEpisodeEntity episode = button.AttachedRecording;

					// When the episode has no connection name, the recording label is used
					// instead. The date is appended and the result is cleaned, so the default file
					// name has no path separators.
					string recordingName = string.IsNullOrEmpty(episode.ConnectionName)
						? UIResources.lblRecording
						: episode.ConnectionName;

					string connectionName = RemoveIllegalPathCharacters(recordingName + "-" + episode.CreationDate);

					string downloadLink;
					RecordingSessionType recordingType;

					// The finally block hides the wait indicator even when GetRecordingUrl throws.
					// The exception then reaches the outer catch.
					try
					{
						UIManager.ShowWaitProgress(MsgResources.DownloadingRecording);
						DaldevelGatewaySubDataSource gatewaySubDataSource = this.controller.Engine.DataSource.DaldevelGateway;
						(downloadLink, recordingType) = gatewaySubDataSource.GetRecordingUrl(episode.ID, this.controller.Engine.DataSource.ID, episode.RepositoryID ?? Guid.Empty, episode.GatewayId ?? Guid.Empty);
					}
					finally
					{
						UIService.HideWaitProgress();
					}

					if (string.IsNullOrEmpty(downloadLink))
					{
						UIService.ShowErrorMessage(MsgResources.RecordingFileNotFound);
						return;
					}

					// PlainText recordings are fetched straight from the link with WebClient. All
					// other types take the byte download path further down.
					if (recordingType == RecordingSessionType.PlainText)
					{
						Uri uri = new Uri(downloadLink);
						string fileName = Path.GetFileName(uri.AbsolutePath);
						string extension = Path.GetExtension(fileName).TrimStart('.');

						// The save panel filter comes from the link's file extension, with the dot
						// removed: "trp" gives the terminal playback filter, "cast" the asciicast
						// filter, and any other extension the WebM video filter.
						string[] filter = extension switch
						{
							TRP_EXTENSION => FilterConsts.TERMINAL_PLAYBACK_TRP_FILTER,
							"cast" => FilterConsts.ASCIICAST_FILTER,
							_ => FilterConsts.VIDEO_FILTER_WEBM
						};


						string recordingFilePath = string.Empty;
						string downloadPreferredPath = OptionManager.Options.DownloadRecordingPath;

						// The callback keeps only a non-empty path. The download runs only if
						// recordingFilePath is set by the time ShowSavePanel returns, so a
						// cancelled panel downloads nothing. The default name here is the raw
						// connection name.
						DialogHelper.ShowSavePanel(filter, button.AttachedRecording.ConnectionName, false, true, (file) =>
						{
							if (!string.IsNullOrEmpty(file))
							{
								recordingFilePath = file;
							}
						}, false, downloadPreferredPath);

						if (!string.IsNullOrEmpty(recordingFilePath))
						{
							try
							{
								UIService.ShowWaitProgress(MsgResources.DownloadingRecording);
								using WebClient webClient = new WebClient();
								webClient.DownloadFile(downloadLink, recordingFilePath);
							}
							finally
							{
								UIService.HideWaitProgress();
							}
						}
						
						// The PlainText branch ends here, whether or not a file was saved.
						return;
					}

					(byte[] content, string extension) record;
					try
					{
						UIService.ShowWaitProgress(MsgResources.DownloadingRecording);
						record = dataSource.DownloadRecording(button.AttachedRecording.ID);
					}
					finally
					{
						UIService.HideWaitProgress();
					}

					// Null content means the recording was not found. An empty array is not
					// treated as not found, and it is still offered for saving.
					if (record.content == null)
					{
						UIService.ShowErrorMessage(MsgResources.RecordingFileNotFound);
						return;
					}

					string defaultName = connectionName;
					// connectionName is cleared and then reused to hold the path the user chose,
					// so an empty value after the panel means the user cancelled.
					connectionName = string.Empty;
					DialogHelper.ShowSavePanel(new[] { record.extension }, defaultName, false, true,(file) =>
					{
						if (!string.IsNullOrEmpty(file))
						{
							connectionName = file;
						}
					}, false, OptionManager.Options.DownloadRecordingPath);
					if (!string.IsNullOrEmpty(connectionName))
					{
						File.WriteAllBytes(connectionName, record.content);
						// A .trp file opens in the built-in player. Any other file is handed to
						// the system "open" command, which uses the default app for that file
						// type.
						if (record.extension == TRP_EXTENSION)
						{
							ActionService.ShowTrpPlayer(controller.Engine, connectionName);
						}
						else
						{
							System.Diagnostics.Process.Start("open", new[] { connectionName });
						}
					}
				}
				catch (Exception ex)
				{
					LogManager.LogSilentError(ex, true);
					UIService.ShowErrorMessage(ex.Message);
				}
			}
		}

		/// <summary>
		/// The extension is stored without a leading dot, because the values it is compared with
		/// have no dot.
		/// </summary>
		private const string TRP_EXTENSION = "trp";
		private readonly DashboardConnectionViewController parent;
		private NSArray availableDateFilter;
		private NSArray availableDateKind;
		private bool canChangeDate;
		private Connection connection;
		private NSDate endDate;
		private bool isConnection;
		private bool isRoot;
		private string searchValue;
		private DateFilter selectedDateFilter;
		private ConnectionLogGridDateKind selectedDateKind;
		/// <summary>
		/// The string form of the episode ID to reselect after a reload. butRefresh_Click sets it
		/// and BuildTable reads it.
		/// </summary>
		private string selectedID;
		private bool showAllVaults;
		private bool showAllVaultsHidden;
		private NSDate startDate;
		/// <summary>
		/// Starts as an empty array, not null, so a binding that reads it before any sort is set
		/// gets a valid value.
		/// </summary>
		private NSSortDescriptor[] sortDescriptors = Array.Empty<NSSortDescriptor>();

		public ConnectionRecordingListViewController(NativeHandle handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ConnectionRecordingListViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Loads the "ConnectionRecordingListView" nib. Only this constructor sets parent, which
		/// butLog_Click uses.
		/// </summary>
		public ConnectionRecordingListViewController(ConnectionEngine engine, DashboardConnectionViewController parent) : base(
			engine, "ConnectionRecordingListView", NSBundle.MainBundle)
		{
			this.parent = parent;
		}

		public ConnectionRecordingListViewController(ConnectionEngine engine) : base(engine,
			"ConnectionRecordingListView", NSBundle.MainBundle)
		{
		}

		public new ConnectionRecordingListView View => (ConnectionRecordingListView) base.View;

		/// <summary>
		/// Built on the first read and cached. The Invalid value is left out, so it is never
		/// offered in the date filter list.
		/// </summary>
		[Export("availableDateFilter")]
		private NSArray AvailableDateFilter
		{
			get
			{
				if (this.availableDateFilter is null)
				{
					this.availableDateFilter = UIHelper.GetEnumValues<DateFilter>(excludeValues: new[] {DateFilter.Invalid});
				}

				return this.availableDateFilter;
			}
		}

		[Export("availableDateKind")]
		private NSArray AvailableDateKind
		{
			// Built once on the first read and reused after that.
			get
			{
				if (this.availableDateKind is null)
				{
					this.availableDateKind = UIHelper.GetEnumValues<ConnectionLogGridDateKind>(new[]
					{
						ConnectionLogGridDateKind.Created, default(ConnectionLogGridDateKind)
					});
				}

				return this.availableDateKind;
			}
		}

		/// <summary>
		/// Each exported setter wraps the write in WillChangeValue and DidChangeValue with its
		/// Export key. Observers and bindings are told about a change only when these key strings
		/// match the exported names.
		/// </summary>
		[Export("canChangeDate")]
		private bool CanChangeDate
		{
			get => this.canChangeDate;
			set
			{
				this.WillChangeValue("canChangeDate");
				this.canChangeDate = value;
				this.DidChangeValue("canChangeDate");
			}
		}

		[Export("endDate")]
		private NSDate EndDate
		{
			get => this.endDate;
			set
			{
				this.WillChangeValue("endDate");
				this.endDate = value;
				this.DidChangeValue("endDate");
			}
		}

		[Export("isConnection")]
		private bool IsConnection
		{
			get => this.isConnection;
			set
			{
				this.WillChangeValue("isConnection");
				this.isConnection = value;
				this.DidChangeValue("isConnection");
			}
		}

		[Export("isRoot")]
		private bool IsRoot
		{
			get => this.isRoot;
			set
			{
				this.WillChangeValue("isRoot");
				this.isRoot = value;
				this.DidChangeValue("isRoot");
			}
		}

		[Export("searchValue")]
		private string SearchValue
		{
			get => this.searchValue;
			set
			{
				this.WillChangeValue("searchValue");
				this.searchValue = value;
				this.DidChangeValue("searchValue");
				// RefreshData runs after the change notification, so every change to the bound
				// search text reloads the list.
				this.RefreshData();
			}
		}

		[Export("selectedDateFilter")]
		private EnumValueModel SelectedDateFilter
		{
			// Write-only: bindings push values in, and the field is read directly elsewhere. A
			// null value, an undefined number such as 999, or Invalid all fall back to AllDates.
			set
			{
				this.WillChangeValue("selectedDateFilter");
				if (value != null && Enum.IsDefined(typeof(DateFilter), value.Value) && value.Value != (int)DateFilter.Invalid)
				{
					this.selectedDateFilter = (DateFilter)value.Value;
				}
				else
				{
					this.selectedDateFilter = DateFilter.AllDates;
				}

				this.DidChangeValue("selectedDateFilter");
			}
		}

		[Export("selectedDateKind")]
		private EnumValueModel SelectedDateKind
		{
			set
			{
				this.WillChangeValue("selectedDateKind");
				if (value != null && Enum.IsDefined(typeof(ConnectionLogGridDateKind), value.Value))
				{
					this.selectedDateKind = (ConnectionLogGridDateKind) value.Value;
				}
				else
				{
					// A null or undefined value falls back to LogDate.
					this.selectedDateKind = ConnectionLogGridDateKind.LogDate;
				}

				this.DidChangeValue("selectedDateKind");
			}
		}

		[Export("showAllVaults")]
		private bool ShowAllVaults
		{
			get => this.showAllVaults;
			set
			{
				this.WillChangeValue("showAllVaults");
				this.showAllVaults = value;
				this.DidChangeValue("showAllVaults");
				// Toggling this reloads the list right away, the same as a search change does.
				this.RefreshData();
			}
		}

		[Export("showAllVaultsHidden")]
		private bool ShowAllVaultsHidden
		{
			get => this.showAllVaultsHidden;
			set
			{
				this.WillChangeValue("showAllVaultsHidden");
				this.showAllVaultsHidden = value;
				this.DidChangeValue("showAllVaultsHidden");
			}
		}

		[Export("sortDescriptors")]
		private NSSortDescriptor[] SortDescriptors
		{
			get => this.sortDescriptors;
			set
			{
				this.WillChangeValue("sortDescriptors");
				this.sortDescriptors = value;
				this.DidChangeValue("sortDescriptors");
			}
		}

		[Export("startDate")]
		private NSDate StartDate
		{
			get => this.startDate;
			set
			{
				this.WillChangeValue("startDate");
				this.startDate = value;
				this.DidChangeValue("startDate");
			}
		}

		/// <summary>
		/// Outlets are only connected after the nib loads, so the delegate is assigned here. The
		/// Initial option makes SelectedDateFilterChanged run once at once, as well as on each
		/// later change.
		/// </summary>
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.ObservingHandler.StartObserving(this, "selectedDateFilter", NSKeyValueObservingOptions.Initial, this.SelectedDateFilterChanged);
			this.tvRecordings.Delegate = new TableViewDelegate(this.Engine, this);
		}

		/// <summary>
		/// First looks up the name by the episode's repository ID. If that gives nothing, it finds
		/// the episode's connection in the engine and uses that connection's repository display
		/// name. It returns an empty string when neither lookup succeeds.
		/// </summary>
		public string GetRepositoryName(SessionRecordingEpisodeEntity episode)
		{
			string repositoryName = this.Engine.Context.GetRepositoryName(episode.RepositoryID);
			if (!string.IsNullOrEmpty(repositoryName))
			{
				return repositoryName;
			}

			Connection connection = this.Engine.Connections.FirstOrDefault(c => c.ID == episode.ConnectionID);
			if (connection is null)
			{
				return string.Empty;
			}

			RepositoryEntity repository = this.Engine.Context.GetRepository(connection?.RepositoryID.ToGuid());
			return repository != null ? repository.DisplayName : string.Empty;
		}

		/// <summary>
		/// A null connection means the root view. For example, null sets IsRoot to true and both
		/// IsConnection and ShowAllVaultsHidden to false; a real connection flips all three.
		/// </summary>
		public void LoadConnectionInControls(Connection connection)
		{
			this.connection = connection;
			this.IsRoot = connection == null;
			this.IsConnection = !this.IsRoot;
			this.ShowAllVaultsHidden = !this.IsRoot;

			this.RefreshData();
		}

		/// <summary>
		/// Null input leaves the current table content as it is.
		/// </summary>
		private void BuildTable(SessionRecordingEpisodeEntity[] entities)
		{
			if (entities is null)
			{
				return;
			}

			NSMutableArray array = new NSMutableArray();
			EpisodeEntityModel selectionToSet = null;

			foreach (SessionRecordingEpisodeEntity entity in entities)
			{
				EpisodeEntityModel model = new EpisodeEntityModel(entity);
				// The ID match is recorded before the search filter runs, so the remembered
				// episode is picked for selection even if the search then drops it from the list.
				if (model.Entity.ID.ToString() == this.selectedID)
				{
					selectionToSet = model;
				}

				// Case-insensitive substring match on the date text only, so the search "ab"
				// matches a date text that contains "AB".
				if (!string.IsNullOrEmpty(this.SearchValue) && !model.Date.ToUpper().Contains(this.SearchValue.ToUpper()))
				{
					continue;
				}

				array.Add(model);
			}

			this.acRecordings.Content = array;

			if (selectionToSet is not null)
			{
				this.acRecordings.SelectedObjects = new NSObject[] {selectionToSet};
			}
		}
		#region Designer bindings

		[Outlet]
		private NSArrayController acRecordings { get; set; }

		[Outlet]
		private NSTableColumn colCreatedBy { get; set; }

		[Outlet]
		private NSTableColumn colFolder { get; set; }

		[Outlet]
		private NSTableColumn colLog { get; set; }

		[Outlet]
		private NSTableColumn colRepositoryName { get; set; }

		[Outlet]
		private NSTableColumn colSessionName { get; set; }

		[Outlet]
		private NSTableView tvRecordings { get; set; }
		
		#endregion

		#region Designer actions

		[Action("butRefresh_Click:")]
		private void butRefresh_Click(NSObject sender)
		{
			// Remembers the first selected episode's ID so BuildTable can select it again after
			// the reload. With no selection, the previous selectedID is kept.
			if (!acRecordings.SelectedObjects.IsNullOrEmpty())
			{
				this.selectedID = (acRecordings.SelectedObjects[0] as EpisodeEntityModel)?.Entity.ID.ToString() ??
				                  string.Empty;
			}

			this.RefreshData();
		}

		#endregion

		/// <summary>
		/// Disposes each designer outlet that is set and clears its reference, so a later call
		/// skips the ones already released.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (this.acRecordings != null)
			{
				this.acRecordings.Dispose();
				this.acRecordings = null;
			}

			if (this.tvRecordings != null)
			{
				this.tvRecordings.Dispose();
				this.tvRecordings = null;
			}

			if (this.colRepositoryName != null)
			{
				this.colRepositoryName.Dispose();
				this.colRepositoryName = null;
			}

			if (this.colSessionName != null)
			{
				this.colSessionName.Dispose();
				this.colSessionName = null;
			}

			if (this.colFolder != null)
			{
				this.colFolder.Dispose();
				this.colFolder = null;
			}

			if (this.colCreatedBy != null)
			{
				this.colCreatedBy.Dispose();
				this.colCreatedBy = null;
			}

			if (this.colLog != null)
			{
				this.colLog.Dispose();
				this.colLog = null;
			}
		}
	}
}
