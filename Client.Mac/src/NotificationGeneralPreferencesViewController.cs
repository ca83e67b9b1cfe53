/*
 * Builds the Notification page of the preferences window in code, with a dashboard-warnings box
 * that holds a checkbox and a restore button. Both controls are bound to the exported
 * restoreWarningsEnabled flag: the checkbox shows and sets it, and the button is enabled only
 * while it is true. The flag is recomputed from the hidden-warning lists whenever the window
 * becomes key and after each restore. LoadView must run before Release, because Release unhooks
 * the button handler that LoadView attaches.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class NotificationGeneralPreferencesViewController : BasePreferencesViewController
    {
        #region Private Fields

        /// <summary>
        /// Backs restoreWarningsEnabled, which is true while some license-related dashboard warning
        /// is hidden.
        /// </summary>
        private bool _restoreWarningsEnabled;
        /// <summary>
        /// Kept as a field so Release can detach the Activated handler attached in LoadView.
        /// </summary>
        private UIButtonCell _butRestoreLicenseWarnings;

        #endregion


        #region Constructors

        [Export ("initWithCoder:")]
        public NotificationGeneralPreferencesViewController(NSCoder coder) : base(coder)
        {
        }

        public NotificationGeneralPreferencesViewController() : base(nameof(NotificationGeneralPreferencesViewController))
        {
        }
        #endregion

        #region Properties

        public override NSImage Icon => NSImage.ImageNamed(AppkitConstants.NSImageNamePreferencesGeneral);

        [Export("restoreWarningsEnabled")]
        private bool RestoreWarningsEnabled
        {
            get
            {
                return _restoreWarningsEnabled;
            }
            set
            {
                // Posting the change under the exported key updates both bound controls at once.
                WillChangeValue("restoreWarningsEnabled");

                _restoreWarningsEnabled = value;

                DidChangeValue("restoreWarningsEnabled");
            }
        }

        #endregion

        #region Public Methods

        public override void LoadView()
        {
            // The page has no nib, so the view and the grid are created here and the grid is
            // embedded under the view at the end.
            View = new BaseView();

            var grid = new UIGrid.UIGrid(nameof(NotificationGeneralPreferencesViewController));

            // Box
            var boxDashboardWarnings = grid.CreateBox(UIResources.gbDashboardWarnings);

            var checkboxDisableLicenseWarnings = new UICheckBoxCell(UIResources.lblDisableLicenseWarnings);
            // Because the checkbox value is bound to the flag, ticking it by hand also enables the
            // restore button, without touching any stored warning.
            checkboxDisableLicenseWarnings.NativeButton.Bind("value", this, "restoreWarningsEnabled", null);
            boxDashboardWarnings.CreateCheckboxRow(checkboxDisableLicenseWarnings);

            _butRestoreLicenseWarnings = new UIButtonCell(UIResources.butRestoreLicenseWarnings);
            _butRestoreLicenseWarnings.NativeButton.Bind("enabled", this, "restoreWarningsEnabled", null);

            _butRestoreLicenseWarnings.Activated += OnRestoreLicenseWarningsActivated;

            var uiRow_Restore = boxDashboardWarnings.CreateStandardRow(_butRestoreLicenseWarnings);

            // Embed Grid
            grid.EmbedUnder(View);
        }

        public override bool Release()
        {
            // If the base refuses release, the handler stays attached and false is passed on.
            if (base.Release() == false)
            {
                return false;
            }

            _butRestoreLicenseWarnings.Activated -= OnRestoreLicenseWarningsActivated;

            return true;
        }

        public override void UpdateWhenWindowIsKey()
        {
            // Recomputing on each activation picks up changes made to the hidden-warning lists
            // while the window was not key.
            EnableRestoreWarnings();
        }

        public void EnableRestoreWarnings()
        {
            // The flag is true if any entry in either hidden-warning list starts with one of the
            // three license-related prefixes. For example, one entry beginning with
            // RDM.LicenseManager in the option extension list is enough. Empty lists give false,
            // which disables the button and clears the checkbox.
            RestoreWarningsEnabled = OptionManager.OptionExtension.HiddenWarnings.Any(w => w.StartsWith("Kernel.LicensingService")) ||
                                        OptionManager.OptionExtension.HiddenWarnings.Any(w => w.StartsWith("Kernel.ApplicationInfo")) ||
                                        OptionManager.OptionExtension.HiddenWarnings.Any(w => w.StartsWith("RDM.LicenseManager")) ||
                                        DashboardWarningManager.HiddenWarnings.Any(w => w.StartsWith("Kernel.LicensingService")) ||
                                        DashboardWarningManager.HiddenWarnings.Any(w => w.StartsWith("Kernel.ApplicationInfo")) ||
                                        DashboardWarningManager.HiddenWarnings.Any(w => w.StartsWith("RDM.LicenseManager"));
        }
        #endregion

        #region Protected func

        protected override void Initialize()
        {
            Title = UIResources.gbNotification;

            base.Initialize();
        }

        #endregion

        #region Private Methods

        private void OnRestoreLicenseWarningsActivated(object sender, EventArgs e)
        {
            // The handler restores the hidden license warnings, reloads the root dashboard HTML,
            // and recomputes the flag so the bound controls reflect what is still hidden. It then
            // refreshes the main form's dashboard.
            RegistrationManager.RestoreLicensesDashboardWarnings();
            Kernel.EmbeddedViewService.LoadRootDashboardHtml(false);
            EnableRestoreWarnings();
            ((IMainForm)GlobalManager.MainForm).RefreshDashboard();
        }

        #endregion
    }
}
