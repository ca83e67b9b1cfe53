/*
 * Preferences page for dashboard license warnings, built in code with UIGrid instead of a nib.
 * LoadView creates one box that holds a checkbox bound to the "notificationsDisabled" key and a
 * restore button whose enabled state is bound to restoreWarningsEnabled. EnableRestoreWarnings
 * recomputes that flag from two lists of hidden warnings each time the window becomes key and
 * again after a restore. The restore handler restores the warnings, reloads the dashboard HTML,
 * updates the flag and refreshes the main form's dashboard. Release unhooks the button handler.
 */
using System;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.OptionManager;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using static Daldevel.RemoteDesktopManager.Kernel;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    public class NotificationGeneralPreferencesViewController : BasePreferencesViewController
    {
        /// <summary>
        /// Kept as a field so Release can detach the handler that LoadView attached.
        /// </summary>
        private UIButtonCell buttonRestoreDashboardWarnings;

        [Export("initWithCoder:")]
        public NotificationGeneralPreferencesViewController(NSCoder coder) : base(coder)
        {
        }

        public NotificationGeneralPreferencesViewController() : base("NotificationGeneralPreferencesViewController")
        {
        }

        public override NSImage Icon
        {
            get
            {
                return NSImage.ImageNamed(Client.AppkitConstants.NSImageNamePreferencesGeneral);
            }
        }
        
        /// <summary>
        /// The Will/DidChangeValue calls let the restore button's enabled binding follow each
        /// assignment.
        /// </summary>
        [Export("restoreWarningsEnabled")]
        bool restoreWarningsEnabled
        {
            get { return _restoreWarningsEnabled; }
            set
            {
                WillChangeValue("restoreWarningsEnabled");
                _restoreWarningsEnabled = value;
                DidChangeValue("restoreWarningsEnabled");
            }
        }
        private bool _restoreWarningsEnabled;
		
        public override void LoadView()
        {
            // View has to exist before the grid is embedded under it at the end of this method.
            View = new Client.BaseView();

            UIGrid.UIGrid grid = new UIGrid.UIGrid("Dash Preferences");
            UIBox boxWarnings = grid.CreateBox(UIResources.gbDashboardWarnings);
            
            UICheckBoxCell checkboxWarnings = new UICheckBoxCell(UIResources.lblDisableLicenseWarnings);
            checkboxWarnings.NativeButton.Bind("value", this, "notificationsDisabled");
            boxWarnings.CreateCheckboxRow(checkboxWarnings);

            buttonRestoreDashboardWarnings = new UIButtonCell(UIResources.butRestoreLicenseWarnings, false);
            buttonRestoreDashboardWarnings.NativeButton.Bind(NSControl.EnabledBinding, this, "restoreWarningsEnabled");
            buttonRestoreDashboardWarnings.Activated += ButtonRestoreDashboardWarnings_Activated;
            boxWarnings.CreateStandardRow(buttonRestoreDashboardWarnings);
            
            grid.EmbedUnder(View as Client.BaseView);
        }

        public override bool Release()
        {
            if (!base.Release()) return false;
            
            buttonRestoreDashboardWarnings.Activated -= ButtonRestoreDashboardWarnings_Activated;
            
            return true;
        }
        
        /// <summary>
        /// Recomputed whenever the window becomes key, so the button follows changes made to the
        /// hidden-warning lists while this window was not key.
        /// </summary>
        public override void UpdateWhenWindowIsKey()
        {
            EnableRestoreWarnings();
        }

        public void EnableRestoreWarnings()
        {
            // True when any entry in either hidden-warning list starts with "license", "trial" or
            // "nag". A list that holds only "nagScreen" gives true, while two empty lists give
            // false and disable the button.
            restoreWarningsEnabled = OptionExtension.HiddenWarnings.Any(x => x.StartsWith("license")) 
                                     || OptionExtension.HiddenWarnings.Any(x => x.StartsWith("trial"))
                                     || OptionExtension.HiddenWarnings.Any(x => x.StartsWith("nag"))
                                     || DashboardWarningManager.HiddenWarnings.Any(x => x.StartsWith("license"))
                                     || DashboardWarningManager.HiddenWarnings.Any(x => x.StartsWith("trial"))
                                     || DashboardWarningManager.HiddenWarnings.Any(x => x.StartsWith("nag"));
        }

        protected override void Initialize()
        {
            Title = UIResources.gbNotification;
            base.Initialize();
        }
        
        void ButtonRestoreDashboardWarnings_Activated(object sender, EventArgs e)
        {
            // The warnings are restored before the flag is recomputed, so the button reflects the
            // lists after the restore and the dashboard shows the result.
            RegistrationManager.RestoreLicensesDashboardWarnings();
            
            EmbeddedViewService.LoadRootDashboardHtml(false);
            EnableRestoreWarnings();
            
            ((IMainForm)UIManager.FrmMain).RefreshDashboard();
        }
    }
}
