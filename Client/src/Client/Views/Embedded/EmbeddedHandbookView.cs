/*
 * Shows one connection's handbook as an embedded view. The constructor passes a null embedded
 * connection result to the base, stores the connection and builds the title. Setup adds a
 * ConnectionHandbookView and subscribes to its change event, so each edit refreshes the dashboard
 * documentation. CanClose refuses to close while that editor reports unsaved changes. CanClose
 * reads the editor that Setup creates, so Setup must run first.
 */
namespace Client.Views.Embedded
{
    using System;
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using DetailViews;
    using ConnectionHandbookView = Client.Views.DetailViews.ConnectionHandbookView;

    public class EmbeddedHandbookView : BaseEmbeddedView
    {
        private ConnectionHandbookView connectionHandbookView;

        /// <summary>
        /// Only the connection is known here; the title is set now, and the editor is created later
        /// in Setup.
        /// </summary>
        public EmbeddedHandbookView(Connection connection) : base((EmbeddedConnectionResult)null)
        {
            Connection = connection;
            // A null connection leaves the title untouched instead of failing.
            SetText(connection);
        }

        public override bool Setup(Connection connection, OpenConnectionMode mode)
        {
            this.Add(this.connectionHandbookView = new ConnectionHandbookView(connection));

            this.connectionHandbookView.HandbookChanged += this.OnHandbookChanged;

            return true;
        }

        public override bool CanClose
        {
            get
            {
                // When this is false, a message is shown and the close is blocked until the
                // changes are saved.
                if (!this.connectionHandbookView.Modified)
                {
                    return true;
                }

                UIManager.ShowMessage(MsgResources.UnabledToCloseWithUnsavedChanges);
                return false;
            }
        }

        public override void Close()
        {
            base.Close();
        }

        private void OnHandbookChanged(object sender, EventArgs e)
        {
            EmbeddedViewManager.Dashboard.RefreshDocumentation();
        }

        private void SetText(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            this.Title = UIResources.gbEmbeddedHandbookPrefix + connection.GetNameExpanded();
        }
    }
}
