/*
 * Shows the copy options and keeps them in the shared option store. The constructor loads the
 * checkboxes from OptionManager.Options.CopyOptionParameters, and OnOk writes them back before
 * responding Ok. Cancel responds without saving, and both handlers hide the dialog. CopyParameters
 * builds a fresh ConnectionCopyParameters from the current checkbox states.
 */
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Windows
{
    public class CopyOptionsWindow : BaseModalDialog
    {
        [Builder.Object] private readonly CheckButton chkResolveVariables;
        [Builder.Object] private readonly CheckButton chkIncludeSubConnections;
        [Builder.Object] private readonly CheckButton chkChangeID;
        [Builder.Object] private readonly CheckButton chkIncludePasswordHistory;
        [Builder.Object] private readonly CheckButton chkDontShowAgain;

        public CopyOptionsWindow(Connection[] connections) : this(connections, BuilderHelper.CreateBuilder())
        {
        }

        private CopyOptionsWindow(Connection[] connections, Builder builder) : base(builder.GetRawOwnedObject("CopyOptionsWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            
            // The sub-connections option is enabled only if some connection has legacy children,
            // so an empty array leaves it disabled.
            chkIncludeSubConnections.Sensitive = connections.Any(conn => conn.HasChildrenLegacy);
            
            chkChangeID.Active = Parameters.ChangeID;
            chkDontShowAgain.Active = Parameters.DontShowAgain;
            chkResolveVariables.Active = Parameters.ResolveVariables;
            chkIncludePasswordHistory.Active = Parameters.IncludePasswordHistory;
            chkIncludeSubConnections.Active = Parameters.IncludeSubConnections;
        }

		public ConnectionCopyParameters CopyParameters
		{
			get
			{
				// Sub-connections are included only when the option is enabled, so a saved true
				// setting has no effect when no copied connection has children.
				return new ConnectionCopyParameters()
				{
                    ChangeID = chkChangeID.Active, 
                    IncludePasswordHistory = chkIncludePasswordHistory.Active,
                    IncludeSubConnections = chkIncludeSubConnections.Sensitive && chkIncludeSubConnections.Active,
                    ResolveVariables = chkResolveVariables.Active,
                    DontShowAgain = chkDontShowAgain.Active
                };
			}
		}
        
        /// <summary>
        /// Read on every access, so values are written straight into the shared options object.
        /// </summary>
        private ConnectionCopyParameters Parameters => OptionManager.Options.CopyOptionParameters;

        private void OnOk(object sender, System.EventArgs args)
        {
            Parameters.ChangeID = chkChangeID.Active;
            Parameters.DontShowAgain = chkDontShowAgain.Active;
            Parameters.ResolveVariables = chkResolveVariables.Active;
            Parameters.IncludePasswordHistory = chkIncludePasswordHistory.Active;
            // The raw checkbox state is saved even when the option is disabled, so the preference
            // carries over to the next copy.
            Parameters.IncludeSubConnections = chkIncludeSubConnections.Active;

            Respond(ResponseType.Ok);
            Hide();
        }

        private void OnCancel(object sender, System.EventArgs args)
        {
            Respond(ResponseType.Cancel);
            Hide();
        }
    }
}
