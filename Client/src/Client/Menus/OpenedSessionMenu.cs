/*
 * Wraps a Gtk context menu, loaded from a builder definition, around one opened connection. It
 * offers three actions: close that connection, focus the connection it was opened from, or run a
 * refresh callback supplied by the owner. The builder fills the marked fields and wires the
 * handlers before any of them run.
 */
using Client.Helpers;
using System;
using Gtk;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Menu = Gtk.Menu;

namespace Client.Menus
{
    public class OpenedSessionMenu : Menu
    {
        [Builder.ObjectAttribute]
        private readonly MenuItem mnuClose;
        [Builder.ObjectAttribute]
        private readonly MenuItem mnuFocusConnection;

        private readonly OpenedConnection openedConnection;

        public OpenedSessionMenu(OpenedConnection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// The base wraps the raw widget named "OpenedSessionMenu" from the builder, and
        /// Autoconnect then fills the attributed fields, so the fields can be used only after that
        /// call.
        /// </summary>
        private OpenedSessionMenu(OpenedConnection connection, Builder builder) : base(builder.GetRawOwnedObject("OpenedSessionMenu"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);
            this.openedConnection = connection;

            // Without a connection, close and focus have nothing to act on, so they are greyed out
            // and only refresh stays usable.
            if (connection == null)
            {
                mnuClose.Sensitive = false;
                mnuFocusConnection.Sensitive = false;
            }
        }

        /// <summary>
        /// Set by the owner and called from OnRefresh. When it is unset, refresh does nothing.
        /// </summary>
        public System.Action Refresh { private get; set; }

        private void OnClose(object sender, EventArgs args)
        {
            this.openedConnection?.Close();
        }

        private void OnFocus(object sender, EventArgs args)
        {
            // Looks the connection up by the opened session's ID in the data source engine, then
            // hands it to ConnectionManager to focus.
            var connection = EngineCurrencyManager.DataSourceEngine.FindConnection(openedConnection.ConnectionID, null);
            ConnectionManager.FocusConnection(connection);
        }

        private void OnRefresh(object sender, EventArgs args)
        {
            this.Refresh?.Invoke();
        }
    }
}
