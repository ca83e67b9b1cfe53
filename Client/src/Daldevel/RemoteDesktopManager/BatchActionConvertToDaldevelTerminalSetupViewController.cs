/*
 * Wizard step view controller that lets the user pick a connection type for a batch conversion. It
 * exposes the enum's values and the chosen value to the nib's bindings through exported keys. The
 * bound list is built once from the enum and cached. The selected value arrives as an enum value
 * model and is stored as the typed enum that callers read back through ConnectionType.
 * AwakeFromNib fills in the header's title and image once the outlets are connected.
 */
using System;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("BatchActionConvertToDaldevelTerminalSetupViewController")]
	public class BatchActionConvertToDaldevelTerminalSetupViewController : BaseViewController
	{
		#region Private/Protected Fields
		
		/// <summary>
		/// Built lazily on first read and then reused, so the binding gets the same array object
		/// each time.
		/// </summary>
		private NSArray _availableConnectionTypes;
		/// <summary>
		/// Starts as Ssh until the bound selection writes a value.
		/// </summary>
		private BatchActionDaldevelTerminalConnectionType _connectionType = BatchActionDaldevelTerminalConnectionType.Ssh;

        #endregion

		#region Constructors

        public BatchActionConvertToDaldevelTerminalSetupViewController (IntPtr handle) : base (handle)
		{
		}
		
		[Export("initWithCoder:")]
		public BatchActionConvertToDaldevelTerminalSetupViewController (NSCoder coder) : base(coder)
        {
		}

		public BatchActionConvertToDaldevelTerminalSetupViewController() : base("BatchActionConvertToDaldevelTerminalSetupViewController", NSBundle.MainBundle)
		{
		}
		
		#endregion
		
		#region Properties

        public BatchActionDaldevelTerminalConnectionType ConnectionType => _connectionType;

        public new BatchActionConvertToDaldevelTerminalSetupView View => (BatchActionConvertToDaldevelTerminalSetupView)base.View;

        /// <summary>
        /// Exported for the nib's bindings; the values come from UIHelper.GetEnumValues over the
        /// enum type.
        /// </summary>
        [Export("availableConnectionTypes")]
        private NSArray AvailableConnectionTypes {
            get {
				if (this._availableConnectionTypes == null) {
					this._availableConnectionTypes = UIHelper.GetEnumValues<BatchActionDaldevelTerminalConnectionType>();
				}
				return this._availableConnectionTypes;
			}
		}

		/// <summary>
		/// Write-only key: the binding pushes the selected model in, and callers read the result
		/// through ConnectionType.
		/// </summary>
		[Export("connectionType")]
		Scaffolds.EnumValueModel ConnectionModel {
			set {
				WillChangeValue("_connectionType");
				
				// A null model, or an integer that is not a defined member of the enum, falls back
				// to Default instead of being stored.
				if (value == null || !Enum.IsDefined(typeof(BatchActionDaldevelTerminalConnectionType), value.Value))
				{
					this._connectionType = BatchActionDaldevelTerminalConnectionType.Default;
				}
				else
				{
					this._connectionType = (BatchActionDaldevelTerminalConnectionType)value.Value;
				}

				DidChangeValue("_connectionType");
			}
        }

        #endregion
        #region Override Methods
        
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

            headerView.Title = UIResources.FrmBatchActionConvertToDaldevelTerminalSetup_WizardTitle;
            headerView.Image = ImageResources.RibbonEditBatchActionLarge;
        }

        #endregion

		/// <summary>
		/// True when the model's integer matches the current selection, compared through the enum's
		/// int value.
		/// </summary>
		private bool AvailableConnectionTypeFilter(Scaffolds.EnumValueModel i)
		{
			return i.Value == (int)_connectionType;
		}

		#region Outlets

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
