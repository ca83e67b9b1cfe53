/*
 * Shows the offline-mode password dialog with a header and an extra Clear button, which the dialog
 * host receives through AdditionalDialogControls. LoadView fills in the header and the button and
 * hides the button unless IsForceClearVisible was set beforehand. Only then does it call the base
 * LoadView. Clicking Clear asks for confirmation and deletes all offline files if the user
 * confirms. The dialog then closes whether or not the user confirmed.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("OfflinePasswordViewController")]
    /// <summary>
    /// Represents the controller for enabling offline mode.
    /// </summary>
    public class OfflinePasswordViewController : BasePasswordViewController
    {
        #region Private Fields

        /// <summary>
        /// One button instance lives as long as the controller; AdditionalDialogControls returns it
        /// in a new array on each call.
        /// </summary>
        private readonly NSButton _clearNSButton = new NSButton();

        private bool _isForceClearVisible;
        private string _password;

        #endregion

        #region Constructors

        // Called when created from unmanaged code
        public OfflinePasswordViewController(IntPtr handle)
            : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public OfflinePasswordViewController(NSCoder coder)
            : base(coder)
        {
        }

		// Call to load from the XIB/NIB file
		public OfflinePasswordViewController()
            : base("OfflinePassword")
        {
        }

        #endregion

        #region Outlets

        [Outlet]
		private Client.HeaderView headerView { get; set; }

		void ReleaseDesignerOutlets ()
		{
			// Disposes the header outlet and sets it to null, so a repeated call does nothing
			// more.
			if (headerView != null) {
				headerView.Dispose ();
				headerView = null;
			}
		}

		#endregion

		#region Properties

		#region Accessors

        public new OfflinePasswordView View => (OfflinePasswordView) base.View;

		public override IEnumerable<NSControl> AdditionalDialogControls
		{
			get
			{
				return new[]
				{
					_clearNSButton
				};
			}
		}

        #endregion

        /// <summary>
        /// Read only once, in LoadView, so it must be set before the view loads. Later changes do
        /// not show or hide the button.
        /// </summary>
        [Export ("isForceClearVisible")]
        public bool IsForceClearVisible
        {
            get { return _isForceClearVisible; }
            set { _isForceClearVisible = value; }
        }

        [Export ("password")]
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

		#endregion

		#region Overrides

		public override void LoadView()
        {
            headerView.Title = UIResources.FrmOfflinePassword_WizardTitle;
            headerView.Image = ImageResources.RibbonLockLarge;

            _clearNSButton.Title = UIResources.butClear;
            _clearNSButton.BezelStyle = NSBezelStyle.Rounded;
            _clearNSButton.Bordered = true;
            _clearNSButton.Font = NSFont.SystemFontOfSize(13);
            _clearNSButton.SetButtonType(NSButtonType.MomentaryPushIn);
            _clearNSButton.Activated += (sender, args) =>
            {
                if (Kernel.UIService.ShowConfirmationMessage(MsgResources.AreYouSureYouWantToDelete,
                    false, System.Windows.Forms.MessageBoxIcon.Warning))
                {
                    // Runs only when the user accepts the warning prompt.
                    OfflineManager.ClearAllOfflineFiles();
                }

                // Closes the dialog after either answer, as long as a DialogHost is set.
                if (DialogHost != null)
                {
                    DialogHost.Close();
                }
            };

            // Set before base.LoadView, so the button's visibility is fixed when the view is
            // built.
            _clearNSButton.Hidden = !IsForceClearVisible;

            base.LoadView();
        }

        #endregion
    }
}
