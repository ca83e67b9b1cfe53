/*
 * Maps one three-state override value, PinEmbeddedMode, onto two check boxes: one says whether the
 * value is overridden at all, and the other holds the overridden value. LoadConnectionInControls
 * and SaveConnectionFromControls are exact inverses of each other. The constructor loads the
 * controls first and then sets sensitivity, so the second box starts enabled only when the
 * override is on.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Connections.Overrides
{
    public sealed class ConnectionOverrideAdvancedSettingsView : BaseConnectionOverrideView
    {
        // Advanced
        [Builder.Object] private readonly CheckButton chkOverrideMore = default;
        [Builder.Object] private readonly CheckButton chkKeepTabPageOpenedOnDisconnect = default;
		
		public ConnectionOverrideAdvancedSettingsView(ConnectionEngine engine, Connection connection, BaseConnectionOverride connectionOverride, ConnectionOverrideMode overrideMode)
            : base(connection, connectionOverride, overrideMode)
        {
			LoadConnectionInControls(connectionOverride);
			SetControlStates(this, EventArgs.Empty);
        }

        public override bool LoadConnectionInControls(BaseConnectionOverride connectionOverride)
        {
            // Default means "not overridden", so both boxes are cleared. For example, True gives
            // override checked and keep checked, while False gives override checked and keep
            // unchecked.
            if (connectionOverride.PinEmbeddedMode == DefaultBoolean.Default)
            {
                chkOverrideMore.Active = false;
                chkKeepTabPageOpenedOnDisconnect.Active = false;
            }
            else
            {
                chkOverrideMore.Active = true;
                chkKeepTabPageOpenedOnDisconnect.Active = (connectionOverride.PinEmbeddedMode == DefaultBoolean.True);
            }
			
            return true;
        }

        public override bool SaveConnectionFromControls(BaseConnectionOverride newConnectionOverride)
        {
            // When the override box is off, Default is always written whatever the second box
            // shows, so a tick left in the disabled keep-open box is discarded.
            if (chkOverrideMore.Active)
            {
                newConnectionOverride.PinEmbeddedMode = (chkKeepTabPageOpenedOnDisconnect.Active) ? DefaultBoolean.True : DefaultBoolean.False;
            }
            else
            {
                newConnectionOverride.PinEmbeddedMode = DefaultBoolean.Default;
            }

            return true;
        }

        private void SetControlStates(object sender, EventArgs args)
        {
            // The keep-open box can only be edited while the override box is checked.
            chkKeepTabPageOpenedOnDisconnect.Sensitive = chkOverrideMore.Active;
        }
    }
}
