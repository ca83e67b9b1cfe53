/*
 * Handles files opened through the macOS document system. Each document class accepts a URL only
 * if it names an existing file and keeps its path. Neither opens a window: each does its work in
 * MakeWindowControllers and then closes. DataSourceDocument imports data sources into the saved
 * options. EntriesDocument waits on a background worker until the main form is ready, then imports
 * or links the file on the UI thread. DocumentController reports zero recent documents.
 */
using System;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.Utils;
using System.IO;
using System.ComponentModel;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("DataSourceDocument")]
	public class DataSourceDocument : NSDocument
	{
		#region Members

		string _path;

		#endregion

		#region Properties

		public DataSourceDocument (IntPtr handle) : base (handle)
		{

		}

		public override string WindowNibName {
			get {
				return null;
			}
		}

		#endregion

		#region Methods

		public override void MakeWindowControllers ()
		{
			// _path was stored by ReadFromUrl, which the document system calls before this method.
			var list = Kernel.ImportExportService.ImportDataSource(_path);
			if(!list.IsNullOrEmpty())
			{
				var previousDataSource = list[0];
				foreach (var item in list)
				{
					// Each imported data source gets a fresh ID and loses its default flag, so it
					// cannot clash with an existing ID or take over as default.
					item.ID = Guid.NewGuid();
					item.IsDefault = false;
				}
				OptionManager.Options.DataSourceList.AddRange(list);
				OptionManager.SaveOptions(false);
				((IMainForm)Program.MainForm).RefreshDataSources();

				// True when the first imported item is non-null and its new ID differs from the
				// current data source's ID.
				var setDataSource = previousDataSource != null && ConnectionManager.DataSource.ID != previousDataSource.ID;

				// DisableDataSourceChanged holds setDataSource only while the refresh runs; the
				// finally block clears it even if the refresh throws.
				Kernel.DataSourceService.DisableDataSourceChanged = setDataSource;
				try
				{
					((IMainForm)Program.MainForm).RefreshDataSources();
				}
				finally
				{
					Kernel.DataSourceService.DisableDataSourceChanged = false;	
				}

				if (setDataSource)
				{
					ConnectionManager.DataSource = previousDataSource;
				}
			}

            // Closes whether or not anything was imported; this document never shows a window.
            Close();
		}

		public override bool ReadFromUrl (NSUrl url, string typeName, out NSError outError)
		{
			if (url != null)
			{
				_path = url.Path;
				if(File.Exists(_path))
				{
					outError = null;
					return true;
				}
			}
			// Reached when the URL is null or the file does not exist; reports failure with error
			// -4 in the OSStatus domain.
			outError = NSError.FromDomain(NSError.OsStatusErrorDomain, -4);

			return false;
		}

		#endregion

	}

	[Register ("EntriesDocument")]
	public class EntriesDocument : NSDocument
	{
		#region Members

		BackgroundWorker _worker;
		string _path;

		#endregion

		#region Properties

		public EntriesDocument(IntPtr handle) : base(handle)
		{

		}

		public override string WindowNibName
		{
			get { 
				return null;
			}
		}

		#endregion

		#region Methods

		public override void MakeWindowControllers()
		{
            _worker = new BackgroundWorker();
            _worker.DoWork += (sender, e) =>
            {
                // Polls every 100 ms on the worker thread, so the wait for the main form does not
                // block the UI thread.
                while (!Program.MainFormReady)
                {
                    System.Threading.Thread.Sleep(100);
                }
            };
            _worker.RunWorkerCompleted += WorkerRunWorkerCompleted;
            _worker.RunWorkerAsync();
		}

        private void WorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs _)
        {
            // The import, the view refresh and Close run through Kernel.UIService.Invoke.
            Kernel.UIService.Invoke(() =>
            {
                Kernel.ImportExportService.ImportOrLinkFiles(new[] { _path }, true, string.Empty);
                if (Program.MainForm != null)
                {
                    ((IConnectionSource)Program.MainForm).RefreshView(true);
                }
                Close();
            });
        }

        public override bool ReadFromUrl(NSUrl url, string typeName, out NSError outError)
		{
			if (url != null)
			{
				_path = url.Path;
				if (File.Exists(_path))
				{
					outError = null;
					return true;
				}
			}
			outError = NSError.FromDomain(NSError.OsStatusErrorDomain, -4);

			return false;
		}

		#endregion

	}

	[Register ("DocumentController")]
	public class DocumentController : NSDocumentController
	{
		public DocumentController () : base()
		{
		}

		public override nint MaximumRecentDocumentCount {
			get {
				return 0;
			}
		}
	}
}
