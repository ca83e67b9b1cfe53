/*
 * Shows an embedded panel that describes a document (name, location, size of the local copy, icon)
 * and opens that copy in an external program. For a writable session whose document is not a
 * reference, the local copy is watched on disk. Each change restarts a one-shot 5-second timer,
 * and when it fires ConnectionManager.UpdateDocument saves the copy back. A final save also runs
 * on Close. AwakeFromNib prepares the document and the launch info that Connect and OpenDocument
 * later use, and Release stops the watcher and timer.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using System;
using System.Timers;
using AppKit;
using System.Diagnostics;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using System.IO;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Client
{
	[Register("EmbeddedDocumentEditorViewController")]
	public partial class EmbeddedDocumentEditorViewController : BaseEmbeddedViewController
    {
		/// <summary>
		/// WatchFile sets this up at most once while it is raising events, and Release turns it
		/// off.
		/// </summary>
		private readonly IFileSystemWatcher _fsWatcher = FileService.CreateFileSystemWatcher();
		/// <summary>
		/// Debounce delay in milliseconds. AwakeFromNib sets AutoReset to false, so each restart
		/// gives one save after 5 seconds of quiet.
		/// </summary>
		private Timer _timer = new Timer(5000d);

		public EmbeddedDocumentEditorViewController(IntPtr handle) : base(handle) { }
		public EmbeddedDocumentEditorViewController(EmbeddedConnectionResult result) : base(result, "EmbeddedDocumentEditorViewController") { }

		[Outlet]
		private HeaderView headerView { get; set; }

		[Action("OpenDocument:")]
		void OpenDocument(NSObject sender)
		{
			// Launches the document again with the start info prepared in AwakeFromNib.
			var result = OpenFile(base.Connection, fileName, _exeProcessInfo, OpenConnectionMode.Force);
		}

		void ReleaseDesignerOutlets()
		{
			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}
		}

		public new EmbeddedDocumentEditorView View
		{
			get { return (EmbeddedDocumentEditorView)base.View; }
		}

		/// <summary>
		/// Each exported property wraps its field in WillChangeValue/DidChangeValue, so bindings in
		/// the view refresh when the property is assigned.
		/// </summary>
		[Export("fileIcon")]
		private NSImage _fileIcon
		{
			get { return fileIcon; }
			set
			{
				WillChangeValue("fileIcon");
				fileIcon = value;
				DidChangeValue("fileIcon");
			}
		}

		[Export("fileName")]
		private string _fileName
		{
			get { return fileName; }
			set
			{
				WillChangeValue("fileName");
				fileName = value;
				DidChangeValue("fileName");
			}
		}

		[Export("filePath")]
		private string _filePath
		{
			get { return filePath; }
			set
			{
				WillChangeValue("filePath");
				filePath = value;
				DidChangeValue("filePath");
			}
		}

		[Export("cachedFilePath")]
		private string _cachedFilePath
		{
			get { return cachedFilePath; }
			set
			{
				WillChangeValue("cachedFilePath");
				cachedFilePath = value;
				DidChangeValue("cachedFilePath");
			}
		}

		[Export("fileSize")]
		private string _fileSize
		{
			get { return fileSize; }
			set
			{
				WillChangeValue("fileSize");
				fileSize = value;
				DidChangeValue("fileSize");
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			_timer.Elapsed += OnDocumentModified;
			_timer.AutoReset = false;

			_fileName = Path.GetFileName(Connection.Document.Filename);

			// PrepareDocument also sets _cachedFilePath, which the size and icon steps below read,
			// so this call must come before them.
			_exeProcessInfo = PrepareDocument(Connection, out fileName);

			// Reference documents show their real path. Other documents show the
			// stored-in-database label.
			if (Connection.Document.DocumentDataMode == DocumentDataMode.Reference)
			{
				_filePath = Connection.Document.Filename;
			}
			else
			{
				_filePath = UIResources.lblStoreInDatabase;
			}

			// The size comes from the local copy. If that copy is missing, a not-available label
			// is shown.
			if(File.Exists(cachedFilePath))
			{
				var fileInfo = new FileInfo(cachedFilePath);
				_fileSize = FormatManager.FormatByteToString(fileInfo.Length, false, true);
			}
			else
			{
				_fileSize = UIResources.lblNotAvailable;
			}
			_fileIcon = NSWorkspace.SharedWorkspace.IconForFile(cachedFilePath);

            headerView.Title = UIResources.lblDocumentEditor;
            headerView.Image = ImageResources.DocumentTextLarge;
        }

        /// <summary>
        /// Returns true once base.Connect succeeds, whatever OpenFile returns.
        /// </summary>
        public override bool Connect()
		{
			if (!base.Connect())
			{
				return false;
			}

			var result = OpenFile(Connection, fileName, _exeProcessInfo, OpenConnectionMode.Force);

			return true;
		}

		/// <summary>
		/// Writable sessions save the local copy once more before closing, so edits made within the
		/// timer's 5 seconds are still written back.
		/// </summary>
		public override void Close()
		{
			if (!Connection.Document.ReadOnly)
			{
				if (((ConnectionResult)ConnectionResult).OpenConnectionMode != OpenConnectionMode.ReadOnly)
				{
					OnDocumentModified();
				}
			}

			base.Close();
		}

		/// <summary>
		/// Teardown runs only after base.Release succeeds. Detaching the handler keeps a pending
		/// timer from saving afterward.
		/// </summary>
		public override bool Release()
		{
			if (!base.Release())
			{
				return false;
			}

			_fsWatcher.EnableRaisingEvents = false;
			_timer.Stop();
			_timer.Elapsed -= OnDocumentModified;
			return true;
		}

		/// <summary>
		/// HTTP paths open in the browser. A null start info returns null. Otherwise the process is
		/// started and a Command result is returned. The process is attached only when a specific
		/// program was configured, not for the "open" launcher.
		/// </summary>
		private static ConnectionResult OpenFile(Connection connection, string fileName, ProcessStartInfo exeProcessInfo, OpenConnectionMode mode)
		{
			if (fileName.IsHttp())
				return WebBrowserService.OpenBrowser(fileName);

			if (exeProcessInfo == null)
				return null;

            var process = Process.Start(exeProcessInfo);

            string defaultApp, fileType;
			NSWorkspace.SharedWorkspace.GetInfo(fileName, out defaultApp, out fileType);
			if (string.IsNullOrEmpty(defaultApp))
			{
                DialogHelper.ShowMessage(MsgResources.UnableToFindDefaultProgramForExtension + fileName, NSAlertStyle.Informational);
			}

            return new ConnectionResult(ConnectionType.Command, connection, mode, exeProcessInfo.FileName == "open" ? null : process);
		}

		/// <summary>
		/// Deletions are ignored. Any other change restarts the timer, so writes at 0 s and 3 s
		/// lead to one save at about 8 s.
		/// </summary>
		private void OnFileModified(object sender, FileSystemEventArgs e)
		{
			if (e.ChangeType.HasFlag(WatcherChangeTypes.Deleted))
				return;
			_timer.Stop();
			_timer.Start();
		}

		private ProcessStartInfo PrepareDocument(Connection connection, out string inputFilePath)
		{
			if (connection == null)
			{
				inputFilePath = string.Empty;
				return null;
			}

			// The copy is prepared read-only if either the document or this session's open mode is
			// read-only.
			inputFilePath = DocumentTypeService.PrepareDocument(connection, Connection.Document.ReadOnly || ((ConnectionResult)ConnectionResult).OpenConnectionMode == OpenConnectionMode.ReadOnly);

			_cachedFilePath = inputFilePath;//PrepareDocument return document path

			// Watching happens only for writable sessions of documents that are not references.
			if (!Connection.Document.ReadOnly)
			{
				if (((ConnectionResult)ConnectionResult).OpenConnectionMode != OpenConnectionMode.ReadOnly)
				{
					if (connection.Document.DocumentDataMode != DocumentDataMode.Reference)
					{
						WatchFile(inputFilePath);
					}
				}
			}

			if (inputFilePath.IsHttp())
			{
				return new ProcessStartInfo(inputFilePath);
			}

			if (String.IsNullOrEmpty(inputFilePath))
				return null;

			if (!File.Exists(Path.GetFullPath(inputFilePath)))
			{
				UIService.ShowErrorMessage(MsgResources.TheFileDoesNotExist);
				return null;
			}

			string prg;
			string args;

			// Without a configured program, macOS "open" gets the file path. Otherwise the
			// configured program runs after its variables are expanded and it is quoted.
			if (String.IsNullOrEmpty(connection.Document.Program))
			{
				prg = "open";
				args = inputFilePath.ExpandVariables().RemoveQuotes();
			}
			else
			{
				prg = connection.Document.Program.ExpandVariables().RemoveQuotes();
				prg = prg.EnsureQuote(false);
				args = inputFilePath.ExpandVariables().RemoveQuotes();
			}

			// A program path starting with ".\" is resolved against the current directory.
			if (prg.StartsWith(@".\"))
			{
			    prg = Path.GetFullPath(prg);
			}

			args = args.EnsureQuote(false);

			var exeProcessInfo = new ProcessStartInfo(prg, args);

			// The default working directory is the program's own folder. Otherwise the configured
			// directory is used, if one is set.
			if (connection.Document.UseDefaultWorkingDirectory)
			{
				var path = Path.GetFullPath(prg.RemoveQuotes());
				if (!string.IsNullOrEmpty(path))
				{
					exeProcessInfo.WorkingDirectory = Path.GetDirectoryName(path).NullToEmpty();
				}
			}
			else
			{
				if (!string.IsNullOrEmpty(connection.Document.WorkingDirectory))
				{
					exeProcessInfo.WorkingDirectory = connection.Document.WorkingDirectory.RemoveQuotes();
				}
			}

            if (connection.Document.RunAsAdministrator)
            {
                BusinessHelper.SetProcessStartInfoForRunAsAdmin(exeProcessInfo);
            }

			exeProcessInfo.UseShellExecute = false;
			return exeProcessInfo;
		}

		/// <summary>
		/// Writes the local copy back to the connection's document. It is skipped when there is no
		/// connection or the document is URL-based.
		/// </summary>
		private void OnDocumentModified()
		{
			var connection = Connection;

			if (connection == null)
			{
				return;
			}

			if (connection.Document.DocumentDataMode == DocumentDataMode.Url)
			{
				return;
			}

			ConnectionManager.UpdateDocument(connection, cachedFilePath);
		}

		/// <summary>
		/// Timer callback. It hands the save to ThreadManager.Invoke instead of running it on the
		/// timer's thread.
		/// </summary>
		private void OnDocumentModified(object sender, ElapsedEventArgs args)
		{
			ThreadManager.Invoke(OnDocumentModified);
		}

		/// <summary>
		/// Watches cachedFilePath, which PrepareDocument sets to the same value as the argument
		/// just before calling.
		/// </summary>
		private void WatchFile(string fileName)
		{
			if (_fsWatcher.EnableRaisingEvents)
				return;

			_fsWatcher.Filter = Path.GetFileName(cachedFilePath);
			_fsWatcher.Path = Path.GetDirectoryName(cachedFilePath);
			_fsWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite;
			// Removing the handler before adding it keeps it from being attached twice on repeated
			// calls.
			_fsWatcher.Changed -= OnFileModified;
			_fsWatcher.Changed += OnFileModified;

			if (_fsWatcher.Path == null)
				return;

			// on Linux if the directory doesn't exist, we recieve an error when enabling raiseEvents.
			_fsWatcher.EnableRaisingEvents = Directory.Exists(_fsWatcher.Path);
		}
	}
}
