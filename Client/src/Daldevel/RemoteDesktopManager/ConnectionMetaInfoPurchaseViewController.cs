/*
 * Backs the purchase and warranty pane for the current connection, exposing its values as
 * key-value observable properties for the nib's bindings. Setting a date or its has-flag stores
 * the value and then calls UpdateHardwareAge or UpdateRemainingWarranty, all inside the property's
 * own change notification. RefreshData runs once the nib has loaded and again on each connection
 * change. The ICS export button runs a BackgroundWorker gated by CanExportToIcs, and on completion
 * the progress indicator is hidden through Kernel.UIService.Invoke, which sets the flag back to
 * true.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;
	using System.ComponentModel;
	using System.Linq;

	using AppKit;
	using Foundation;

	using Daldevel.RemoteDesktopManager.Business;

	using Client;
	using Client.Scaffolds;

	[Register("ConnectionMetaInfoPurchaseViewController")]
	public partial class ConnectionMetaInfoPurchaseViewController : BaseConnectionMetaInfoController
	{
		#region Fields

		/// <summary>
		/// Outlet backing field; it can be null, so every use checks it first.
		/// </summary>
		private NSProgressIndicator exportToIcsProgress;
		/// <summary>
		/// Created on the first export click and reused for later runs.
		/// </summary>
		private BackgroundWorker exportToIcsWorker;
		private string hardwareAge;
		private bool hasPurchaseDate;
		private bool hasWarrantyDate;
		private NSDate purchaseDate;
		private string remainingWarranty;
		private NSDate warrantyDate;
		/// <summary>
		/// Starts true so the first export is allowed; bindings read it through the
		/// "canExportToIcs" key.
		/// </summary>
		private bool canExportToIcs = true;

		#endregion

		#region Constructors

		// Called when created from unmanaged code
		public ConnectionMetaInfoPurchaseViewController(IntPtr handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public ConnectionMetaInfoPurchaseViewController(NSCoder coder) : base(coder)
		{
		}

		// Call to load from the XIB/NIB file
		public ConnectionMetaInfoPurchaseViewController() : base("ConnectionMetaInfoPurchaseView")
		{
		}

		#endregion

		#region Outlets

		[Outlet]
		private NSProgressIndicator piExportToIcs
		{
			get { return exportToIcsProgress; }
			set { exportToIcsProgress = value; }
		}

		#endregion

		#region Properties

		[Export("hardwareAge")]
		public string HardwareAge
		{
			get { return hardwareAge; }
			set
			{
				// The Will/Did pair uses the same key as the Export attribute, so bound controls
				// see the new text.
				WillChangeValue("hardwareAge");
				hardwareAge = value;
				DidChangeValue("hardwareAge");
			}
		}

		[Export("hasPurchaseDate")]
		public bool HasPurchaseDate
		{
			get { return hasPurchaseDate; }
			set
			{
				WillChangeValue("hasPurchaseDate");
				hasPurchaseDate = value;
				// Runs after the field is stored and before observers are told, so the
				// recalculation sees the new flag.
				UpdateHardwareAge();
				DidChangeValue("hasPurchaseDate");
			}
		}

		[Export("hasWarrantyDate")]
		public bool HasWarrantyDate
		{
			get { return hasWarrantyDate; }
			set
			{
				WillChangeValue("hasWarrantyDate");
				hasWarrantyDate = value;
				UpdateRemainingWarranty();
				DidChangeValue("hasWarrantyDate");
			}
		}

		[Export("purchaseDate")]
		public NSDate PurchaseDate
		{
			get { return purchaseDate; }
			set
			{
				WillChangeValue("purchaseDate");
				purchaseDate = value;
				// Recomputes from the new date before DidChangeValue fires.
				UpdateHardwareAge();
				DidChangeValue("purchaseDate");
			}
		}

		[Export("remainingWarranty")]
		public string RemainingWarranty
		{
			get { return remainingWarranty; }
			set
			{
				WillChangeValue("remainingWarranty");
				remainingWarranty = value;
				DidChangeValue("remainingWarranty");
			}
		}

		public new ConnectionMetaInfoPurchaseView View
		{
			// The cast only succeeds when the loaded view is a ConnectionMetaInfoPurchaseView; any
			// other view type throws InvalidCastException.
			get { return (ConnectionMetaInfoPurchaseView) base.View; }
		}

		[Export("warrantyDate")]
		public NSDate WarrantyDate
		{
			get { return warrantyDate; }
			set
			{
				WillChangeValue("warrantyDate");
				warrantyDate = value;
				UpdateRemainingWarranty();
				DidChangeValue("warrantyDate");
			}
		}

		/// <summary>
		/// Private in C#, but the Export attribute still lets nib bindings read and observe it.
		/// </summary>
		[Export("canExportToIcs")]
		private bool CanExportToIcs
		{
			get { return canExportToIcs; }
			set
			{
				WillChangeValue("canExportToIcs");
				canExportToIcs = value;
				DidChangeValue("canExportToIcs");
			}
		}

		#endregion

		#region Override methods

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			RefreshData();
		}

		protected override void ConnectionDidChange()
		{
			base.ConnectionDidChange();
			// Reloads the displayed values whenever a different connection is assigned.
			RefreshData();
		}

		void UnsubscribeAll()
		{
			if (piExportToIcs != null)
			{
				// Nulling the outlet after disposal makes StartExportProgress and
				// StopExportProgress skip the indicator.
				piExportToIcs.Dispose();
				piExportToIcs = null;
			}
		}

		#endregion

		#region Events Handlers

		[Action("butBrowseVendorListClick:")]
		private void BrowseVendorListClick(NSObject sender)
		{
			// The choices offered are the connections behind the current vendor links.
			Connection[] connections = ConnectionModel.MetaInformation.VendorLinks.Select(link => link.Connection).ToArray();

			Connection selected = Kernel.UIService.ShowSelectEntry(connections, false);

			if (selected != null)
			{
				// A null result, such as a cancelled selection, leaves the existing vendor link
				// unchanged.
				ConnectionModel.MetaInformation.VendorLink = new ConnectionModel(selected);
			}
		}

		[Action("butExportToIcsClick:")]
		private void ExportToIcsClick(NSObject sender)
		{
			if (ConnectionModel == null)
			{
				return;
			}

			// Handlers are attached only when the worker is created, so repeated clicks don't add
			// duplicate subscriptions.
			if (exportToIcsWorker == null)
			{
				exportToIcsWorker = new BackgroundWorker();
				exportToIcsWorker.DoWork += ExportToIcsDoWork;
				exportToIcsWorker.RunWorkerCompleted += ExportToIcsRunWorkerCompleted;
			}

			// Returns while the flag is false; RunWorkerAsync throws InvalidOperationException if
			// the worker is still busy.
			if (!CanExportToIcs)
			{
				return;
			}

			exportToIcsWorker.RunWorkerAsync();
		}

		private void ExportToIcsRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// The indicator and the bound flag are updated through the UI service rather than
			// directly from the completion callback.
			Kernel.UIService.Invoke(new Action(StopExportProgress));
		}

		#endregion

		#region Private methods

		private void StopExportProgress()
		{
			if (piExportToIcs != null)
			{
				piExportToIcs.Hidden = true;
				piExportToIcs.StopAnimation(this);
			}

			// Re-enables export after the indicator is hidden.
			CanExportToIcs = true;
		}

		private void StartExportProgress()
		{
			// The flag is cleared before the indicator is shown, so a second click in between is
			// ignored.
			CanExportToIcs = false;

			if (piExportToIcs != null)
			{
				piExportToIcs.Hidden = false;
				piExportToIcs.StartAnimation(this);
			}
		}

		#endregion
	}
}
