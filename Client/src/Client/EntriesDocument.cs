/*
 * Imports or links an opened entries file once the main window is ready. A background worker polls
 * a readiness flag, then work is passed to Kernel.UIService.Invoke, which imports the file,
 * refreshes the main view and closes the document.
 */
using System;
using System.Threading;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Managers;
using System.IO;
using System.ComponentModel;

namespace Client
{
	[Register("EntriesDocument")]
	public class EntriesDocument : NSDocument
	{
		#region Variables
		private string filename;
		private BackgroundWorker worker;
		#endregion Variables

		#region Constructor

		public EntriesDocument(IntPtr handle) : base (handle)
		{
		}

		#endregion Constructor

		public override string WindowNibName
		{
			get
			{
				return null;
			}
		}

		public override void MakeWindowControllers()
		{
			worker = new BackgroundWorker();
			worker.DoWork += delegate
			{
				// Polls every 100 ms on the worker thread with no time limit, so completion waits
				// until MainFormReady is set.
				while (!UIManager.MainFormReady)
				{
					Thread.Sleep(100);
				}
			};
			worker.RunWorkerCompleted += delegate (object sender, RunWorkerCompletedEventArgs e)
			{
				Kernel.UIService.Invoke(new Action(() =>
				{
					Kernel.ImportExportService.ImportOrLinkFiles(new[] { this.filename }, true, string.Empty);

					if (UIManager.FrmMain != null)
					{
						UIManager.FrmMain.RefreshView(true);
					}

					// Closing here, after the import and refresh, ends the document without it
					// ever showing a window.
					this.Close();
				}));
			};
			worker.RunWorkerAsync();
		}

		public override bool ReadFromUrl(NSUrl url, string typeName, out NSError outError)
		{
			if (url != null)
			{
				this.filename = url.Path;
				if (File.Exists(this.filename))
				{
					outError = null;
					return true;
				}
			}

			outError = NSError.FromDomain(NSError.OsStatusErrorDomain, -4);
			return false;
		}
	
	}
}
