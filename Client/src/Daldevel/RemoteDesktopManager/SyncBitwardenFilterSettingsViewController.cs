/*
 * Controller for the SyncBitwardenFilterSettingsView nib, which the parameterless constructor
 * loads from the main bundle. It exposes the nib's outline view and tree controller outlets, plus
 * two key-value coded properties the nib can bind to: a FilterLoaded flag and a localized prompt
 * to refresh. It has no loading logic of its own; FilterLoaded and TreeController are public so
 * callers can set them.
 */
#pragma warning disable 1591,0169
using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.UIGrid;
using RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

using static Daldevel.RemoteDesktopManager.FilterConsts;
using static Client.AppkitConstants;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SyncBitwardenFilterSettingsViewController")]
	public class SyncBitwardenFilterSettingsViewController : NSViewController
	{
		private bool filterLoaded;

		public SyncBitwardenFilterSettingsViewController(NativeHandle handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SyncBitwardenFilterSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		public SyncBitwardenFilterSettingsViewController() : base("SyncBitwardenFilterSettingsView", NSBundle.MainBundle) { }

		public SyncBitwardenFilterSettingsView View
		{
			// Hides base.View with the concrete view type; the cast throws if the nib's root view
			// is of another class.
			get { return (SyncBitwardenFilterSettingsView)base.View; }
		}

		#region Outlets

		[Export("filterLoaded")]
		public bool FilterLoaded
		{
			get
			{
				return filterLoaded;
			}
			set
			{
				// Wrapping the assignment in WillChangeValue/DidChangeValue is what notifies
				// bindings observing filterLoaded; a bare field write would leave bound controls
				// stale.
				WillChangeValue("filterLoaded");
				filterLoaded = value;
				DidChangeValue("filterLoaded");
			}
		}

		/// <summary>
		/// Exported only so a nib binding can read the localized text by key; it is read-only and
		/// never raises change notifications.
		/// </summary>
		[Export("pleaseRefreshLabel")]
		private string PleaseRefreshLabel => Daldevel.RemoteDesktopManager.Properties.MsgResources.PleaseRefreshToLoadTheFolderCollectionSelection;

		[Outlet]
		private NSOutlineView tableView { get; set; }
		public NSOutlineView TableView { get => tableView; }

		[Outlet]
		private NSTreeController treeController { get; set; }
		public NSTreeController TreeController { get => treeController; set => treeController = value; }

		#endregion

		/// <summary>
		/// Disposes each outlet and nulls it so later calls see null, not a disposed object; the
		/// null checks make repeated calls harmless.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (treeController != null)
			{
				treeController.Dispose();
				treeController = null;
			}

			if (tableView != null)
			{
				tableView.Dispose();
				tableView = null;
			}
		}
	}
}
