/*
 * Hosts the advanced search view in a window that floats at status level and hides when the app is
 * inactive, and refreshes the search fields when the active data source changes. The parameterless
 * constructor creates the view controller, and AwakeFromNib embeds that controller's view in the
 * content outlet. A private window delegate compares data source IDs each time the window becomes
 * main.
 */
using System;

using Foundation;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
	[Register("AdvancedSearchWindow")]
	public class AdvancedSearchWindow : BaseWindow
	{
		public AdvancedSearchWindow(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public AdvancedSearchWindow(NSCoder coder) : base(coder)
		{
		}
	}

	[Register("AdvancedSearchWindowController")]
	public class AdvancedSearchWindowController : BaseWindowController, IAdvancedSearchForm
	{
		#region Constructors

		public AdvancedSearchWindowController(IntPtr handle) : base (handle)
		{
		}
		
		[Export("initWithCoder:")]
		public AdvancedSearchWindowController(NSCoder coder) : base(coder)
		{
		}

		public AdvancedSearchWindowController() : base("AdvancedSearchWindow")
		{
			// ContentController is assigned before Window is first touched, because AwakeFromNib
			// reads it to embed the view.
			AdvancedSearchViewController vc1 = new AdvancedSearchViewController(this);
			ContentController = vc1;

			Window.HidesOnDeactivate = true;
			Window.Level = NSWindowLevel.Status;
			Window.Delegate = new AdvancedSearchWindowDelegate(vc1);
		}

		#endregion

		public void RefreshData()
		{
			// Returns without searching when no content is set or when the content is not an
			// AdvancedSearchViewController.
			if(this.ContentController == null)
			{
				return;
			}

			var vc = this.ContentController as AdvancedSearchViewController;
			if(vc == null)
			{
				return;
			}

			vc.Search();
		}

		#region Properties

		[Outlet]
		private NSView vwContent { get; set; }

		void ReleaseDesignerOutlets()
		{
			if(vwContent != null)
			{
				vwContent.Dispose();
				vwContent = null;
			}
		}

		public BaseViewController ContentController { get; private set; }

		public new AdvancedSearchWindow Window
		{
			get
			{
				return (AdvancedSearchWindow)base.Window;
			}
		}

		#endregion

		#region AwakeFromNib

		public override void AwakeFromNib()
		{
			// The content view takes the outlet's frame before it is added, so it fills the
			// placeholder area.
			this.ContentController.View.Frame = vwContent.Frame;
			this.vwContent.AddSubview(this.ContentController.View);

			base.AwakeFromNib();
			
		}

		#endregion

		private class AdvancedSearchWindowDelegate : NSWindowDelegate
		{
			private readonly AdvancedSearchViewController _controller;
			/// <summary>
			/// Holds the last data source ID seen. It starts as Guid.Empty, the same value used
			/// when no data source is open, so a first activation with none loaded does not
			/// refresh.
			/// </summary>
			private Guid _datasource = Guid.Empty;

			public AdvancedSearchWindowDelegate(AdvancedSearchViewController controller)
			{
				_controller = controller;
			}

			public override void DidBecomeMain(NSNotification notification)
			{
				var datasource = Kernel.ConnectionService.DataSource == null ? Guid.Empty : Kernel.ConnectionService.DataSource.ID;
				// Refreshes only on a change. The first activation with data source X refreshes
				// and stores X, and later activations with X do nothing until another source is
				// opened.
				if (_datasource != datasource)
				{
					_controller.RefreshSearchFields();
					_datasource = datasource;
				}
			}
		}
	}
}
