namespace Daldevel.RemoteDesktopManager
{
    using Client.Scaffolds;

    using Foundation;

    /// <summary>
    /// The names the batch editors bind: the edited entry, and whether the page is active (their override
    /// check box); they hand on to ConnectionModel and Enabled.
    /// </summary>
    public partial class ConnectionEventsViewController
    {
        [Export("Connection")]
        public ConnectionModel Connection
        {
            get { return this.ConnectionModel; }
            set { this.ConnectionModel = value; }
        }

        [Export("IsContext")]
        public bool IsContext
        {
            get { return this.Enabled; }
            set { this.Enabled = value; }
        }
    }
}
