/*
 * Lets the user pick files to import and optionally a folder. File URLs chosen in an open-panel
 * sheet are appended to the acFiles array controller. Initialize sets the starting values of the
 * exported keys, and SelectedFolder turns the option choice into the folder to use.
 */
using System;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SelectImportFileController")]
	public class SelectImportFileController : BaseViewController
	{
		public SelectImportFileController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SelectImportFileController(NSCoder coder) : base(coder)
		{
		}

		public SelectImportFileController() : base("SelectImportFileController", NSBundle.MainBundle)
		{
		}

		[Outlet]
		private NSArrayController acFiles { get; set; }

		/// <summary>
		/// Gets the type of the implementation.
		/// </summary>
		/// <value>The type of the implementation.</value>
		public SelectImportFile View { get { return (SelectImportFile)base.View; } }

		/// <summary>
		/// Initialize this instance.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			this.FileUrls = new NSMutableArray();
			this.CurrentFolder = string.Empty;
			// Option 1 is the default, and with it SelectedFolder returns an empty string whatever
			// CurrentFolder holds.
			this.SelectedOption = 1;			
		}

		[Action("butAddFileClick:")]
		void butAddFileClick(NSObject sender)
		{
			// The filter comes from the application descriptor only while it is still unset, so a
			// caller can assign ImportFilter first to override it.
			if (this.ImportFilter == null)
			{
				this.ImportFilter = ApplicationManager.Descriptor.ImportFilter;
			}
			var panel = new NSOpenPanel {
				AllowedFileTypes = this.ImportFilter,
				AllowsMultipleSelection = true,
				CanChooseDirectories = false,
				CanChooseFiles = true,
				CanCreateDirectories = false
			};
			panel.BeginSheet(this.View.Window, (result) =>
			{
				// A result of 1 is NSModalResponseOK; on cancel nothing is added, and when several
				// files are chosen all of them are appended.
				if (result == 1)
				{
	                acFiles.AddObjects(NSArray.FromObjects(panel.Urls));
				}
			});
        }

		[Action("butRemoveFileClick:")]
		void butRemoveFileClick(NSObject sender)
		{
            // All selected rows are removed in one click; with no selection nothing changes.
            this.acFiles.Remove(this.acFiles.SelectedObjects);
		}

		void ReleaseDesignerOutlets()
		{
			if (this.acFiles != null)
			{
				this.acFiles.Dispose();
				this.acFiles = null;
			}
		}
		
		[Export("currentFolder")]
		public string CurrentFolder { get; set; }

		[Export("filesUrls")]
		public NSMutableArray FileUrls { get; private set; }

		[Export("hasCurrentFolder")]
		public bool HasCurrentFolder => !string.IsNullOrEmpty(this.CurrentFolder);

		public string[] ImportFilter { get; set; }

		[Export("selectedOption")]
		public int SelectedOption { get; set; }

		public string SelectedFolder
		{
			get
			{
				// Example: SelectedOption 1 with CurrentFolder "Imports" returns "";
				// SelectedOption 2 returns "Imports".
				if (this.SelectedOption == 1)
				{
					return "";
				}
				return this.CurrentFolder;
			}
		}

	}
}
