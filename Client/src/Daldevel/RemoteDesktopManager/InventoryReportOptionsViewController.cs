/*
 * Presents the inventory report options page with a header. It holds its own
 * InventoryReportConnectionModel, exported as "inventoryReport" for bindings. The Connection
 * constructor fills that model with the six Show flags taken from the given connection.
 */
using System;

using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("InventoryReportOptionsViewController")]
	public class InventoryReportOptionsViewController : BaseViewController
	{
		private Client.Scaffolds.InventoryReportConnectionModel inventoryReport;
		
		[Export("inventoryReport")]
		public Client.Scaffolds.InventoryReportConnectionModel InventoryReport {
			// The model is created lazily around a new InventoryReportConnection. Setting null
			// does not stick: the next read builds a fresh default model.
			get {
                if(inventoryReport == null)
                {
					inventoryReport = new Client.Scaffolds.InventoryReportConnectionModel(new Business.InventoryReportConnection());
                }
				return inventoryReport;
			}
			set { inventoryReport = value; }
		}

		[Outlet]  private Client.HeaderView hvHeaderView { get; set; }

		public InventoryReportOptionsView View { get { return (InventoryReportOptionsView) base.View; } }

		public InventoryReportOptionsViewController(IntPtr handle) : base(handle)
		{
		}

		[Export ("initWithCoder:")]
		public InventoryReportOptionsViewController (Foundation.NSCoder coder) : base (coder) 
		{
		} 

		/// <summary>
		/// Uses the application-specific nib "InventoryReportOptionsView_" plus the current
		/// application model's Name.
		/// </summary>
		public InventoryReportOptionsViewController (Business.Connection connection) : base ("InventoryReportOptionsView_"+ Client.ApplicationModel.Current.Name, NSBundle.MainBundle)
		{
			//A Need to use something because if do nothing we will use the same object (they are class) so when close the windows connection will be the same as before
			InventoryReport.ShowSystemInformations = connection.InventoryReport.ShowSystemInformations;
			// Each flag is copied by value into this controller's own model, so toggling options
			// here leaves the passed connection unchanged.
			InventoryReport.ShowLogicalDrives = connection.InventoryReport.ShowLogicalDrives;
			InventoryReport.ShowNetworkAdapters = connection.InventoryReport.ShowNetworkAdapters;
			InventoryReport.ShowLocalAccounts = connection.InventoryReport.ShowLocalAccounts;
			InventoryReport.ShowProducts = connection.InventoryReport.ShowProducts;
			InventoryReport.ShowWindowsHotFixs = connection.InventoryReport.ShowWindowsHotFixs;
		}

		/// <summary>
		/// Without a connection, the model keeps the defaults of a new InventoryReportConnection
		/// once it is first read.
		/// </summary>
		public InventoryReportOptionsViewController ()
		{
		}


		#region Methods


		#endregion

		#region Event Handlers
		/// <summary>
		/// The header outlet is filled only after base setup, when the nib outlets are connected.
		/// </summary>
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			hvHeaderView.Image = Managers.ImageResources.RibbonInventoryReportLarge;
			hvHeaderView.Title = Properties.UIResources.FrmInventoryReportOptions_WizardTitle;
		}
		
		#endregion

	}
}
