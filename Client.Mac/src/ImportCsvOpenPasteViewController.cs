/*
 * Backs the first page of a CSV import dialog, where the user either picks a file or pastes text.
 * The three exported properties are bound from the interface; each setter raises change
 * notifications and then recomputes whether the host dialog's OK button is enabled. The header
 * title and image are set from resources when the nib loads, and the file browser feeds its choice
 * through Filename, so browsing re-checks OK as well.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using Core;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using System.IO;

namespace Daldevel.RemoteDesktopManager
{

	[Register("ImportCsvOpenPasteViewController")]
	public class ImportCsvOpenPasteViewController : BaseViewController
	{
		#region Constructors

		public ImportCsvOpenPasteViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public ImportCsvOpenPasteViewController(NSCoder coder) : base (coder)
		{
		}

		public ImportCsvOpenPasteViewController () : base("ImportCsvOpenPasteViewController", NSBundle.MainBundle)
		{
		}

		#endregion

        string csvText;
        [Export("csvText")]
        public string CsvText
        {
            get => csvText;
            set
            {
                WillChangeValue("csvText");
                csvText = value;
                DidChangeValue("csvText");

                UpdateOkButton();
            }
        }

        string filename;
        [Export("filename")]
        public string Filename
        {
            get => filename;
            set
            {
                WillChangeValue("filename");
                filename = value;
                DidChangeValue("filename");

                UpdateOkButton();
            }
        }

        /// <summary>
        /// Starts in file mode, so pasted text is ignored until the mode is switched.
        /// </summary>
        bool isFile = true;
        [Export("isFile")]
        public bool IsFile
        {
            get => isFile;
            set
            {
                WillChangeValue("isFile");
                isFile = value;
                DidChangeValue("isFile");

                UpdateOkButton();
            }
        }

        public new ImportCsvOpenPasteView View
        {
            get => (ImportCsvOpenPasteView)base.View;
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            headerView.Title = UIResources.lblImportFrom + UIResources.mnuImportFromOnePasswordCsv;

            headerView.Image = ImageResources.DashboardOnePasswordLarge;

            // OK starts disabled because nothing has been chosen yet.
            if (DialogHost != null)
                DialogHost.OKButton.Enabled = false;
        }

        #region Actions

        [Action("BrowseCsvFile:")]
        void BrowseCsvFile(NSObject sender)
        {
            BrowseCsvFile();
        }

        #endregion Actions

        void BrowseCsvFile()
		{
			// Only the first selected path is used; a cancelled or empty selection leaves Filename
			// unchanged.
			Kernel.UIService.ShowOpenPanel(FilterConsts.CSV_FILTER,false, f => 
			{
			    if (f != null && f.Length > 0)
			        Filename = f[0];
		    },false, true);

		}

        /// <summary>
        /// File mode needs a non-empty path to an existing file; paste mode needs non-empty text.
        /// Example: file mode with a path that does not exist leaves OK disabled. Existence is
        /// checked only when one of the three properties changes.
        /// </summary>
        void UpdateOkButton()
        {
            if ((isFile && !string.IsNullOrEmpty(filename) && File.Exists(filename))
                        ||
                !isFile && !string.IsNullOrEmpty(csvText))
            {
                DialogHost.OKButton.Enabled = true;
            }
            else
            {
                DialogHost.OKButton.Enabled = false;
            }
        }

        #region Outlets
        
		[Outlet]
		Client.HeaderView headerView { get; set; }

        /// <summary>
        /// Disposes the header outlet and clears the reference so it is not used after release.
        /// </summary>
        void ReleaseDesignerOutlets()
		{
			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}
		}

		#endregion Outlets
	}
}
