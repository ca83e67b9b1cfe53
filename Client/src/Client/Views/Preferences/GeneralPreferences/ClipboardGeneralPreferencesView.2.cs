/*
 * A preferences page for how connections are copied: five check buttons, each bound to one flag of
 * the copy-parameters object held in the options. The constructor reads the flags into the check
 * buttons, and Save writes them back onto the same object through the Parameters property.
 */
using System;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Preferences.GeneralPreferences
{
    public class ClipboardGeneralPreferencesView : BasePreferencesView, ISettingPage
    {
        [Builder.Object] private readonly CheckButton chkResolveVariables;
        [Builder.Object] private readonly CheckButton chkIncludeSubConnections;
        [Builder.Object] private readonly CheckButton chkChangeID;
        [Builder.Object] private readonly CheckButton chkIncludePasswordHistory;
        [Builder.Object] private readonly CheckButton chkDontShowForm;

        public ClipboardGeneralPreferencesView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private ClipboardGeneralPreferencesView(Builder builder) : base(builder.GetRawOwnedObject("ClipboardGeneralPreferencesView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            Name      = "clipboard";
            Title     = UIResources.lblClipboard;

            
            // Each use of Parameters goes back to OptionManager.Options, so the flags come from
            // whatever object the options hold at this moment.
            chkChangeID.Active = Parameters.ChangeID;
            chkDontShowForm.Active = Parameters.DontShowAgain;
            chkResolveVariables.Active = Parameters.ResolveVariables;
            chkIncludePasswordHistory.Active = Parameters.IncludePasswordHistory;
            chkIncludeSubConnections.Active = Parameters.IncludeSubConnections;
        }

        /// <summary>
        /// Returns the object held in the options rather than a copy, so Save changes it in place
        /// and never assigns CopyOptionParameters.
        /// </summary>
        private ConnectionCopyParameters Parameters
        {
            get { return OptionManager.Options.CopyOptionParameters; }
        }

        public bool Save()
        {
            Parameters.ChangeID = chkChangeID.Active;
            Parameters.DontShowAgain = chkDontShowForm.Active;
            Parameters.ResolveVariables = chkResolveVariables.Active;
            Parameters.IncludePasswordHistory = chkIncludePasswordHistory.Active;
            Parameters.IncludeSubConnections = chkIncludeSubConnections.Active;

            // No validation is done, so Save never fails.
            return true;
        }
    }
}
