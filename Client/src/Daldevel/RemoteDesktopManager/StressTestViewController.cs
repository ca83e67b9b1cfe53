/*
 * Holds a stress-test screen's settings as key-value-observable properties that the nib can bind
 * to, and lets the user pick or clear a target connection. Picking shows a sheet listing
 * Kernel.ConnectionService's connections and copies the chosen connection's ID and full name;
 * clearing resets both. EntryId raises no change notifications, so bound controls update through
 * EntryName only.
 */
using System;
using System.Linq;
using Foundation;
using CoreGraphics;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("StressTestViewController")]
	public class StressTestViewController : BaseViewController
	{
		private NSNumber duration, testCount;
		private Guid entryId = Guid.Empty;
		private string entryName = string.Empty;
		
		[Export ("duration")]
		public NSNumber Duration {
			get { return duration; }
			// Wrapping the assignment in WillChangeValue and DidChangeValue notifies bindings
			// observing "duration"; the key must match the Export name.
			set { WillChangeValue ("duration"); duration = value; DidChangeValue ("duration"); }
		}

		public Guid EntryId { 
			get => entryId; 
			set => entryId = value; 
		}

		[Export ("entryName")]
		public string EntryName {
			get { return entryName; }
			set { WillChangeValue ("entryName"); entryName = value; DidChangeValue ("entryName"); }
		}

		[Export ("testCount")]
		public NSNumber TestCount {
			get { return testCount; }
			set { WillChangeValue ("testCount"); testCount = value; DidChangeValue ("testCount"); }
		}

		public new StressTestView View
		{
			get
			{
				return (StressTestView)base.View;
			}
		}

		// Called when created from unmanaged code
		public StressTestViewController (IntPtr handle)
			: base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public StressTestViewController (NSCoder coder)
			: base (coder)
		{
		}

		// Call to load from the XIB/NIB file

		public StressTestViewController ()
			: base ("StressTestViewController", NSBundle.MainBundle)
		{
		}

		[Action("butEmptySelectionClick:")]
		private void butEmptySelectionClick(NSObject sender)
		{
			this.EntryId = Guid.Empty;
			this.EntryName = string.Empty;
		}

		[Action("butSelectSessionClick:")]
		private void butSelectSessionClick(NSObject sender)
		{

			var selectDialog = new SelectEntryViewController();
			selectDialog.LoadConnectionList(Kernel.ConnectionService.Connections);

			// Any result other than OK, such as cancelling, leaves the current selection
			// unchanged.
			if (DialogHelper.RunSheetForController(selectDialog, View.Window) != System.Windows.Forms.DialogResult.OK)
				return;

			if (selectDialog.SelectedNodes == null || selectDialog.SelectedNodes.Length == 0)
				return;
			
			// Only the first selected node is used, and a node whose Tag is not a Connection
			// leaves the selection unchanged.
			var connection = selectDialog.SelectedNodes[0].Tag as Connection;

			if (connection == null)
				return;

			EntryId = connection.ID;
			EntryName = connection.NameFull;

		}
	}
}
