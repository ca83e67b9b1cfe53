/*
 * Shows the shared download manager's list of downloads in a window and lets the user open,
 * reveal, stop, remove or clear them. The controller binds an array controller's content to the
 * "Downloads" key of DownloadManager.SharedManager and observes that same key to keep an "isEmpty"
 * flag current through key-value notifications. The context menu first sets the array controller's
 * selection to the clicked row. Open, reveal and stop act on the first selected
 * DownloadStatusItem, while remove and clear hand whole arrays back to the manager.
 */
using System;

using Foundation;
using AppKit;
using System.Linq;
using System.IO;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using CoreGraphics;
using System.Diagnostics;


namespace Client
{
	#region Window

	/// <summary>
	/// Holds only constructors: the handle constructor wraps an existing native object, and
	/// initWithCoder: is used when the window is loaded from the nib.
	/// </summary>
	[Register ("DownloadWindow")]
	public class DownloadWindow : BaseWindow
	{
		public DownloadWindow (IntPtr handle) : base (handle)
		{
		}
		[Export ("initWithCoder:")]
		public DownloadWindow (NSCoder coder) : base (coder)
		{
		}
	}

	#endregion

	#region Controller

	[Register ("DownloadWindowController")]
	public class DownloadWindowController : BaseWindowController, INSMenuDelegate, INSWindowDelegate
	{
		#region Fields

		/// <summary>
		/// Starts as true, and the Initial option used in AwakeFromNib recomputes it as soon as
		/// observation begins.
		/// </summary>
		private bool isEmpty = true;

		#endregion

		#region Contructors

		// Called when created from unmanaged code
		public DownloadWindowController (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public DownloadWindowController (NSCoder coder) : base (coder)
		{
		}

		// Call to load from the XIB/NIB file
		public DownloadWindowController () : base ("DownloadWindow")
		{
		}


		#endregion

		#region Properties

		public new DownloadWindow Window {
			get { return (DownloadWindow)base.Window; }
		}

		/// <summary>
		/// Exported under the key "isEmpty" so interface bindings can observe it even though it is
		/// private; the setter brackets the change with WillChangeValue/DidChangeValue so those
		/// observers are notified.
		/// </summary>
		[Export("isEmpty")]
		private bool IsEmpty
		{
			get { return isEmpty; }
			set
			{
				WillChangeValue("isEmpty");
				isEmpty = value;
				DidChangeValue("isEmpty");
			}
		}

		#endregion

		#region Override Methods

		public override void AwakeFromNib()
		{
			base.AwakeFromNib ();

			// Makes this controller the window delegate so that WillPositionSheet is called for
			// sheets shown on this window.
			Window.Delegate = this;
			// Binding rather than copying keeps the table content in step with every later change
			// to the manager's Downloads.
			this.arrayController.Bind ("contentArray", DownloadManager.SharedManager, "Downloads", null);
			this.tableView.CanBecomeFirstResponder = false;

			// Initial runs the handler once right away and New runs it on each later change; a
			// null array and a zero-length array both count as empty.
			this.ObservingHandler.StartObserving (DownloadManager.SharedManager, "Downloads", NSKeyValueObservingOptions.Initial | NSKeyValueObservingOptions.New, () => {
				IsEmpty = DownloadManager.SharedManager.Downloads == null || DownloadManager.SharedManager.Downloads.Length < 1;
			});
		}

		[Export("menuWillOpen:")]
		public void MenuWillOpen (NSMenu menu)
		{
			// Selects the clicked row so menu actions apply to it; a click outside any row gives
			// ClickedRow -1, which clears the selection and makes Open, RevealInFinder and Stop do
			// nothing.
			this.arrayController.SelectionIndexes = tableView.ClickedRow >= 0 ? new NSIndexSet(tableView.ClickedRow) : new NSIndexSet();
		}

		[Export("window:willPositionSheet:usingRect:")]
		public CGRect WillPositionSheet(NSWindow window, NSWindow sheet, CGRect usingRect)
		{
			// Returns a zero-height rectangle spanning the full content width at y = height - 36
			// in content-view coordinates, for example y = 364 for a 400-point-high content view,
			// so sheets attach along that line.
			return new CGRect (0, window.ContentView.Frame.Height - 36, window.ContentView.Frame.Width, 0);
		}

		#endregion

		#region Events

		public void MenuWillHighlightItem (NSMenu menu, NSMenuItem item)
		{
			
		}

		#endregion

		#region Methods
		#endregion

		#region User Interface Action

		/// <summary>
		/// Handles the standard "delete:" action, so the Delete command removes every selected
		/// download through OnRemove.
		/// </summary>
		[Export ("delete:")]
		private void Remove (NSObject sender)
		{
			OnRemove (sender);
		}

		[Outlet]
		private NSArrayController arrayController { get; set; }

		[Outlet]
		Controls.RDMTableView tableView { get;	set; }

		[Action ("Clear:")]
		private void OnClear (NSObject sender)
		{
            // Passes the manager's whole Downloads array, which clears every entry it holds.
            DownloadManager.SharedManager.RemoveDownloads(DownloadManager.SharedManager.Downloads);
		}

		[Action("Open:")]
		private void OnOpen(NSObject sender)
        {
			// Only the first selected object is used, and only if it is a DownloadStatusItem whose
			// non-empty path exists on disk; any exception from OpenFile is swallowed.
			if (arrayController.SelectedObjects != null
			    && arrayController.SelectedObjects.Length > 0)
			{
				if (arrayController.SelectedObjects[0] is DownloadStatusItem)
				{
					DownloadStatusItem item = arrayController.SelectedObjects[0] as DownloadStatusItem;
					if (!string.IsNullOrEmpty(item.FilePath))
					{
						if (File.Exists(item.FilePath))
						{
							try
							{
								NSWorkspace.SharedWorkspace.OpenFile(item.FilePath);
							}
							catch
							{
								//Nothing
							}
						}
                    }
                }
            }
        }

		[Action("Remove:")]
		private void OnRemove (NSObject sender)
        {
            // Removes every selected item, not just the first; when SelectedObjects is null, null
            // is passed to RemoveDownloads.
            DownloadManager.SharedManager.RemoveDownloads(arrayController.SelectedObjects?.Cast<DownloadStatusItem>().ToArray());
        }

		[Action("RevealInFinder:")]
		private void OnRevealInFinder(NSObject sender)
        {
			// Applies the same checks as OnOpen and then hands the path to
			// FileHelper.RevealInFinder.
			if (arrayController.SelectedObjects != null
			    && arrayController.SelectedObjects.Length > 0)
			{
				if (arrayController.SelectedObjects[0] is DownloadStatusItem)
				{
					DownloadStatusItem item = arrayController.SelectedObjects[0] as DownloadStatusItem;
					if (!string.IsNullOrEmpty(item.FilePath))
					{
						if (File.Exists(item.FilePath))
						{
							FileHelper.RevealInFinder(item.FilePath);
						}
					}
                }
            }
        }
	

		[Action("Stop:")]
		private void OnStop(NSObject sender)
		{
			if (arrayController.SelectedObjects != null
			    && arrayController.SelectedObjects.Length > 0)
			{
				if (arrayController.SelectedObjects[0] is DownloadStatusItem)
				{
					DownloadStatusItem item = arrayController.SelectedObjects[0] as DownloadStatusItem;
					if (item != null)
					{
						// Only the first selected item is stopped, and only while it is still
						// downloading.
						if (item.IsDownloading)
						{
							item.StopDownloading();
						}
					}
				}
			}
        }

		#endregion

		#region DISPOSE

		/// <summary>
		/// Disposes both outlets and sets them to null, so they must not be used after this call.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			//Objects
			if (arrayController != null) { arrayController.Dispose(); arrayController = null; }
            if (tableView != null) { tableView.Dispose(); tableView = null; }
		}

		#endregion

	}

	#endregion

}
