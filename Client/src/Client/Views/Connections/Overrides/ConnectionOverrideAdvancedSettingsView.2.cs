/*
 * Shows the three-state PinEmbeddedMode value as two checkboxes: one says whether the value is
 * overridden, the other holds the overriding value. Loading maps Default to two unchecked boxes
 * and True or False to a checked override box plus the matching value box, and saving maps the
 * boxes back the same way. The constructor loads the controls first and then calls
 * SetControlStates, so the value checkbox starts enabled only when the override box is checked.
 */
using System;
using Client.ResourceInterface;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Connections.Overrides
{
    public sealed class ConnectionOverrideAdvancedSettingsView : BaseConnectionOverrideView
    {
        [UI] private readonly CheckButton chkOverrideMore = null;
        [UI] private readonly CheckButton chkKeepTabPageOpenedOnDisconnect = null;

        public ConnectionOverrideAdvancedSettingsView(Connection connection, BaseConnectionOverride connectionOverride, ConnectionOverrideMode overrideMode) : base(connection, connectionOverride, overrideMode)
        {
            LoadConnectionInControls(connectionOverride);
            SetControlStates(this, EventArgs.Empty);
        }

        public override bool LoadConnectionInControls(BaseConnectionOverride connectionOverride)
        {
            // Default means no override. For example, True loads as override checked and value
            // checked, and False as override checked and value unchecked.
            if (connectionOverride.PinEmbeddedMode == DefaultBoolean.Default)
            {
                this.chkOverrideMore.Active = false;
                this.chkKeepTabPageOpenedOnDisconnect.Active = false;
            }
            else
            {
                this.chkOverrideMore.Active = true;
                this.chkKeepTabPageOpenedOnDisconnect.Active = connectionOverride.PinEmbeddedMode == DefaultBoolean.True;
            }

            return true;
        }

        public override bool SaveConnectionFromControls(BaseConnectionOverride newConnectionOverride)
        {
            if (this.chkOverrideMore.Active)
            {
                // While the override box is checked, an unchecked value box stores an explicit
                // False rather than Default.
                newConnectionOverride.PinEmbeddedMode = this.chkKeepTabPageOpenedOnDisconnect.Active
                    ? DefaultBoolean.True
                    : DefaultBoolean.False;
            }
            else
            {
                newConnectionOverride.PinEmbeddedMode = DefaultBoolean.Default;
            }

            return true;
        }

        /// <summary>
        /// Has the event-handler signature, so it can be called directly with this and
        /// EventArgs.Empty as the constructor does.
        /// </summary>
        private void SetControlStates(object sender, EventArgs args)
        {
            this.chkKeepTabPageOpenedOnDisconnect.Sensitive = this.chkOverrideMore.Active;
        }
    }
}
