/*
 * Edits the CyberArk PSM part of a connection override: a privileged account name, the PSM server
 * connection to jump through, and the connection component offered by that server. Loading fills
 * the check boxes and text, fills the server combo with every CyberArkPSM connection and selects
 * the stored one, then selects the stored component. Picking a server refills the component list
 * from that server's ComponentList. Saving refuses to continue when the PSM server override is on
 * but no component is chosen; otherwise it writes all five fields back.
 */
using System;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.Overrides
{
    using UIHelper = Client.Helpers.UIHelper;

    [OverrideSettingsViewForTypeDescriptor(typeof(CyberArkPSMConnectionTypeDescriptor))]
    public sealed partial class CyberArkPSMConnectionOverrideSettingsView : BaseConnectionOverrideView
    {
        #region Constants

        /// <summary>
        /// Column indexes in the combo box models. Components are matched on the name column,
        /// column 0.
        /// </summary>
        private const int COMBOBOX_COLUMN_NAME = 0;
        private const int COMBOBOX_COLUMN_VALUE = 1;


        /// <summary>
        /// Helpers that enable a widget only while its matching override check box is active.
        /// </summary>
        private void SetPrivilegedAccountSensitivity(Widget widget)
        {
            widget.Sensitive = this.chkOverridePrivilegedAccount.Active;
        }

        private void SetPSMServerSensitivity(Widget widget)
        {
            widget.Sensitive = this.chkOverridePSMServer.Active;
        }
        #endregion
        #region Fields

        [Builder.Object] private readonly CheckButton chkOverridePrivilegedAccount;
        [Builder.Object] private readonly CheckButton chkOverridePSMServer;
        [Builder.Object] private readonly Entry txtPrivilegedAccount;
        [Builder.Object] private readonly ComboBox cbConnectionComponent;
        [Builder.Object] private readonly ComboBox cbPSMServer;
        [Builder.Object] private readonly ListStore storeConnectionComponent;
        [Builder.Object] private readonly ListStore storePSMServer;
        [Builder.Object] private readonly SizeGroup sgPSMServer;
        [Builder.Object] private readonly SizeGroup sgPrivilegedAccount;

        #endregion

        #region Constructors

        public CyberArkPSMConnectionOverrideSettingsView(
            ConnectionEngine engine,
            Connection connection, 
            BaseConnectionOverride connectionOverride,
            ConnectionOverrideMode overrideMode) : base(connection, connectionOverride, overrideMode)
        {
            this.LoadConnectionInControls(connectionOverride);
        }

        #endregion

        #region Functions


        /// <summary>
        /// The steps run in order: the check boxes and text first, then the server list with its
        /// stored selection, then the component, then control states, so each later step sees the
        /// values set before it.
        /// </summary>
        public override bool LoadConnectionInControls(BaseConnectionOverride connectionOverride)
        {
            this.chkOverridePrivilegedAccount.Active = connectionOverride.OverrideCyberArkPrivilegedAccount;
            this.txtPrivilegedAccount.Text = connectionOverride.CyberArkPrivilegedAccount;
            this.chkOverridePSMServer.Active = connectionOverride.OverrideCyberArkJumpConnectionID;

            this.LoadPSMServers(connectionOverride.CyberArkJumpConnectionID);
            this.SetComponent(connectionOverride.CyberArkConnectionComponent);
            this.SetControlStates(this, EventArgs.Empty);

            return true;
        }

        /// <summary>
        /// The check happens before anything is written, so a false return leaves
        /// connectionOverride untouched. For example, with the PSM server box checked and no
        /// component selected, the user sees the "connection component is required" error and
        /// nothing is saved.
        /// </summary>
        public override bool SaveConnectionFromControls(BaseConnectionOverride connectionOverride)
        {
            if (this.chkOverridePSMServer.Active && this.cbConnectionComponent.GetSelectedValue<string>() == null)
            {
                UIManager.ShowErrorMessage(MsgResources.TheConnectionComponentIsRequired);
                return false;
            }

            connectionOverride.CyberArkPrivilegedAccount = this.txtPrivilegedAccount.Text;
            // Stored as the selected connection's ID in string form, or null when no server is
            // selected.
            connectionOverride.CyberArkJumpConnectionID = cbPSMServer.GetSelectedValue<Connection>()?.ID.ToString();
            connectionOverride.CyberArkConnectionComponent = cbConnectionComponent.GetSelectedValue<string>();
            connectionOverride.OverrideCyberArkJumpConnectionID = chkOverridePSMServer.Active;
            connectionOverride.OverrideCyberArkPrivilegedAccount = chkOverridePrivilegedAccount.Active;

            return true;
        }
        /// <summary>
        /// With no server selected this returns before clearing, so the previous component rows
        /// stay in the store. Otherwise the store is emptied and refilled with one row per entry of
        /// the server's ComponentList.
        /// </summary>
        private void LoadComponents()
        {
            var psmServer = cbPSMServer.GetSelectedValue<Connection>();

            if (psmServer == null)
                return;

            this.storeConnectionComponent.Clear();

            foreach (var cmp in psmServer.CyberArkPSM.ComponentList)
            {
                this.storeConnectionComponent.AppendValues(cmp);
            }
        }

        /// <summary>
        /// Only connections whose type is CyberArkPSM are offered. The stored ID is matched against
        /// each ID's string form with an ordinal, case-sensitive comparison; when nothing matches,
        /// no server is selected.
        /// </summary>
        private void LoadPSMServers(string cyberArkJumpConnectionID)
        {
            UIHelper.LoadCredentialSessions(this.Engine, this.cbPSMServer, ConnectionManager.Connections.Where(c=> c.ConnectionType == ConnectionType.CyberArkPSM).ToArray(), false, false);
            this.cbPSMServer.SelectValue(conn => conn.ID.ToString().Equals(cyberArkJumpConnectionID, StringComparison.Ordinal));
        }

        #endregion

        #region Event Handlers

        private void OnPSMServerChanged(object sender, EventArgs args)
        {
            LoadComponents();
        }

        /// <summary>
        /// Does nothing while the component store is empty, so it relies on the store already
        /// holding the selected server's components, as LoadComponents fills it.
        /// </summary>
        private void SetComponent(string component)
        {
            if (this.storeConnectionComponent.IterNChildren() <= 0)
            {
                return;
            }

            this.cbConnectionComponent.SelectValue(component, COMBOBOX_COLUMN_NAME);
        }
        #endregion
    }

}
