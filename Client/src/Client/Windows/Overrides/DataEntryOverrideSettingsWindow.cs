/*
 * Override window for a data entry with one credential page, titled General. The page's data is
 * loaded from the override and written back to it on save.
 */
using Client.Helpers;
using Client.Interfaces;
using Client.Views.Connections.Overrides;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

namespace Client.Windows.Overrides
{
    public class DataEntryOverrideSettingsWindow : BaseConnectionOverrideSettingsWindow
    {
        private readonly CredentialOverrideSettingsView credentialView;

        #region Construtor

        public DataEntryOverrideSettingsWindow(BaseConnectionOverride connectionOverride, Connection connection, ConnectionOverrideMode overrideMode, bool supportPamCredentials = false)
            : base(connectionOverride, connection, overrideMode, supportPamCredentials)
        {
            // This read of ConnectionOverride creates the override when none was passed in, so the
            // field used two lines below is not null.
            credentialView = new CredentialOverrideSettingsView(connection, ConnectionOverride, this.overrideMode);
            credentialView.ShowPamCredentials = this.supportPamCredentials;
            // The override fills the page's CredentialOverrideData before the page loads its
            // controls.
            this.connectionOverride.LoadCredentialInControls(credentialView.CredentialOverrideData);
            credentialView.LoadConnectionInControls(ConnectionOverride);
            AddPage(credentialView, UIResources.lblGeneral, ImageResources.GetSvgSmallImage(SvgNames.GeneralSettings, ImagePaletteType.Standard).ToPixbuf());

            SelectFirstPage();
        }

        #endregion

        #region Protected function

        /// <summary>
        /// After each page's general save, the credential page's data is also copied into the
        /// override with SaveCredentialFromControls. Then the base method answers Ok and hides the
        /// dialog.
        /// </summary>
        protected override void Save(BaseConnectionOverride newConnectionOverride)
        {
            foreach (var child in settingsStack.Children)
            {
                if (child is not IConnectionOverrideSettingPage settingPage)
                {
                    return;
                }

                settingPage.SaveConnectionFromControls(newConnectionOverride);

                // Reference identity ties this copy to credentialView specifically.
                if (settingPage is CredentialOverrideSettingsView credentialOverrideSettingsView && ReferenceEquals(credentialOverrideSettingsView, credentialView))
                {
                    newConnectionOverride.SaveCredentialFromControls(credentialView.CredentialOverrideData);
                }
            }

            base.Save(newConnectionOverride);
        }

        #endregion
    }
}
