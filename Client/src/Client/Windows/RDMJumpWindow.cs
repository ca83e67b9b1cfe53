/*
 * Edits the jump settings of a connection: a jump type, an optional linked RDP session, a
 * jump-host-only filter and a search string, all read back through the public properties after the
 * dialog returns. SetControlState runs at the end of construction and whenever the type or filter
 * changes; it shows the session grid only for RemoteSession and LocalEntry, shows the search field
 * only for Raw, and reloads the session combo for the first two types. LoadSessions draws from the
 * shared or private connection list depending on the type, drops the connection being edited and
 * reselects the saved linked connection.
 */
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Client.Windows
{
    using UIHelper = Client.Helpers.UIHelper;

    /// <summary>
    ///An editor for jump settings parameters
    /// </summary>
    public class RDMJumpWindow : BaseModalDialog
    {
        #region Design Fields

        [UI] private readonly ComboBox cbJumpSession = null;
        [UI] private readonly ComboBox cbJumpType = null;
        [UI] private readonly Button butBrowseSession = null;
        [UI] private readonly CheckButton chkFilterJumpHostOnly = null;
        [UI] private readonly Entry txtFindByName = null;
        [UI] private readonly Grid gridSession = null;
        [UI] private readonly ListStore storeJumpSession = null;
        [UI] private readonly ListStore storeJumpType = null;

        #endregion Design Fields

        /// <summary>
        /// ID of the connection being edited; null or Guid.Empty means nothing is removed from the
        /// session lists.
        /// </summary>
        private readonly Guid? currentConnectionId;
        /// <summary>
        /// Linked connection ID in string form, compared with each connection's ID.ToString() to
        /// restore the selection.
        /// </summary>
        private readonly string jumpConnnectionId;

        public RDMJumpWindow(Guid? connectionId, JumpType jumpType, string jumpConnnectionId, bool jumpFilterIsJumpHost, string jumpPrivateVaultSearchString, bool isUserVaultSupported = false) : this(connectionId, jumpType, jumpConnnectionId, jumpFilterIsJumpHost, jumpPrivateVaultSearchString, isUserVaultSupported, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Last loaded session list; starts empty and is replaced only when the type is
        /// RemoteSession or LocalEntry.
        /// </summary>
        private List<Connection> connections = new List<Connection>();

        private RDMJumpWindow(Guid? connectionId, JumpType jumpType, string jumpConnnectionId, bool jumpFilterIsJumpHost, string jumpPrivateVaultSearchString, bool isUserVaultSupported, Builder builder) : base(builder.GetRawOwnedObject("RDMJumpWindow"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);
            currentConnectionId = connectionId;
            this.jumpConnnectionId = jumpConnnectionId;

            // Host is always in the list; LocalEntry is added only when isUserVaultSupported is
            // false.
            var supportedJumpType = new List<JumpType>() { JumpType.Host };

            if (!isUserVaultSupported)
            {
                supportedJumpType.Add(JumpType.LocalEntry);
            }

            // The preselected value is the enum value equal to jumpType, and the list built above
            // is passed as the second argument.
            cbJumpType.PopulateLocalized((type) => type == jumpType, supportedJumpType.ToArray());

            // Filter and search text are set before SetControlState, so the first session load
            // already applies the jump-host filter.
            this.chkFilterJumpHostOnly.Active = jumpFilterIsJumpHost;
            this.txtFindByName.Text = jumpPrivateVaultSearchString ?? string.Empty;
            this.SetControlState();
        }

        /// <summary>
        /// Read from the combo on each access, so it reflects the current selection rather than the
        /// constructor argument.
        /// </summary>
        public JumpType JumpType => cbJumpType.GetSelectedValue<JumpType>();

        public Connection LinkedConnection => cbJumpSession.GetSelectedValue<Connection>();

        public bool FilterIsJumpHost => this.chkFilterJumpHostOnly.Active;

        public string PrivateVaultSearchString => this.txtFindByName.Text;

        private void SetControlState()
        {
            this.gridSession.Visible = this.JumpType == JumpType.RemoteSession || this.JumpType == JumpType.LocalEntry;
            this.txtFindByName.Visible = this.JumpType == JumpType.Raw;

            if (this.JumpType == JumpType.RemoteSession || this.JumpType == JumpType.LocalEntry)
            {
                this.LoadSessions();
            }
        }

        private void LoadSessions()
        {
            switch (this.JumpType)
            {
                case JumpType.RemoteSession:
                    {
                        // Only RDPConfigured connections are offered; with the filter checked,
                        // only those marked IsJumpHost remain.
                        this.connections = ConnectionManager.Connections.Where(c => c.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.RDPConfigured && (!this.chkFilterJumpHostOnly.Active || c.MetaInformation.IsJumpHost)).ToList();
                        break;
                    }

                case JumpType.LocalEntry:
                    {
                        this.connections = PrivateConnectionManager.Connections.Where(c => c.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.RDPConfigured && (!this.chkFilterJumpHostOnly.Active || c.MetaInformation.IsJumpHost)).ToList();
                        break;
                    }
            }

            if (this.connections == null)
            {
                return;
            }

            // Removing the edited connection keeps it from being picked as its own jump.
            if (this.currentConnectionId != null && this.currentConnectionId != Guid.Empty)
            {
                this.connections.RemoveAll(c => c.ID == this.currentConnectionId.Value);
            }

            UIHelper.LoadRDPSessions(this.cbJumpSession, this.connections.ToArray());

            // The match is an exact string comparison, so an upper-case GUID string would not
            // match the lower-case form that ID.ToString() returns.
            if (!string.IsNullOrEmpty(this.jumpConnnectionId))
            {
                this.cbJumpSession.SelectValue<Connection>(c => c.ID.ToString() == this.jumpConnnectionId);
            }
        }

        private void OnBrowseSession(object sender, EventArgs args)
        {
            // The browser gets the same RDPConfigured restriction, the edited connection as an
            // exclusion, the jump-host predicate only when the filter is checked, and true as the
            // last argument only for LocalEntry.
            Connection selectedConnection = ActionManager.BrowseSessions
            (
                new[] { Daldevel.RemoteDesktopManager.ConnectionType.RDPConfigured },
                this.currentConnectionId != null ? new[] { this.currentConnectionId.Value } : Array.Empty<Guid>(),
                this.chkFilterJumpHostOnly.Active ? c => c.MetaInformation.IsJumpHost : (Predicate<Connection>)null,
                this.JumpType == JumpType.LocalEntry
            );

            // A null result, such as from a cancelled browse, leaves the current selection as it
            // is.
            if (selectedConnection == null)
            {
                return;
            }

            // Selection is by ID among the rows LoadSessions already placed in the combo.
            this.cbJumpSession.SelectValue<Connection>(c => c.ID == selectedConnection.ID);
        }

        private void OnOk(object sender, EventArgs e)
        {
            this.Respond(ResponseType.Ok);
            Hide();
        }

        private void OnFilterHostToggled(object sender, EventArgs e)
        {
            // Toggling the filter reloads the session list through SetControlState with the new
            // filter state.
            this.SetControlState();
        }

        private void OnJumpTypeChanged(object sender, EventArgs args)
        {
            this.SetControlState();
        }
    }
}
