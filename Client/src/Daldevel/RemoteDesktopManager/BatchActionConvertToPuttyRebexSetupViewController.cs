/*
 * Wizard step view controller for choosing the connection type of a batch conversion to
 * PuttyRebex. The nib binds a cached array of the enum's values and writes the chosen value model
 * back through an exported setter. The controller keeps that choice as a typed enum for callers
 * reading ConnectionType. AwakeFromNib sets the header title and image.
 */
using System;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("BatchActionConvertToPuttyRebexSetupViewController")]
	public class BatchActionConvertToPuttyRebexSetupViewController : BaseViewController
	{
		#region Private/Protected Fields
		
		private NSArray _availableConnectionTypes;
		/// <summary>
		/// Holds default(BatchActionPuttyRebexConnectionType) until the bound selection writes a
		/// value.
		/// </summary>
		private BatchActionPuttyRebexConnectionType _connectionType;

        #endregion

		#region Constructors

        public BatchActionConvertToPuttyRebexSetupViewController (IntPtr handle) : base (handle)
		{
		}
		
		[Export("initWithCoder:")]
		public BatchActionConvertToPuttyRebexSetupViewController (NSCoder coder) : base(coder)
        {
		}

		public BatchActionConvertToPuttyRebexSetupViewController() : base("BatchActionConvertToPuttyRebexSetupViewController", NSBundle.MainBundle)
		{
		}
		
		#endregion
		
		#region Properties

        public BatchActionPuttyRebexConnectionType ConnectionType => _connectionType;

        public new BatchActionConvertToPuttyRebexSetupView View => (BatchActionConvertToPuttyRebexSetupView)base.View;

        [Export("availableConnectionTypes")]
        private NSArray AvailableConnectionTypes {
            get {
				// Filled on the first read only; later reads return the same cached array.
				if (this._availableConnectionTypes == null) {
					this._availableConnectionTypes = UIHelper.GetEnumValues<BatchActionPuttyRebexConnectionType>();
				}
				return this._availableConnectionTypes;
			}
		}

		[Export("connectionType")]
		Scaffolds.EnumValueModel ConnectionModel {
			set {
				WillChangeValue("_connectionType");
				
				// A missing model, or an integer outside the enum's defined members, falls back to
				// RebexAdvanced.
				if (value == null || !Enum.IsDefined(typeof(BatchActionPuttyRebexConnectionType), value.Value))
				{
					this._connectionType = BatchActionPuttyRebexConnectionType.RebexAdvanced;
				}
				else
				{
					this._connectionType = (BatchActionPuttyRebexConnectionType)value.Value;
				}

				DidChangeValue("_connectionType");
			}
        }

        #endregion
        #region Override Methods
        
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

            headerView.Title = UIResources.FrmBatchActionConvertToPuttyRebexSetup_WizardTitle;
            headerView.Image = ImageResources.RibbonEditBatchActionLarge;
        }

        #endregion

		/// <summary>
		/// Matches a model against the current selection by the enum's integer value.
		/// </summary>
		private bool AvailableConnectionTypeFilter(Scaffolds.EnumValueModel i)
		{
			return i.Value == (int)_connectionType;
		}

		#region Outlets

		/// <summary>
		/// Connected by nib loading, so it is usable from AwakeFromNib on; ReleaseDesignerOutlets
		/// disposes it and clears the reference.
		/// </summary>
		[Outlet]
		private HeaderView headerView { get; set; }

		private void ReleaseDesignerOutlets()
		{
			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}
		}

		#endregion
	}
}
