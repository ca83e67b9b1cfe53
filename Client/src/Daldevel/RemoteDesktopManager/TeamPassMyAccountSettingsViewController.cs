/*
 * Edits the user-level TeamPass API key kept in DataSourceService.UserSettings, the same key the
 * credential settings dialog uses when personal credentials are on. AwakeFromNib copies the stored
 * key into the text field, and OnBeforeOKClick writes the field back.
 */
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using System;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager
{
    [Register("TeamPassMyAccountSettingsViewController")]
    public class TeamPassMyAccountSettingsViewController : BaseViewController
    {
        #region Outlets
        [Outlet]
        Client.HeaderView headerView { get; set; }

        [Outlet]
        NSTextField txtApiKey { get; set; }
        #endregion

        public TeamPassMyAccountSettingsView View => (TeamPassMyAccountSettingsView)base.View;

        public TeamPassMyAccountSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public TeamPassMyAccountSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the nib of the same name from the main bundle.
        /// </summary>
        public TeamPassMyAccountSettingsViewController() : base(nameof(TeamPassMyAccountSettingsViewController), NSBundle.MainBundle)
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            headerView.Title = UIResources.FrmTeamPassMyAccountSettings_WizardTitle;
            headerView.Image = ImageResources.CredentialTeampassLarge;
            // The field is filled once at load, so later changes to UserSettings do not show in
            // it.
            txtApiKey.StringValue = DataSourceService.UserSettings.TeamPassApiKey;
        }

        public override bool OnBeforeOKClick()
        {
            // Saves whatever the field holds, including an empty string, and always lets OK
            // proceed.
            DataSourceService.UserSettings.TeamPassApiKey = txtApiKey.StringValue;
            return true;
        }

        void ReleaseDesignerOutlets()
        {
            if (txtApiKey != null)
            {
                txtApiKey.Dispose();
                txtApiKey = null;
            }

            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }
        }
    }
}
