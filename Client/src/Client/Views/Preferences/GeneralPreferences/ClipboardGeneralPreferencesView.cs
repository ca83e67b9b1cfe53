/*
 * Builds the clipboard copy settings page, where five checkboxes mirror the flags of the copy
 * parameters held in the application options. The constructor sets each checkbox from its flag,
 * and Save writes each checkbox back to the same flag.
 */
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Newtonsoft.Json;
using Gtk;

namespace Client.Views.Preferences.GeneralPreferences {
    public class ClipboardGeneralPreferencesView : BasePreferencesView, ISettingPage {
        [Builder.Object] private readonly CheckButton chkResolveVariables;
        [Builder.Object] private readonly CheckButton chkIncludeSubConnections;
        [Builder.Object] private readonly CheckButton chkChangeID;
        [Builder.Object] private readonly CheckButton chkIncludePasswordHistory;
        [Builder.Object] private readonly CheckButton chkDontShowForm;
        /// <summary>
        /// Re-read from the options on every access, so Save changes whatever parameters object the
        /// options hold at that moment, not one captured at construction.
        /// </summary>
        private ConnectionCopyParameters Parameters => OptionManager.Options.CopyOptionParameters;

        public ClipboardGeneralPreferencesView() : this(BuilderHelper.CreateBuilder()) {}
        private ClipboardGeneralPreferencesView(Builder builder) : base(builder.GetRawOwnedObject(nameof(ClipboardGeneralPreferencesView))) {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            Name = "clipboard";
            Title = UIResources.lblClipboard;
            chkChangeID.Active = Parameters.ChangeID;
            chkDontShowForm.Active = Parameters.DontShowAgain;
            chkResolveVariables.Active = Parameters.ResolveVariables;
            chkIncludePasswordHistory.Active = Parameters.IncludePasswordHistory;
            chkIncludeSubConnections.Active = Parameters.IncludeSubConnections;
        }

        public bool Save() {
            // The flags are assigned on the options' parameters object; nothing in this method
            // persists them further.
            Parameters.ChangeID = chkChangeID.Active;
            Parameters.DontShowAgain = chkDontShowForm.Active;
            Parameters.ResolveVariables = chkResolveVariables.Active;
            Parameters.IncludePasswordHistory = chkIncludePasswordHistory.Active;
            Parameters.IncludeSubConnections = chkIncludeSubConnections.Active;
            return true;
        }
    }
}
