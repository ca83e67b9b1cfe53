/*
 * Manages a list of files chosen for import, together with a folder choice. The add action opens a
 * multi-select open panel limited to ImportFilter and adds the accepted URLs to the acFiles array
 * controller. The remove action drops that controller's current selection. GetFilesList reads the
 * FileUrls array as paths. Initialize creates that array and sets an empty folder and option 1
 * before any of these are used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectImportFileController")]
    public class SelectImportFileController : BaseViewController
    {
		private string currentFolder;
		private NSMutableArray fileUrlArray;
		private string[] importFilterArray;
		private int selectedOption;
		
		public SelectImportFileController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectImportFileController(NSCoder coder) : base(coder)
        {
        }

        public SelectImportFileController() : base("SelectImportFileView", NSBundle.MainBundle)
        {
        }

		[Outlet]
		private NSArrayController acFiles { get; set; }

		[Export("currentFolder")]
		public string CurrentFolder
		{
			get { return currentFolder; }
			set { currentFolder = value; }
		}

		[Export("filesUrls")]
        public NSMutableArray FileUrls
        {
            get { return fileUrlArray; }
            private set { fileUrlArray = value; }
        }
		
		[Export("hasCurrentFolder")]
		public bool HasCurrentFolder => !string.IsNullOrEmpty(CurrentFolder);

		public string[] ImportFilter
		{
			get { return importFilterArray; }
			set { importFilterArray = value; }
		}

		/// <summary>
		/// For option 1 this returns an empty string; for any other option it returns
		/// CurrentFolder. For example, option 0 with folder "/tmp" returns "/tmp".
		/// </summary>
		public string SelectedFolder => SelectedOption == 1 ? string.Empty : CurrentFolder;

        [Export("selectedOption")]
        public int SelectedOption
        {
            get { return selectedOption; }
            set { selectedOption = value; }
        }

        public new SelectImportFile View => (SelectImportFile)base.View;
	
        [Action("butAddFileClick:")]
        private void ButAddFileClick(NSObject sender)
        {
	        if (ImportFilter == null)
	        {
		        // Falls back to the application descriptor's filter on first use and keeps it, so
		        // later clicks reuse the same filter.
		        ImportFilter = ApplicationManager.Descriptor.ImportFilter;
	        }

	        NSOpenPanel saveDlg = new NSOpenPanel()
	        {
		        AllowedFileTypes = ImportFilter,
		        AllowsMultipleSelection = true,
		        CanChooseDirectories = false,
		        CanChooseFiles = true,
		        CanCreateDirectories = false
	        };

	        saveDlg.BeginSheet(View.Window, result =>
	        {
		        // A result of 1 is the panel's OK response; cancelling leaves the list unchanged.
		        if (result == 1)
		        {
			        acFiles.AddObjects(NSArray.FromObjects(saveDlg.Urls));
		        }
	        });
		}

		[Action("butRemoveFileClick:")]
		private void ButRemoveFileClick(NSObject sender)
		{
			acFiles.Remove(acFiles.SelectedObjects);
		}

		private void ReleaseDesignerOutlets()
		{
			if (acFiles != null)
			{
				acFiles.Dispose();
				acFiles = null;
			}
		}

		public IEnumerable<string> GetFilesList()
		{
			// Maps each NSUrl in FileUrls to its Path; the mapping is deferred until the caller
			// enumerates the result.
			return FileUrls.ToManagedArray<NSUrl>().Select(url => url.Path);
		}

		protected override void Initialize()
        {
			base.Initialize();

            FileUrls = new NSMutableArray();
			CurrentFolder = string.Empty;
			SelectedOption = 1;
        }
	}
}
