/*
 * Shows the notice that the free upgrade period is over, with a "don't show again" checkbox that
 * the dialog host places beside its own buttons. Continue and Renew save the checkbox into the
 * options and close with OK; Renew also starts the purchase. Enter-new-serial closes with None and
 * leaves the option untouched, so the caller can tell the outcomes apart by the dialog result.
 */
using System;
using System.Collections.Generic;
using Foundation;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("FreeUpgradePeriodOverMessageViewController")]
    public class FreeUpgradePeriodOverMessageViewController : BaseViewController
    {
        private NSButton _dontShowAgainCheckbox;

        #region Constructors

        public FreeUpgradePeriodOverMessageViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public FreeUpgradePeriodOverMessageViewController(NSCoder coder) : base(coder)
        {
        }

        public FreeUpgradePeriodOverMessageViewController() : base("FreeUpgradePeriodOverMessageViewController", NSBundle.MainBundle)
        {
        }

        protected override void Initialize()
        {
	        base.Initialize();

            // Built in code rather than in the XIB because it is handed to the host through
            // AdditionalDialogControls and drawn in the host's button area.
            _dontShowAgainCheckbox = new NSButton
            {
                AllowsMixedState = false,
                Bordered = true,
                Title = UIResources.lblDontShowAgain
            };

            // The Switch type turns the button into a checkbox, so its State reads On or Off.
            _dontShowAgainCheckbox.SetButtonType(NSButtonType.Switch);
		}
        #endregion

		#region Outlets

		[Outlet]
        NSButton test { get; set; }

        #endregion

        #region Public Properties

        /// <summary>
        /// Returns the checkbox created in Initialize; it is null if Initialize has not run.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new NSButton[] { _dontShowAgainCheckbox };
        
		public new FreeUpgradePeriodOverMessageView View => (FreeUpgradePeriodOverMessageView)base.View;

        #endregion

        #region Overrides

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

            if (DialogHost != null)
            {
				// Hides the host's cancel button; OK is the remaining exit, with its title taken
				// from butCancel.
				DialogHost.CancelButton.Hidden = true;
				DialogHost.OKButton.Title = UIResources.butCancel;
            }
		}

		#endregion

        #region Actions

        [Action("butContinueWithThisVersionClick:")]
        private void ContinueWithThisVersionClick(NSObject sender)
        {
            // Saves the option as true only when the checkbox is On; any other state clears it.
            OptionManager.Options.DontShowFreeUpgradePeriodOver = _dontShowAgainCheckbox.State == NSCellStateValue.On;

            if (DialogHost != null)
            {
                DialogHost.Close(System.Windows.Forms.DialogResult.OK);
            }
        }

        [Action("butEnterNewSerialClick:")]
        private void EnterNewSerialClick(NSObject sender)
        {
            if (DialogHost != null)
            {
                // None marks this outcome, unlike the OK returned by the other two actions, and
                // the option is not saved here.
                DialogHost.Close(System.Windows.Forms.DialogResult.None);
            }
        }

        [Action("butRenewEnterpriseEditionClick:")]
        private void RenewEnterpriseEditionClick(NSObject sender)
        {
            OptionManager.Options.DontShowFreeUpgradePeriodOver = _dontShowAgainCheckbox.State == NSCellStateValue.On;

            // The option is saved before the purchase starts, so it is stored even if Buy fails.
            Kernel.RegistrationService.Buy();

            if (DialogHost != null)
            {
                DialogHost.Close(System.Windows.Forms.DialogResult.OK);
            }
        }

        #endregion

        void ReleaseDesignerOutlets()
        {
            // Disposes the outlet and clears the reference so a repeated release does nothing.
            if (test != null)
            {
                test.Dispose();
                test = null;
            }
        }
    }
}
