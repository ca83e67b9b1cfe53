/*
 * Runs a dialog for entering or editing one recovery code. The controller wraps either a new
 * RecoveryCodeItem or a clone of a given one in a RecoveryCodeItemModel, which the nib reaches
 * through the exported key. Callers read RecoveryItemModel after the sheet returns OK.
 * OnBeforeOKClick rejects OK while the code is empty.
 */
using System;
using AppKit;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Client
{
	[Register ("EditRecoveryCodeViewController")]
	public partial class EditRecoveryCodeViewController : BaseViewController
    {
        private readonly RecoveryCodeItemModel _recoveryItemModel;

		public EditRecoveryCodeViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public EditRecoveryCodeViewController (NSCoder coder) : base (coder)
		{
		}

        public EditRecoveryCodeViewController() : base("EditRecoveryCodeView", NSBundle.MainBundle)
        {
            _recoveryItemModel = new RecoveryCodeItemModel(new RecoveryCodeItem());
        }

        public EditRecoveryCodeViewController(RecoveryCodeItem recoveryCodeItem) : base("EditRecoveryCodeView", NSBundle.MainBundle)
        {
            // The dialog edits the result of Clone rather than the passed item; the list
            // controller takes this model only on OK.
            _recoveryItemModel = new RecoveryCodeItemModel(recoveryCodeItem.Clone());
        }

        public EditRecoveryCodeView View
        {
            get
            {
                return (EditRecoveryCodeView)base.View;
            }
        }
        /// <summary>
        /// Exported so the nib's bindings can reach the model under the key recoveryItemModel.
        /// </summary>
        [Export("recoveryItemModel")]
        public RecoveryCodeItemModel RecoveryItemModel => _recoveryItemModel;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
            hvEditRecoveryCodes.Title = UIResources.gbRecoveryCode;
            hvEditRecoveryCodes.Image = ImageResources.CredentialOTPLarge;
		}

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // A null or empty code shows a validation message and returns false, so OK is refused
            // until a code is entered.
            if (string.IsNullOrEmpty(RecoveryItemModel.Code))
            {
                UIService.ShowValidationMessage(MsgResources.RecoveryCodeIsRequired);
                return false;
            }
            return true;
        }
    }
}
