/*
 * Shows three check boxes for what happens when the application closes, loading them from
 * OptionManager.Options when the page is built and writing them back in Save.
 */
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using UI = Daldevel.RemoteDesktopManager.Properties.UIResources;

namespace Client.Views.Preferences.GeneralPreferences
{
    public class ApplicationCloseGeneralPreferencesView : BasePreferencesView, ISettingPage
    {
        [Builder.Object] private readonly CheckButton chkConfirmation = null;
        [Builder.Object] private readonly CheckButton chkOpenedSession = null;
        [Builder.Object] private readonly CheckButton chkCheckedOutSessions = null;

        public ApplicationCloseGeneralPreferencesView() : this(BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// The widget named ApplicationCloseGeneralPreferencesView becomes this page's root, and
        /// Autoconnect must run before the check boxes are read because it fills the null readonly
        /// fields marked Builder.Object.
        /// </summary>
        private ApplicationCloseGeneralPreferencesView(Builder builder) : base(builder.GetRawOwnedObject("ApplicationCloseGeneralPreferencesView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            Name = "applicationCloseGeneral";
            Title = UI.gbApplicationClose;

            chkConfirmation.Active = OptionManager.Options.ConfirmExit;
            chkOpenedSession.Active = OptionManager.Options.CheckOpenedConnectionOnClose;
            chkCheckedOutSessions.Active = OptionManager.Options.CheckCheckedOutConnectionOnClose;
        }

        /// <summary>
        /// Writes straight into the shared options object with no validation, so it returns true
        /// whether or not anything changed.
        /// </summary>
        public bool Save()
        {
            OptionManager.Options.ConfirmExit = chkConfirmation.Active;
            OptionManager.Options.CheckOpenedConnectionOnClose = chkOpenedSession.Active;
            OptionManager.Options.CheckCheckedOutConnectionOnClose = chkCheckedOutSessions.Active;
            return true;
        }
    }
}
