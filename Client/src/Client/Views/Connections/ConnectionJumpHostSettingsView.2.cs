/*
 * Edits a connection's jump-host settings: whether it is a jump host, and, for a jump host,
 * whether to force a new session, whether to show a wait dialog, and the agent connection timeout.
 * The three dependent widgets are grouped under the jump-host check box. Loading reads the
 * dependent values only when the connection is a jump host. Saving writes either the widget values
 * or fixed values, so non-jump-host connections always carry the same stored settings.
 */
namespace Client.Views.Connections
{
    using Client.Utils;
    using Client.Views.Controls;
    using Daldevel.RemoteDesktopManager.Business;
    using Gtk;

    public class ConnectionJumpHostSettingsView : BaseConnectionSettingsView
    {
        [UI]
        private readonly CheckButton chkIsJumpHost;

        [UI]
        private readonly CheckButton chkForceNewSession;

        [UI]
        private readonly CheckButton chkShowWaitRDMAgent;

        [UI]
        private readonly SpinButton spinTimeout;

        /// <summary>
        /// Delegates with a null engine.
        /// </summary>
        public ConnectionJumpHostSettingsView(Connection connection) : this(null, connection)
        {
        }

        public ConnectionJumpHostSettingsView(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine, Connection connection) : base(engine, connection)
        {
            var groupEdit = new WidgetGroup(this.chkForceNewSession, this.chkShowWaitRDMAgent, this.spinTimeout)
            {
                MainToggleWidget = this.chkIsJumpHost
            };

            this.LoadConnection();
        }

        private void LoadConnection()
        {
            this.chkIsJumpHost.Active = this.Connection.MetaInformation.IsJumpHost;

            // Dependent widgets keep their initial values when the connection is not a jump host.
            if (this.chkIsJumpHost.Active)
            {
                this.spinTimeout.Value = this.Connection.MetaInformation.AgentConnectionTimeOut;

                this.chkShowWaitRDMAgent.Active = this.Connection.MetaInformation.JumpShowWaitDialog;
                this.chkForceNewSession.Active = this.Connection.MetaInformation.JumpForceNewSession;
            }
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            connectionToSave.MetaInformation.IsJumpHost = this.chkIsJumpHost.Active;

            // When the box is unchecked, the dependent widgets are ignored and fixed values are
            // written: wait dialog on, no forced new session, and a timeout of -1. The method
            // always returns true.
            if (connectionToSave.MetaInformation.IsJumpHost)
            {
                connectionToSave.MetaInformation.JumpShowWaitDialog = this.chkShowWaitRDMAgent.Active;
                connectionToSave.MetaInformation.JumpForceNewSession = this.chkForceNewSession.Active;
                connectionToSave.MetaInformation.AgentConnectionTimeOut = this.spinTimeout.ValueAsInt;
            }
            else
            {
                connectionToSave.MetaInformation.JumpShowWaitDialog = true;
                connectionToSave.MetaInformation.JumpForceNewSession = false;
                connectionToSave.MetaInformation.AgentConnectionTimeOut = -1;
            }

            return true;
        }
    }
}
