/*
 * Drives a dialog that runs diagnostics on the data source's offline cache and shows what they
 * report. The analyse and delete buttons hand the Log method to the offline engine or to the
 * action manager, which report through it one line at a time. Log appends each line to Output,
 * whose setter raises key-value change notices under "output" so that bound controls refresh.
 * Clear empties Output. AwakeFromNib fills in the header and, when there is a dialog host, turns
 * its buttons into a single Close button.
 */
using AppKit;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using System;
using Client;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register("DiagnoseMCDFOfflineCacheViewController")]
	public partial class DiagnoseMCDFOfflineCacheViewController : BaseViewController
	{
		private HeaderView _hvHeader;
		private NSScrollView _svOutput;
		private string _output;
		private BaseConnectionDataSource _dataSource;

		public DiagnoseMCDFOfflineCacheViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public DiagnoseMCDFOfflineCacheViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Loads the interface of the same name from the main bundle.
		/// </summary>
		public DiagnoseMCDFOfflineCacheViewController() : base("DiagnoseMCDFOfflineCacheViewController", NSBundle.MainBundle)
		{
		}

		#region Outlets

		[Outlet]
		private HeaderView hvHeader
		{
			get { return _hvHeader; }
			set { _hvHeader = value; }
		}

		[Outlet]
		private NSScrollView svOutput
		{
			get { return _svOutput; }
			set { _svOutput = value; }
		}

		#endregion

		#region Actions

		[Action("butAnalyseClick:")]
		private void butAnalyseClick(NSObject sender)
		{
			// DataSource must be set before this button is clicked; the results arrive through
			// Log.
			DataSource.OfflineEngine.PerformCacheAnalysis(Log);
		}

		[Action("butClearOutputClick:")]
		private void butClearOutputClick(NSObject sender)
		{
			Output = string.Empty;
		}

		[Action("butDeleteClick:")]
		private void butDeleteClick(NSObject sender)
		{
			// The prompt names the cache file taken from the offline engine, and nothing is
			// deleted if the user declines.
			bool confirm = AppKitMessageBox.Confirm(
				string.Format(MsgResources.AreYouSureYouWantToDeleteTheCacheFile,
					DataSource.OfflineEngine.OfflineFileName));

			if (confirm)
			{
				ActionManager.ClearOfflineCache(DataSource, Log);
			}
		}

		#endregion

		#region Properties

		public BaseConnectionDataSource DataSource
		{
			get { return _dataSource; }
			set { _dataSource = value; }
		}

		/// <summary>
		/// Exported so bindings can read it; it always returns false.
		/// </summary>
		[Export("editable")]
		public bool Editable
		{
			get { return false; }
		}

		[Export("output")]
		public string Output
		{
			get { return _output; }

			set
			{
				// The Will/Did pair tells key-value observers bound to "output" that the value
				// changed; assigning the field alone would leave the display stale.
				this.WillChangeValue("output");
				_output = value;
				this.DidChangeValue("output");
			}
		}

		/// <summary>
		/// The actions report one line at a time; each is added under the previous output.
		/// </summary>
		private void Log(string line)
		{
			// With Output "a", logging "b" gives "a", a newline, then "b". When Output is null or
			// empty the line stands alone, so no blank first line appears.
			Output = string.IsNullOrEmpty(Output) ? line : Output + Environment.NewLine + line;
		}

		new public DiagnoseMCDFOfflineCacheView View
		{
			get { return (DiagnoseMCDFOfflineCacheView)base.View; }
		}
		#endregion

		#region Methods

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			hvHeader.Image = ImageResources.RibbonCleanUpLogsLarge;
			hvHeader.Title = UIResources.FrmDiagnoseMCDFOfflineCache_WizardTitle;

			// Without a dialog host the buttons are left as they are.
			if (DialogHost != null)
			{
				DialogHost.OKButton.Title = UIResources.butClose;
				DialogHost.CancelButton.Hidden = true;
			}
		}

		private void ReleaseDesignerOutlets()
		{
			if (hvHeader != null)
			{
				hvHeader.Dispose();
				hvHeader = null;
			}

			if (svOutput != null)
			{
				svOutput.Dispose();
				svOutput = null;
			}
		}

		#endregion
	}
}
