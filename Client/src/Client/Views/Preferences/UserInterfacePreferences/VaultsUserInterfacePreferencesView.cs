/*
 * Vaults preferences page holding one check box bound to the DontShowVaultContentTypeSelection
 * option. The constructor wires the builder widgets, names and titles the page and loads the
 * option into the box; Save copies the box back to the option and always returns true.
 */
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Preferences.UserInterfacePreferences
{
    public class VaultsUserInterfacePreferencesView : BasePreferencesView, ISettingPage
    {
        [UI] private readonly CheckButton chkDontShowVaultContentTypeSelection;

        public VaultsUserInterfacePreferencesView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private VaultsUserInterfacePreferencesView(Builder builder) : base(builder.GetRawOwnedObject("VaultsUserInterfacePreferencesView"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            this.Name = "vaults";
            this.Title = UIResources.lblVaults;

            this.chkDontShowVaultContentTypeSelection.Active = OptionManager.Options.DontShowVaultContentTypeSelection;
        }

        public bool Save()
        {
            OptionManager.Options.DontShowVaultContentTypeSelection = this.chkDontShowVaultContentTypeSelection.Active;

            return true;
        }
    }
}
