/*
 * Shows the outcome of a batch action. The results are wrapped in a model that bindings reach
 * under the key resultsModel. Once the nib loads, the header gets its title and image and the
 * dialog's Cancel button is hidden, so OK is the only way out.
 */
using System;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	public partial class BatchActionResultViewController : BaseViewController
	{
		public BatchActionResultViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public BatchActionResultViewController (NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// The results model is built here rather than in AwakeFromNib, so it already exists when
		/// the view is loaded and its bindings read resultsModel.
		/// </summary>
		public BatchActionResultViewController (BatchActionResults batchActionResults) : base ("BatchActionResultView", NSBundle.MainBundle)
		{
			ResultsModel = new BatchActionResultsModel (batchActionResults);
		}

		BatchActionResultsModel resultsModel;

		[Outlet]
		HeaderView headerView {
			get;
			set;
		}

		[Export ("resultsModel")]
		BatchActionResultsModel ResultsModel {
			get => resultsModel;
			set => resultsModel = value;
		}

		public new BatchActionResultView View => (BatchActionResultView) base.View;

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			headerView.Title = UIResources.FrmBatchActionResult_WizardTitle;
			headerView.Image = ImageResources.RibbonEditBatchActionLarge;
			DialogHost.CancelButton.Hidden = true;
		}
	}
}
