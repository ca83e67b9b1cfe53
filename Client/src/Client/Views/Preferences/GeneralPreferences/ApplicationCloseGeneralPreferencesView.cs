/*
 * Shows three check boxes for what happens when the application closes, fills them from the shared
 * OptionManager.Options at construction, and writes them back when Save is called. The builder's
 * root object becomes the base view and Autoconnect binds the three Builder.Object fields, so the
 * constructor can only read those fields after Autoconnect has run.
 */
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Preferences.GeneralPreferences
{
    public class ApplicationCloseGeneralPreferencesView : BasePreferencesView, ISettingPage
    {
        [Builder.Object] private readonly CheckButton chkConfirmation;
        [Builder.Object] private readonly CheckButton chkOpenedSession;
        [Builder.Object] private readonly CheckButton chkCheckedOutSessions;

        public ApplicationCloseGeneralPreferencesView() : this(Client.Helpers.BuilderHelper.CreateBuilder())
        {
        }

        ApplicationCloseGeneralPreferencesView(Gtk.Builder builder) : base(builder.GetRawOwnedObject("ApplicationCloseGeneralPreferencesView"))
        {
            builder.Autoconnect(this);
            Client.Helpers.BuilderHelper.Translate(this);

            this.Name = "applicationCloseGeneral";
            this.Title = UIResources.gbApplicationClose;

            this.chkConfirmation.Active = OptionManager.Options.ConfirmExit;
            this.chkOpenedSession.Active = OptionManager.Options.CheckOpenedConnectionOnClose;
            this.chkCheckedOutSessions.Active = OptionManager.Options.CheckCheckedOutConnectionOnClose;
        }

        /// <summary>
        /// Copies each check box back to the same option it was loaded from; nothing is validated,
        /// so it always reports success.
        /// </summary>
        public bool Save()
        {
            OptionManager.Options.ConfirmExit = this.chkConfirmation.Active;
            OptionManager.Options.CheckOpenedConnectionOnClose = this.chkOpenedSession.Active;
            OptionManager.Options.CheckCheckedOutConnectionOnClose = this.chkCheckedOutSessions.Active;

            return true;
        }
    }
}
