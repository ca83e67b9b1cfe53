/*
 * Shows the list of session recordings for one connection in an embedded tab. Connecting does
 * nothing, and Setup builds the list for the connection's engine.
 */
using Client.Views.DetailViews;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;


namespace Client.Views.Embedded
{
    public class EmbeddedRecordingView : BaseEmbeddedView
    {
        public EmbeddedRecordingView(Connection connection) :
            base(null)
        {
            // The title comes from this connection; Setup later replaces Connection with the one
            // it receives.
            this.Connection = connection;
            this.Title = UIResources.gbSessionRecording + " - " + this.Connection.GetNameExpanded();
        }
        public override bool Connect()
        {
            // There is no session to open, so connecting always succeeds.
            return true;
        }

        public override bool Setup(Connection connection, OpenConnectionMode mode)
        {
            this.Connection = connection;
            // The list is built for the connection's own engine, or the default engine, and added
            // to the view.
            this.ConnectionRecordingListView = new DetailViews.ConnectionRecordingListView(Connection.EngineOrDefault(), Connection);
            this.Add(this.ConnectionRecordingListView);
            return true;
        }
        private DetailViews.ConnectionRecordingListView ConnectionRecordingListView { get; set; }
    }
}
