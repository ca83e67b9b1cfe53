/*
 * Drives the CSV import source page, where the user either picks a file through an open panel or
 * pastes CSV text. The dialog's OK button is enabled only when the chosen source is usable.
 * CsvText, Filename and IsFile are exported for key-value observing, and each setter sends change
 * notifications and then rechecks OK. The browse action sets Filename from the panel's first
 * selection, which runs the same check.
 */
using System;
using System.IO;
using Foundation;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Kernel = Daldevel.RemoteDesktopManager.Managers.Kernel;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ImportCsvOpenPasteViewController")]
	public class ImportCsvOpenPasteViewController : BaseViewController
	{
		public ImportCsvOpenPasteViewController(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public ImportCsvOpenPasteViewController(NSCoder coder) : base(coder) { }

		public ImportCsvOpenPasteViewController() : base("ImportCsvOpenPasteViewController", NSBundle.MainBundle) { }


		private string _csvText;
		[Export("csvText")]
		public string CsvText
		{
			get { return this._csvText; }
			set
			{
				// The notifications wrap the assignment so bound controls see the new value, and
				// OnFieldsChanged runs after it so the check reads the updated state.
				this.WillChangeValue("csvText");
				this._csvText = value;
				this.DidChangeValue("csvText");

				OnFieldsChanged();
			}
		}


		private string _filename;
		[Export("filename")]
		public string Filename
		{
			get { return this._filename; }
			set
			{
				this.WillChangeValue("filename");
				this._filename = value;
				this.DidChangeValue("filename");

				OnFieldsChanged();
			}
		}


		/// <summary>
		/// Starts true, so file mode is the initial source.
		/// </summary>
		private bool _isFile = true;
		[Export("isFile")]
		public bool IsFile
		{
			get { return _isFile; }
			set
			{
				this.WillChangeValue("isFile");
				this._isFile = value;
				this.DidChangeValue("isFile");

				OnFieldsChanged();
			}
		}

		public new ImportCsvOpenPasteView View => (ImportCsvOpenPasteView)base.View;


		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			headerView.Title = UIResources.lblImportFrom + UIResources.mnuImportFromOnePasswordCsv;
			headerView.Image = ImageResources.DashboardOnePasswordLarge;

			if (DialogHost != null)
			{
				// OK starts disabled until a setter finds a usable source.
				DialogHost.OKButton.Enabled = false;
			}
		}


		private void OnBrowseCsvFileClicked()
		{
			Kernel.UIService.ShowOpenPanel(FilterConsts.CSV_FILTER, false, delegate(string[] value)
			{
				_onCsvFileBrowseCallback(value);
			}, false, true);
		}

		private void OnFieldsChanged()
		{
			if (DialogHost == null)
				return;

			// File mode needs a non-empty name of an existing file, and paste mode needs non-empty
			// text; the other field is ignored, so with IsFile false, a valid file and empty text,
			// OK stays disabled.
			if ((_isFile && !string.IsNullOrEmpty(_filename) && File.Exists(_filename))
				    || (!_isFile && !string.IsNullOrEmpty(_csvText)))
			{
				DialogHost.OKButton.Enabled = true;
			}
			else
			{
				DialogHost.OKButton.Enabled = false;
			}
		}


		[Outlet]
		private HeaderView headerView { get; set; }


		[Action("BrowseCsvFile:")]
		private void BrowseCsvFile(Foundation.NSObject sender)
		{
			OnBrowseCsvFileClicked();
		}


		void ReleaseDesignerOutlets()
		{
			if (this.headerView != null) {
				this.headerView.Dispose ();
				this.headerView = null;
			}
		}

		private void _onCsvFileBrowseCallback(string[] value)
		{
			// A null or empty selection leaves Filename and the OK state unchanged.
			if (value != null)
			{
				if (value.Length > 0)
				{
					this.Filename = value[0];
				}
			}
		}
	}
}
