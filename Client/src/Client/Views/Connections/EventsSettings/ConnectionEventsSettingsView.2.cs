/*
 * Groups the four connection event editors (before and after opening, before and after closing) as
 * pages of one notebook, each page built on this view's Connection. A save passes the target
 * connection to every page in order and stops at the first page that refuses.
 */
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Connections.EventsSettings
{
    public class ConnectionEventsSettingsView : BaseConnectionSettingsView
    {
        [Builder.Object]
        private readonly Notebook notebook;

        /// <summary>
        /// Passes a null engine to the full constructor.
        /// </summary>
        public ConnectionEventsSettingsView(Connection connection)
            : this(null, connection)
        {
        }

        public ConnectionEventsSettingsView(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine, Connection connection)
            : base(engine, connection, Daldevel.RemoteDesktopManager.ConnectionEditMode.Edition)
        {
            ////Notebook
            this.notebook.AppendPage(new ConnectionEventsSettingsBeforeOpenView(this.Connection), new Label(UIResources.lblBeforeConnect));
            this.notebook.AppendPage(new ConnectionEventsSettingsAfterOpenView(this.Connection), new Label(UIResources.lblAfterConnect));
            this.notebook.AppendPage(new ConnectionEventsSettingsBeforeCloseView(this.Connection), new Label(UIResources.lblBeforeDisconnect));
            this.notebook.AppendPage(new ConnectionEventsSettingsAfterCloseView(this.Connection), new Label(UIResources.lblAfterDisconnect));
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Iterates the notebook's child widgets; any child that is not a settings page is
            // skipped, and the first page that returns false stops the save with false.
            foreach (object item in this.notebook)
            {
                if (item is IConnectionSettingPage connectionSettingPage && !connectionSettingPage.SaveInConnection(connectionToSave))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
