/*
 * Override window for a connection group with a single General page whose credential options
 * depend on the connection type. Saving writes every page into the override before closing with
 * Ok.
 */
using Client.Interfaces;
using Client.Views.Connections.Overrides;
using Client.Views.Connections.Overrides;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;


namespace Client.Windows.Overrides
{
    public class ConnectionGroupOverrideSettingsWindow : BaseConnectionOverrideSettingsWindow
    {
        private readonly ConnectionOverrideGeneralSettingsView generalView;

        #region Construtor

        public ConnectionGroupOverrideSettingsWindow(BaseConnectionOverride connectionOverride, Connection connection, ConnectionOverrideMode overrideMode, bool supportPamCredentials = false)
            : base(connectionOverride, connection, overrideMode, supportPamCredentials)
        {
            // True for every Terminal connection, whatever its subtype. Such connections hide the
            // existing-credentials choice.
            var isTerminalConnectionSsh = connectionType == ConnectionType.Terminal;
            var connectionTypeDescriptor = ConnectionTypeManager.Find(Engine, connectionType, connectionSubType);

            generalView = new ConnectionOverrideGeneralSettingsView(connection, ConnectionOverride, this.overrideMode);
            generalView.ShowPamCredentials = this.supportPamCredentials;
            // The display section is always hidden in this window, unlike in the full connection
            // window.
            generalView.ShowDisplay = false;
            // Whether the credential section is shown follows the type descriptor's
            // SupportCredentials flag.
            generalView.ShowCredential = connectionTypeDescriptor.SupportCredentials;
            generalView.ShowExistingCredentials = !isTerminalConnectionSsh;
            generalView.LoadConnectionInControls(ConnectionOverride);
            AddPage(generalView, UIResources.lblGeneral, ImageResources.GetSvgSmallImage(SvgNames.General, ImagePaletteType.Standard).ToPixbuf());

            SelectFirstPage();
        }

        #endregion

        #region Protected function

        /// <summary>
        /// Each setting page writes its controls into newConnectionOverride in stack order. After
        /// that, the base method answers Ok and hides the dialog.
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
            }

            base.Save(newConnectionOverride);
        }

        #endregion
    }
}
