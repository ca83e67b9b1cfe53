/*
 * Shows one checkbox for the keep-authenticated-sessions-alive option and writes it back on save.
 * The private constructor binds the builder objects to the field, translates the page, then loads
 * the checkbox from OptionManager.Options. Save copies the checkbox state back and always returns
 * true.
 */
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Preferences.SessionTypePreferences
{
	public class CredentialsSessionTypePreferencesView : BasePreferencesView, ISettingPage
	{
        #region Variable Declarations

        [Builder.Object]
        private readonly CheckButton chkKeepAuthenticatedSessionsAlive;

        #endregion Variable Declarations

        
        public CredentialsSessionTypePreferencesView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private CredentialsSessionTypePreferencesView(Builder builder) : base(builder.GetRawOwnedObject("CredentialsSessionTypePreferencesView"))
        {
            // Autoconnect fills the Builder.Object field by name, so it must run before the
            // checkbox is read or written below, or the field is still null.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            Name = "credentials";
            Title = Daldevel.RemoteDesktopManager.Properties.UIResources.lblCredentials;

            chkKeepAuthenticatedSessionsAlive.Active = OptionManager.Options.CyberArkKeepAuthenticatedSessionsAlive;
        }

        public bool Save()
        {
            OptionManager.Options.CyberArkKeepAuthenticatedSessionsAlive = chkKeepAuthenticatedSessionsAlive.Active;
	        
            return true;
        }
    }
}
