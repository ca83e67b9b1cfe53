/*
 * Preferences page with a single check box that mirrors the CyberArkKeepAuthenticatedSessionsAlive
 * option: the constructor loads its widget from the builder definition, names and titles the page,
 * and copies the stored option into the box; Save writes the box back and always returns true.
 */
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Preferences.SessionTypePreferences
{
    public class CredentialsSessionTypePreferencesView : BasePreferencesView, ISettingPage
    {
        [UI] private readonly CheckButton chkKeepAuthenticatedSessionsAlive;

        public CredentialsSessionTypePreferencesView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private CredentialsSessionTypePreferencesView(Builder builder) : base(builder.GetRawOwnedObject("CredentialsSessionTypePreferencesView"))
        {
            // Autoconnect fills the [UI] fields from the builder, so it must run before
            // chkKeepAuthenticatedSessionsAlive is read or written.
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            this.Name = "credentials";
            this.Title = UIResources.lblCredentials;

            this.chkKeepAuthenticatedSessionsAlive.Active = OptionManager.Options.CyberArkKeepAuthenticatedSessionsAlive;
        }

        public bool Save()
        {
            OptionManager.Options.CyberArkKeepAuthenticatedSessionsAlive = this.chkKeepAuthenticatedSessionsAlive.Active;

            return true;
        }
    }
}
