/*
 * Controller for the batch-action result dialog. Its results constructor loads the interface named
 * by a UI string resource and wraps the results in a model, which the nib reads under the key
 * resultsModel. After the nib loads, it sets the header title and image and hides the dialog's
 * cancel button.
 */
using System;
using Client;
using Foundation;
using Serialization;
using Daldevel.RemoteDesktopManager.Business;
using Client.Scaffolds;
using Client.Presenters;
using Client.Enums;

namespace Daldevel.RemoteDesktopManager
{
	public partial class BatchActionResultViewController : BaseViewController
	{
		public BatchActionResultViewController(nint handle) : base(handle)
		{
			
		}

		[Export("initWithCoder:")]
		public BatchActionResultViewController(NSCoder coder) : base(coder)
		{
			
		}

		public BatchActionResultViewController(BatchActionResults batchActionResults) : base(Properties.UIStrings.frmBatchActionResult_UI, NSBundle.MainBundle)
		{
			this.ResultsModel = new BatchActionResultsModel(batchActionResults);
		}

		[Export("resultsModel")]
		BatchActionResultsModel ResultsModel { get; set; }

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.headerView.Title = Properties.UIResources.FrmBatchActionResult_WizardTitle;
			this.headerView.Image = Managers.ImageResources.RibbonEditBatchActionLarge;
			this.DialogHost.CancelButton.Hidden = true;
		}

		public new BatchActionResultView View
		{
			get
			{
				// The cast throws InvalidCastException if the nib's root view is not a
				// BatchActionResultView.
				return (BatchActionResultView)base.View;
			}
		}
	}
}
