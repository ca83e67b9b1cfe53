/*
 * Edits a connection's server home page URL: the field is loaded from the connection's
 * MetaInformation on construction and written back unchanged on save, which always succeeds. The
 * web-search handler opens the field's text in a browser after replacing variables with the loaded
 * connection's values.
 */
namespace Client.Views.Connections
{
    using Client.Utils;
    using Daldevel.RemoteDesktopManager.Business;
    using static Daldevel.RemoteDesktopManager.Kernel;
    using Daldevel.RemoteDesktopManager.Managers;
    using Gtk;

    public class ConnectionHomePageSettingsView : BaseConnectionSettingsView
    {
        [Builder.Object]
        private readonly Entry txtHomePage;

        public ConnectionHomePageSettingsView(Connection connection) : base(connection)
        {
            this.LoadSettings();
        }

        /// <summary>
        /// No validation: any text, including an empty string, is stored and true is returned.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            connectionToSave.MetaInformation.ServerHomePageUrl = this.txtHomePage.Text;
            return true;
        }

        private void LoadSettings()
        {
            this.txtHomePage.Text = this.Connection.MetaInformation.ServerHomePageUrl;
        }

        #region UI Events

        private void OnWebSearch(object sender, System.EventArgs args)
        {
            WebBrowserService.OpenBrowser(VariableManager.ReplaceVariables(this.txtHomePage.Text, this.Connection));
        }

        #endregion
    }
}
