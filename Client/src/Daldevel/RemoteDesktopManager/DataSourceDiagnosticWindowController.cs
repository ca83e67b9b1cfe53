/*
 * Runs a data-source diagnostic in a macOS window. Analyze stores the engine's data source, the
 * security provider and the given entries, fills the entry-size table at once, then starts a
 * BackgroundWorker. The worker reads raw rows from the data source, or falls back to the in-memory
 * entries when there are none. It then checks decryption and deserialization, duplicate groups,
 * unencrypted rows and group names that no folder entry declares, testing for cancellation between
 * steps. Each check fills a list and pushes it to its NSArrayController through
 * ThreadManager.Invoke; on success SetControlStates turns the list sizes into the bound flags and
 * counts. The nested NSObject types are row models whose key-value notifications feed Cocoa
 * bindings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Window type registered under "DataSourceDiagnosticWindow"; it only forwards the
	/// native-handle and coder constructors to BaseWindow.
	/// </summary>
	[Register("DataSourceDiagnosticWindow")]
	public class DataSourceDiagnosticWindow : BaseWindow
	{
		public DataSourceDiagnosticWindow(ObjCRuntime.NativeHandle handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public DataSourceDiagnosticWindow(NSCoder coder) : base(coder)
		{
		}

		void ReleaseDesignerOutlets()
		{
		}
	}

	[Register("DataSourceDiagnosticWindowController")]
	public partial class DataSourceDiagnosticWindowController : BaseWindowController
	{
		/// <summary>
		/// One worker is reused by every diagnostic run; DoAnalyse polls its CancellationPending
		/// between analysis steps.
		/// </summary>
		readonly BackgroundWorker backgroundWorkerDiagnostic = new BackgroundWorker();
		/// <summary>
		/// Connections read during a run, either deserialized from raw rows or taken from the
		/// in-memory entries; emptied at the start of each background run and read by
		/// AnalyseVirtualFolders.
		/// </summary>
		readonly List<Connection> connectionList = new List<Connection>();
		/// <summary>
		/// Used as a set of folder names: keys are the GroupMain of each MetaInformation entry and
		/// values are empty strings. ContainsKey guards every Add, so a repeated name does not
		/// throw.
		/// </summary>
		readonly Hashtable groupNameList = new Hashtable();
		bool includeRepositoryFilter;
		/// <summary>
		/// Busy flag for bindings; it stays true until a run completes without error or
		/// cancellation.
		/// </summary>
		bool isBackgroundWorker = true;

		Connection[] connections;
		/// <summary>
		/// Raw rows from the data source; when null, the deserialization and encryption checks
		/// produce no rows.
		/// </summary>
		DataTable diagnosticData;

		string duplicateGroupsNb;
		bool isDuplicateGroups;
		bool isShowDeserialization;
		bool isShowEncryption;
		bool isVirtualFolders;
		BaseConnectionDataSource loadedDataSource;
		ISecurityProvider loadedSecurityProvider;
		string sessionDeserializationNb;
		string sessionEncryptionNb;
		string virtualFoldersNb;

		#region Private properties

		List<SessionStatus> deserializationErrorList { get; set; } = new List<SessionStatus>();

		List<SessionGroupDetails> duplicateGroupList { get; set; } = new List<SessionGroupDetails>();

		List<SessionStatus> encryptionErrorList { get; set; } = new List<SessionStatus>();

		List<VirtualFolder> virtualFolderList { get; set; } = new List<VirtualFolder>();

		#endregion

		#region Constructors

		public DataSourceDiagnosticWindowController(ObjCRuntime.NativeHandle handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public DataSourceDiagnosticWindowController(NSCoder coder) : base(coder)
		{
		}

		public DataSourceDiagnosticWindowController(ConnectionEngine engine) : base(engine, "DataSourceDiagnosticWindow")
		{
		}

		#endregion

		#region Members

		#region OutlestAttribute

		/// <summary>
		/// Each exported property wraps the write in WillChangeValue/DidChangeValue so Cocoa
		/// bindings observing the key refresh. The key string must match the Export name, or bound
		/// controls miss the change; the same pattern repeats for every property below.
		/// </summary>
		[Export("duplicateGroupsNb")]
		public string DuplicateGroupsNb
		{
			get => duplicateGroupsNb;
			set
			{
				WillChangeValue("duplicateGroupsNb");
				duplicateGroupsNb = value;
				DidChangeValue("duplicateGroupsNb");
			}
		}

		[Export("isBackgroundWorker")]
		public bool IsBackgroundWorker
		{
			get => isBackgroundWorker;
			set
			{
				WillChangeValue("isBackgroundWorker");
				isBackgroundWorker = value;
				DidChangeValue("isBackgroundWorker");
			}
		}

		[Export("isDuplicateGroups")]
		public bool IsDuplicateGroups
		{
			get => isDuplicateGroups;
			set
			{
				WillChangeValue("isDuplicateGroups");
				isDuplicateGroups = value;
				DidChangeValue("isDuplicateGroups");
			}
		}

		[Export("isShowDeserialization")]
		public bool IsShowDeserialization
		{
			get => isShowDeserialization;
			set
			{
				WillChangeValue("isShowDeserialization");
				isShowDeserialization = value;
				DidChangeValue("isShowDeserialization");
			}
		}

		[Export("isShowEncryption")]
		public bool IsShowEncryption
		{
			get => isShowEncryption;
			set
			{
				WillChangeValue("isShowEncryption");
				isShowEncryption = value;
				DidChangeValue("isShowEncryption");
			}
		}

		[Export("isVirtualFolders")]
		public bool IsVirtualFolders
		{
			get => isVirtualFolders;
			set
			{
				WillChangeValue("isVirtualFolders");
				isVirtualFolders = value;
				DidChangeValue("isVirtualFolders");
			}
		}

		[Export("sessionDeserializationNb")]
		public string SessionDeserializationNb
		{
			get => sessionDeserializationNb;
			set
			{
				WillChangeValue("sessionDeserializationNb");
				sessionDeserializationNb = value;
				DidChangeValue("sessionDeserializationNb");
			}
		}

		[Export("sessionEncryptionNb")]
		public string SessionEncryptionNb
		{
			get => sessionEncryptionNb;
			set
			{
				WillChangeValue("sessionEncryptionNb");
				sessionEncryptionNb = value;
				DidChangeValue("sessionEncryptionNb");
			}
		}

		[Export("virtualFoldersNb")]
		public string VirtualFoldersNb
		{
			get => virtualFoldersNb;
			set
			{
				WillChangeValue("virtualFoldersNb");
				virtualFoldersNb = value;
				DidChangeValue("virtualFoldersNb");
			}
		}

		/// <summary>
		/// Array controllers backing the five result tables; their Content is replaced as a whole
		/// after each analysis.
		/// </summary>
		[Outlet]
		AppKit.NSArrayController acConnections { get; set; }

		[Outlet]
		AppKit.NSArrayController acDuplicateFolders { get; set; }

		[Outlet]
		AppKit.NSArrayController acVirtualFolders { get; set; }

		[Outlet]
		AppKit.NSArrayController acDeserialization { get; set; }

		[Outlet]
		AppKit.NSArrayController acEncryption { get; set; }

		[Outlet]
		Client.HeaderView hvHeaderView { get; set; }

		[Outlet]
		NSTabViewItem tpDeserialization { get; set; }

		[Outlet]
		NSTabViewItem tpEncryption { get; set; }

		[Outlet]
		NSTabView tvDataSourceDiagnostics { get; set; }

		/// <summary>
		/// Disposes each outlet that is set and nulls it, so a later SetControlStates finds the tab
		/// outlets null and returns early.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (hvHeaderView != null)
			{
				hvHeaderView.Dispose();
				hvHeaderView = null;
			}

			if (acConnections != null)
			{
				acConnections.Dispose();
				acConnections = null;
			}

			if (acDuplicateFolders != null)
			{
				acDuplicateFolders.Dispose();
				acDuplicateFolders = null;
			}

			if (acVirtualFolders != null)
			{
				acVirtualFolders.Dispose();
				acVirtualFolders = null;
			}

			if (acDeserialization != null)
			{
				acDeserialization.Dispose();
				acDeserialization = null;
			}

			if (acEncryption != null)
			{
				acEncryption.Dispose();
				acEncryption = null;
			}

			if (tvDataSourceDiagnostics != null)
			{
				tvDataSourceDiagnostics.Dispose();
				tvDataSourceDiagnostics = null;
			}

			if (tpEncryption != null)
			{
				tpEncryption.Dispose();
				tpEncryption = null;
			}

			if (tpDeserialization != null)
			{
				tpDeserialization.Dispose();
				tpDeserialization = null;
			}
		}

		#endregion

		/// <summary>
		/// Typed access to the registered window subclass; the cast throws InvalidCastException if
		/// base.Window is a different window type.
		/// </summary>
		public DataSourceDiagnosticWindow Window => (DataSourceDiagnosticWindow)base.Window;

		/// <summary>
		/// Order matters: LoadEngine runs first, the data source and provider are captured before
		/// any analysis reads them, and AnalyzeEntries fills the size table synchronously. It sets
		/// acConnections.Content without ThreadManager.Invoke, unlike the background checks.
		/// LoadDiagnosticsAsync then starts the slower checks.
		/// </summary>
		public void Analyze(ConnectionEngine engine, ISecurityProvider securityProvider, Connection[] items, bool includeRepositoryFilter)
		{
			this.includeRepositoryFilter = includeRepositoryFilter;

			LoadEngine(engine);

			loadedDataSource = engine.DataSource;
			loadedSecurityProvider = securityProvider;
			connections = items;

			AnalyzeEntries();

			LoadDiagnosticsAsync();
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			hvHeaderView.Image = ImageResources.RibbonDiagnosticLarge;
			hvHeaderView.Title = UIResources.gbDataSourceDiagnostics;

			// Sorts the size table by the numeric "realSize" key, largest first; the "size" key
			// holds formatted text and would sort as strings.
			acConnections.SortDescriptors = new NSObject[] { new NSSortDescriptor("realSize", false) };

		}

		/// <summary>
		/// Restores the state before a run: duplicate count blank, duplicate flag off and busy flag
		/// on.
		/// </summary>
		public void Reset()
		{
			DuplicateGroupsNb = string.Empty;
			IsDuplicateGroups = false;
			IsBackgroundWorker = true;
		}

		/// <summary>
		/// Called on the UI thread from the completion handler. Each flag is true when its list has
		/// items, and each count is blank when its list is empty. For example, three failed rows
		/// give "3 " followed by lblFailed, and two duplicate groups give "2".
		/// </summary>
		public void SetControlStates()
		{
			IsShowDeserialization = deserializationErrorList.Any();
			SessionDeserializationNb = deserializationErrorList.IsEmpty() ? string.Empty : $"{deserializationErrorList.Count} {UIResources.lblFailed}";

			IsDuplicateGroups = duplicateGroupList.Any();
			DuplicateGroupsNb = duplicateGroupList.IsEmpty() ? string.Empty : duplicateGroupList.Count.ToString();

			IsShowEncryption = encryptionErrorList.Any();
			SessionEncryptionNb = encryptionErrorList.IsEmpty() ? string.Empty : $"{encryptionErrorList.Count} {UIResources.lblFailed}";

			IsVirtualFolders = virtualFolderList.Any();
			VirtualFoldersNb = virtualFolderList.IsEmpty() ? string.Empty : virtualFolderList.Count.ToString();

			// The outlets are null before the nib loads or after ReleaseDesignerOutlets; no tab
			// removal is attempted then.
			if (tvDataSourceDiagnostics == null || tpEncryption == null || tpDeserialization == null)
			{
				return;
			}

			// An empty encryption or deserialization result removes its tab page; nothing here
			// puts a removed page back.
			if (!IsShowEncryption)
			{
				tvDataSourceDiagnostics.Remove(tpEncryption);
			}

			if (!IsShowDeserialization)
			{
				tvDataSourceDiagnostics.Remove(tpDeserialization);
			}
		}

		/// <summary>
		/// Decrypts and deserializes every raw row. Rows that throw are recorded as failures
		/// instead of stopping the scan. Rows whose ID cell is null or DBNull are skipped without
		/// being recorded.
		/// </summary>
		void AnalyseDeserialization()
		{
			// Without raw rows, the failure list and its table are left as they were.
			if (diagnosticData == null)
			{
				isShowDeserialization = false;
				return;
			}

			deserializationErrorList.Clear();

			foreach (DataRow dataRow in diagnosticData.Rows)
			{
				try
				{
					// A malformed ID makes ReadGuid throw, which lands in the catch below and is
					// recorded like any other failure.
					Guid? id = ReadGuid(dataRow["ID"]);

					if (!id.HasValue)
					{
						continue;
					}

					string data = dataRow["Data"].ToString();

					// Decrypt receives the data source and row ID along with the stored text; its
					// result is the serialized Connection parsed on the next line.
					string deserializeData = loadedSecurityProvider.Decrypt(loadedDataSource, id.Value, data);

					Connection connection = SerializationManager.LoadObjectFromString<Connection>(deserializeData, false);

					// MetaInformation entries define folders; their GroupMain names are the set
					// AnalyseVirtualFolders checks group names against.
					if (connection.ConnectionType == ConnectionType.MetaInformation)
					{
						if (!groupNameList.ContainsKey(connection.GroupMain))
						{
							groupNameList.Add(connection.GroupMain, string.Empty);
						}
					}

					connectionList.Add(connection);
				}
				catch (Exception ex)
				{
					// The failure row is built from the raw columns because no Connection was
					// produced; the exception is kept alongside its message.
					SessionStatus tempDeserializedError = new SessionStatus
					{
						ConnectionType = (ConnectionType)dataRow["ConnectionType"],
						ID = dataRow["ID"].ToString(),
						Name = dataRow["Name"].ToString(),
						Status = UIResources.lblFailure,
						Error = ex.Message,
						Exception = ex
					};

					deserializationErrorList.Add(tempDeserializedError);
				}
			}

			// This runs on the worker thread, so the array controller is updated through
			// ThreadManager.Invoke.
			ThreadManager.Invoke(() =>
			{
				acDeserialization.Content = NSArray.FromNSObjects(deserializationErrorList.ToArray());
			});
		}

		/// <summary>
		/// Does nothing when the data source cannot remove duplicate folders or the user declines
		/// the confirmation. Otherwise it removes them and reruns the whole diagnostic so the
		/// tables reflect the change.
		/// </summary>
		void RemoveDuplicates(object sender, EventArgs e)
		{
			if (!loadedDataSource.IsDuplicateFolderRemovalSupported)
			{
				return;
			}

			if (!UIManager.ShowConfirmationMessage(MsgResources.ConfirmDeleteDuplicateFolders))
			{
				return;
			}

			loadedDataSource.RemoveDuplicateFolders();

			LoadDiagnosticsAsync();
		}

		/// <summary>
		/// Flags rows stored as plain XML while the provider supports encrypted data; when
		/// SupportEncryptedData is false, no row is flagged. Rows are not decrypted here, so a row
		/// that failed deserialization can also appear.
		/// </summary>
		void AnalyseEncryption(ISecurityProvider securityProvider)
		{
			if (diagnosticData == null)
			{
				IsShowEncryption = false;
				return;
			}

			encryptionErrorList.Clear();

			foreach (DataRow dataRow in diagnosticData.Rows)
			{
				string data = dataRow["Data"].ToString();

				if (securityProvider.SupportEncryptedData && SerializationManager.IsXml(data))
				{
					SessionStatus tempEncryptionError = new SessionStatus()
					{
						ConnectionType = (ConnectionType)dataRow["ConnectionType"],
						ID = dataRow["ID"].ToString(),
						Name = dataRow["Name"].ToString(),
						Status = UIResources.lblUnencrypted
					};

					encryptionErrorList.Add(tempEncryptionError);
				}
			}

			ThreadManager.Invoke(() =>
			{
				acEncryption.Content = NSArray.FromNSObjects(encryptionErrorList.ToArray());
			});
		}

		/// <summary>
		/// Lists every group name of a loaded connection that no MetaInformation entry declares,
		/// with one row per connection and name. A missing folder shared by several connections
		/// therefore appears several times. Example: a connection in "Servers" and "Lab", with only
		/// "Servers" in groupNameList, yields one row for "Lab".
		/// </summary>
		void AnalyseVirtualFolders()
		{
			virtualFolderList.Clear();

			foreach (Connection connection in connectionList)
			{
				foreach (string folderName in connection.Groups)
				{
					if (string.IsNullOrEmpty(folderName))
					{
						continue;
					}

					if (groupNameList.ContainsKey(folderName))
					{
						continue;
					}

					virtualFolderList.Add(new VirtualFolder()
					{
						FolderName = folderName,
						Name = connection.Name,
						ID = connection.ID
					});
				}
			}

			ThreadManager.Invoke(() =>
			{
				acVirtualFolders.Content = NSArray.FromNSObjects(virtualFolderList.ToArray());
			});
		}

		/// <summary>
		/// Builds one size-table row per given entry. Size is the serialized length times two,
		/// counting two bytes per UTF-16 char: a 1,500-character string gives 3000. RtfNote is true
		/// when the description has RTF, or when a Notes data entry holds a text secure note with
		/// non-empty RTF.
		/// </summary>
		void AnalyzeEntries()
		{
			List<EntryAnalysisConnection> entries = new List<EntryAnalysisConnection>();

			foreach (Connection connection in connections)
			{
				EntryAnalysisConnection tempConnection = new EntryAnalysisConnection()
				{
					ID = connection.ID,
					Group = connection.Group,
					Name = connection.Name,
					Size = SerializationManager.SaveObjectToString(connection).Length * 2,
					CustomImage = connection.HasImage,
					RtfNote = !string.IsNullOrEmpty(connection.DescriptionRtf) || (connection.ConnectionType == ConnectionType.DataEntry && connection.DataEntry.HasType(DataEntryConnectionType.Notes) && connection.DataEntry.SecureNoteType == SecureNoteType.Text && !string.IsNullOrEmpty(connection.DataEntry.SecureNoteRtf)),
					SubConnectionCount = connection.ChildrenCount
				};

				entries.Add(tempConnection);
			}

			acConnections.Content = NSArray.FromNSObjects(entries.ToArray());
		}

		/// <summary>
		/// Runs on the worker thread. connectionList is emptied first so a rerun does not keep
		/// connections from the previous run; a false result from DoAnalyse sets Cancel, which
		/// reaches the completion handler as Cancelled.
		/// </summary>
		void Background_LoadDiagnostics(object sender, DoWorkEventArgs e)
		{
			connectionList.Clear();

			if (!DoAnalyse())
			{
				e.Cancel = true;
			}
		}

		/// <summary>
		/// The wait progress is hidden in every case. An exception from DoAnalyse arrives as
		/// e.Error and is shown in a critical alert. A cancelled run leaves the controls as they
		/// are, and only a successful run updates them and clears the busy flag.
		/// </summary>
		void Background_LoadDiagnosticsComplete(object sender, RunWorkerCompletedEventArgs e)
		{
			UIManager.HideWaitProgress();

			if (e.Error != null)
			{
				ThreadManager.Invoke(() =>
				{
					using (NSAlert alert = new NSAlert { AlertStyle = NSAlertStyle.Critical, MessageText = e.Error.Message })
					{
						alert.RunModal();
					}
				});
			}
			else if (!e.Cancelled)
			{
				ThreadManager.Invoke(() =>
				{
					SetControlStates();
					IsBackgroundWorker = false;
				});
			}
		}

		/// <summary>
		/// Deserialization must run before the virtual-folder check because it fills connectionList
		/// and groupNameList. With no raw rows, LoadDiagnosticLite fills both from the in-memory
		/// entries instead. Cancellation is checked after each of the first three steps and returns
		/// false.
		/// </summary>
		bool DoAnalyse()
		{
			diagnosticData = loadedDataSource.GetDiagnosticDataRAW();

			// Build a Connection tree and check deserialization
			if (diagnosticData == null)
			{
				LoadDiagnosticLite(connections);
			}

			AnalyseDeserialization();

			if (backgroundWorkerDiagnostic.CancellationPending)
			{
				return false;
			}

			AnalyseDuplicateGroups();

			if (backgroundWorkerDiagnostic.CancellationPending)
			{
				return false;
			}

			AnalyseEncryption(loadedSecurityProvider);

			if (backgroundWorkerDiagnostic.CancellationPending)
			{
				return false;
			}

			AnalyseVirtualFolders();

			return true;
		}

		/// <summary>
		/// Does the same folder and connection bookkeeping as the deserialization loop, but on
		/// already-loaded connections, with no decryption or parsing step.
		/// </summary>
		void LoadDiagnosticLite(Connection[] connections)
		{
			foreach (Connection connection in connections)
			{
				if (connection.ConnectionType == ConnectionType.MetaInformation)
				{
					if (!groupNameList.ContainsKey(connection.GroupMain))
					{
						groupNameList.Add(connection.GroupMain, string.Empty);
					}
				}

				connectionList.Add(connection);
			}
		}

		void LoadDiagnosticsAsync()
		{
			backgroundWorkerDiagnostic.DoWork += Background_LoadDiagnostics;
			backgroundWorkerDiagnostic.RunWorkerCompleted += Background_LoadDiagnosticsComplete;
			backgroundWorkerDiagnostic.RunWorkerAsync();
		}

		/// <summary>
		/// Returns null for a null reference or DBNull. A value that is not a Guid is parsed from its
		/// string form, and an unparsable value throws FormatException to the caller.
		/// </summary>
		Guid? ReadGuid(object value)
		{
			if (value == null || value is DBNull)
			{
				return null;
			}

			return value is Guid ? (Guid)value : new Guid(value.ToString());
		}

		#endregion

		#region Internal Classes

		/// <summary>
		/// Row model for the size table.
		/// </summary>
		public class EntryAnalysisConnection : NSObject
		{
			bool customImage;
			string group;
			Guid id;
			string name;
			bool rtfNote;
			double size;
			int subConnectionCount;

			[Export("customImage")]
			public bool CustomImage
			{
				get => customImage;
				set
				{
					WillChangeValue("customImage");
					customImage = value;
					DidChangeValue("customImage");
				}
			}

			[Export("group")]
			public string Group
			{
				get => group;
				set
				{
					WillChangeValue("group");
					group = value;
					DidChangeValue("group");
				}
			}

			/// <summary>
			/// Not exported itself; bindings read the string IDString under "id", and this setter
			/// raises "id" so that column refreshes.
			/// </summary>
			public Guid ID
			{
				get => id;
				set
				{
					WillChangeValue("id");
					id = value;
					DidChangeValue("id");
				}
			}

			[Export("id")]
			public string IDString => id.ToString();

			[Export("name")]
			public string Name
			{
				get => name;
				set
				{
					WillChangeValue("name");
					name = value;
					DidChangeValue("name");
				}
			}

			[Export("rtfNote")]
			public bool RtfNote
			{
				get => rtfNote;
				set
				{
					WillChangeValue("rtfNote");
					rtfNote = value;
					DidChangeValue("rtfNote");
				}
			}

			/// <summary>
			/// The numeric value is exported as "realSize" for sorting, while "size" supplies the
			/// formatted text; the setter raises "size" so the formatted column refreshes.
			/// </summary>
			[Export("realSize")]
			public double Size
			{
				get => size;
				set
				{
					WillChangeValue("size");
					size = value;
					DidChangeValue("size");
				}
			}

			/// <summary>
			/// The double is truncated to long before formatting.
			/// </summary>
			[Export("size")]
			public string SizeString => FormatManager.FormatByteToString((long)size);

			[Export("subConnectionCount")]
			public int SubConnectionCount
			{
				get => subConnectionCount;
				set
				{
					WillChangeValue("subConnectionCount");
					subConnectionCount = value;
					DidChangeValue("subConnectionCount");
				}
			}
		}

		/// <summary>
		/// Row model for the duplicate-folder table; all three values are plain strings.
		/// </summary>
		public class SessionGroupDetails : NSObject
		{
			string groupName;
			string id;
			string name;

			[Export("groupName")]
			public string GroupName
			{
				get => groupName;
				set
				{
					WillChangeValue("groupName");
					groupName = value;
					DidChangeValue("groupName");
				}
			}

			[Export("id")]
			public string ID
			{
				get => id;
				set
				{
					WillChangeValue("id");
					id = value;
					DidChangeValue("id");
				}
			}

			[Export("name")]
			public string Name
			{
				get => name;
				set
				{
					WillChangeValue("name");
					name = value;
					DidChangeValue("name");
				}
			}
		}

		/// <summary>
		/// Row model shared by the deserialization and encryption tables; the encryption check
		/// leaves Error and Exception unset.
		/// </summary>
		public class SessionStatus : NSObject
		{
			ConnectionType connectionType;
			string error;
			Exception exception;
			string id;
			string name;
			string status;

			public ConnectionType ConnectionType
			{
				get => connectionType;
				set
				{
					WillChangeValue("connectionType");
					connectionType = value;
					DidChangeValue("connectionType");
				}
			}

			/// <summary>
			/// Exports the enum member name; Enum.GetName returns null for a value with no named
			/// member.
			/// </summary>
			[Export("connectionType")]
			public string ConnectionTypeName => Enum.GetName(typeof(ConnectionType), connectionType);

			[Export("error")]
			public string Error
			{
				get => error;
				set
				{
					WillChangeValue("error");
					error = value;
					DidChangeValue("error");
				}
			}

			/// <summary>
			/// Not exported and raises no notifications; it keeps the caught exception for code
			/// rather than for bindings.
			/// </summary>
			public Exception Exception
			{
				get => exception;
				set => exception = value;
			}

			[Export("id")]
			public string ID
			{
				get => id;
				set
				{
					WillChangeValue("id");
					id = value;
					DidChangeValue("id");
				}
			}

			[Export("name")]
			public string Name
			{
				get => name;
				set
				{
					WillChangeValue("name");
					name = value;
					DidChangeValue("name");
				}
			}
			[Export("status")]
			public string Status
			{
				get => status;
				set
				{
					WillChangeValue("status");
					status = value;
					DidChangeValue("status");
				}
			}
		}

		/// <summary>
		/// Row model for the virtual-folder table, one row per connection and undeclared group
		/// name.
		/// </summary>
		public class VirtualFolder : NSObject
		{
			string folderName;
			Guid id;
			string name;

			[Export("folderName")]
			public string FolderName
			{
				get => folderName;
				set
				{
					WillChangeValue("folderName");
					folderName = value;
					DidChangeValue("folderName");
				}
			}

			/// <summary>
			/// As in EntryAnalysisConnection, the Guid reaches bindings as its string through
			/// IDString under "id".
			/// </summary>
			public Guid ID
			{
				get => id;
				set
				{
					WillChangeValue("id");
					id = value;
					DidChangeValue("id");
				}
			}

			[Export("id")]
			public string IDString => id.ToString();

			[Export("name")]
			public string Name
			{
				get => name;
				set
				{
					WillChangeValue("name");
					name = value;
					DidChangeValue("name");
				}
			}
		}

		#endregion
	}
}
