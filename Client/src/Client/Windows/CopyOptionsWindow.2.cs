/*
 * Asks how connections are to be copied, with check boxes for variables, sub-connections, IDs,
 * password history and the don't-show-again choice. The boxes start from the stored
 * OptionManager.Options.CopyOptionParameters. OnOk writes them back into that stored object before
 * responding Ok, so Cancel leaves it untouched. CopyParameters builds a new object from the
 * current box states for the copy itself.
 */
using System;
using System.Linq;

using Gtk;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

using Client.Helpers;

namespace Client.Windows
{
    public class CopyOptionsWindow : BaseModalDialog
    {
        #region Widgets

#pragma warning disable CS0169,CS0649

        [Builder.Object] private readonly CheckButton chkResolveVariables;
        [Builder.Object] private readonly CheckButton chkIncludeSubConnections;
        [Builder.Object] private readonly CheckButton chkChangeID;
        [Builder.Object] private readonly CheckButton chkIncludePasswordHistory;
        [Builder.Object] private readonly CheckButton chkDontShowAgain;

#pragma warning restore CS0169,CS0649

        #endregion

        #region Constructors

        public CopyOptionsWindow(Connection[] connections) : this(connections, CreateFromBuilder())
        {
        }

        private CopyOptionsWindow(Connection[] connections, Builder builder) : base(
            builder.GetRawOwnedObject("CopyOptionsWindow"))
        {
            builder.Autoconnect(this);
            builder.Translate(this);

            // Sub-connections can only be chosen when at least one connection has children; with
            // an empty array Any is false and the box is disabled.
            this.chkIncludeSubConnections.Sensitive = connections.Any(conn => conn.HasChildrenLegacy);

            this.chkChangeID.Active = this.Parameters.ChangeID;
            this.chkDontShowAgain.Active = this.Parameters.DontShowAgain;
            this.chkResolveVariables.Active = this.Parameters.ResolveVariables;
            this.chkIncludePasswordHistory.Active = this.Parameters.IncludePasswordHistory;
            this.chkIncludeSubConnections.Active = this.Parameters.IncludeSubConnections;
        }

        #endregion

        #region Properties

        /// <summary>
        /// IncludeSubConnections needs the box both sensitive and active. A saved true therefore
        /// gives false when no copied connection has children.
        /// </summary>
        public ConnectionCopyParameters CopyParameters
        {
            get => new ConnectionCopyParameters()
            {
                ChangeID = this.chkChangeID.Active, IncludePasswordHistory = this.chkIncludePasswordHistory.Active,
                IncludeSubConnections = this.chkIncludeSubConnections.Sensitive && this.chkIncludeSubConnections.Active,
                ResolveVariables = this.chkResolveVariables.Active, DontShowAgain = this.chkDontShowAgain.Active
            };
        }

        /// <summary>
        /// Each access reads the options object again; the ones read in the constructor and written
        /// in OnOk come through the same path.
        /// </summary>
        private ConnectionCopyParameters Parameters => OptionManager.Options.CopyOptionParameters;

        #endregion

        #region Methods

        private void OnOk(object sender, EventArgs args)
        {
            this.Parameters.ChangeID = this.chkChangeID.Active;
            this.Parameters.DontShowAgain = this.chkDontShowAgain.Active;
            this.Parameters.ResolveVariables = this.chkResolveVariables.Active;
            this.Parameters.IncludePasswordHistory = this.chkIncludePasswordHistory.Active;
            // The raw Active state is saved regardless of sensitivity, so the stored preference
            // survives copies where the box was disabled.
            this.Parameters.IncludeSubConnections = this.chkIncludeSubConnections.Active;

            this.Respond(ResponseType.Ok);
            this.Hide();
        }

        private void OnCancel(object sender, EventArgs args)
        {
            // Cancel only responds and hides; the stored options are not touched.
            this.Respond(ResponseType.Cancel);
            this.Hide();
        }

        #endregion
    }
}
