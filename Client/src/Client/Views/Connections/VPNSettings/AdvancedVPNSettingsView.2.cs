/*
 * Edits the advanced VPN options of one connection. The constructor copies Connection.VPN values
 * into the builder-bound controls, and SaveInConnection writes them back to the connection it is
 * given. SetControlStates enables or disables controls from the checkbox states and VPNEnabled. A
 * close-after time of 0 stands for off, so the close-after checkbox and its spin button share one
 * stored number. Both toggle handlers only re-run SetControlStates.
 */
using Client.Core.Services;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Presenters.Connections.Settings.VPN;
using Daldevel.Utils;
using Gtk;
using System;

namespace Client.Views.Connections.VPNSettings
{
    public class AdvancedVPNSettingsView : BaseConnectionSettingsView
    {
        [Builder.Object] private readonly CheckButton chkGoOfflineOnConnect;

        [Builder.Object] private readonly CheckButton chkCloseConnectionAfterTime;

        [Builder.Object] private readonly SpinButton sbCloseConnectionAfterTime;

        [Builder.Object] private readonly CheckButton chkGoOnlineDisconnectAfter;

        [Builder.Object] private readonly SpinButton sbGoOnlineOnDisconnectDelay;

        [Builder.Object] private readonly SpinButton sbAfterExecuteWait;

        public AdvancedVPNSettingsView(Connection connection) : base(connection, ConnectionEditMode.Normal)
        {
            // SetControlStates is not called here, so the controls' sensitivity follows the loaded
            // values only once it or a toggle handler runs.
            this.LoadInControls();
        }

        #region IAdvancedVPNSettingsView

        public bool VPNEnabled { get; set; }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            connectionToSave.VPN.GoOfflineOnConnect = this.chkGoOfflineOnConnect.Active;

            // Unchecking the box is saved as 0. For example, a stored 30 that the user unchecks is
            // saved as 0, and LoadInControls then leaves the box unchecked because 0 is not
            // greater than 0.
            if (!this.chkCloseConnectionAfterTime.Active)
            {
                this.sbCloseConnectionAfterTime.Value = 0;
            }

            connectionToSave.VPN.CloseConnectionAfterTime = (int)this.sbCloseConnectionAfterTime.ValueAsInt;

            connectionToSave.VPN.GoOnlineOnDisconnect = this.chkGoOnlineDisconnectAfter.Active;
            connectionToSave.VPN.AdapterIPWaitTime = (int)this.sbAfterExecuteWait.ValueAsInt;

            return true;
        }

        #endregion IAdvancedVPNSettingsView

        public void SetControlStates()
        {
            // The whole view is disabled when VPN is off or when the connection's VPN type is a
            // link descriptor; the two spin buttons are further gated by their own checkboxes.
            this.Sensitive = this.VPNEnabled && (!(Connection.VPN.VPNTypeDescriptor is VPNLinkTypeDescriptor));
            this.sbCloseConnectionAfterTime.Sensitive = this.chkCloseConnectionAfterTime.Active;
            this.sbGoOnlineOnDisconnectDelay.Sensitive = this.chkGoOnlineDisconnectAfter.Active;
        }

        private void LoadInControls()
        {
            this.chkGoOfflineOnConnect.Active = this.Connection.VPN.GoOfflineOnConnect;
            this.chkCloseConnectionAfterTime.Active = this.Connection.VPN.CloseConnectionAfterTime > 0;
            this.sbCloseConnectionAfterTime.Value = Connection.VPN.CloseConnectionAfterTime;
            this.chkGoOnlineDisconnectAfter.Active = this.Connection.VPN.GoOnlineOnDisconnect;
            this.sbAfterExecuteWait.Value = Connection.VPN.AdapterIPWaitTime;
        }

        private void OnCloseConnectionAfterToggle(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        private void OnGoOnlineDisconnectToggle(object sender, EventArgs args)
        {
            this.SetControlStates();
        }
    }
}
