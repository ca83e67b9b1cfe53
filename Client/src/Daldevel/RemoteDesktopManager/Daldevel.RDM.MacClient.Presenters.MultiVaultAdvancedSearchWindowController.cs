/*
 * Hosts the multi-vault advanced search in its window. The parameterless constructor loads the
 * window nib, creates the content controller and attaches a window delegate that watches the
 * active data source. AwakeFromNib sizes the content view to the vwContent placeholder and inserts
 * it before the base setup runs. RefreshData calls Search on the content controller only when it
 * is the multi-vault kind, and otherwise does nothing.
 */
namespace Daldevel.RemoteDesktopManager
{
	using AppKit;
	using Client;
	using Client.Scaffolds;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Forms;
	using Daldevel.RemoteDesktopManager.Presenters;
	using Foundation;
	using System;


	[Register("MultiVaultAdvancedSearchWindowController")]
	public partial class MultiVaultAdvancedSearchWindowController : BaseWindowController, IMultiVaultAdvancedSearchForm
	{
		#region Properties

		public BaseViewController ContentController { get; private set; }

		public new MultiVaultAdvancedSearchWindow Window
		{
			get
			{
				return base.Window as MultiVaultAdvancedSearchWindow;
			}
		}

		#endregion Properties

		public MultiVaultAdvancedSearchWindowController(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public MultiVaultAdvancedSearchWindowController(NSCoder coder) : base(coder) { }

		public MultiVaultAdvancedSearchWindowController() : base("MultiVaultAdvancedSearchWindow")
		{
			var controller = new MultiVaultAdvancedSearchViewController(this);
			this.ContentController = controller;
			Window.Delegate = new BlaDelegate(controller);
		}

		private class BlaDelegate : NSWindowDelegate
		{
			private readonly MultiVaultAdvancedSearchViewController _controller;
			private Guid currentVaultGuid = Guid.Empty;

			public BlaDelegate(MultiVaultAdvancedSearchViewController controller)
			{
				_controller = controller;
			}

			public override void DidBecomeMain(NSNotification notification)
			{
				// A missing data source counts as Guid.Empty. The stored ID also starts as Empty,
				// so the first activation with no data source refreshes nothing. The fields are
				// refreshed only when the ID differs from the last one seen. For example,
				// switching from vault A to B refreshes once, and refocusing the window while B is
				// still active does not.
				Guid newVaultGuid = Kernel.ConnectionService.DataSource == null ? Guid.Empty : Kernel.ConnectionService.DataSource.ID;
				if (currentVaultGuid != newVaultGuid)
				{
					_controller.RefreshSearchFields();
					currentVaultGuid = newVaultGuid;
				}
			}
		}

		public override void AwakeFromNib()
		{
			ContentController.View.Frame = vwContent.Frame;
			vwContent.AddSubview(ContentController.View);

			base.AwakeFromNib();
		}

		public void RefreshData()
		{
			if (this.ContentController == null)
				return;

			MultiVaultAdvancedSearchViewController controller = this.ContentController as MultiVaultAdvancedSearchViewController;

			if (controller == null)
				return;
			controller.Search();
		}
	}
}
