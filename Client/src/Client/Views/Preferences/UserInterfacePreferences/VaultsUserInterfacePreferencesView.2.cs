/*
 * Shows one checkbox for the DontShowVaultContentTypeSelection option. The constructor binds the
 * builder objects, translates the page and loads the checkbox from OptionManager.Options. Save
 * writes its state back and always returns true.
 */
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Preferences.UserInterfacePreferences
{
	public class VaultsUserInterfacePreferencesView : BasePreferencesView, ISettingPage
	{
        #region Variable Declarations

        [Builder.Object]
        private readonly CheckButton chkDontShowVaultContentTypeSelection;

        #endregion Variable Declarations

        
        public VaultsUserInterfacePreferencesView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private VaultsUserInterfacePreferencesView(Builder builder) : base(builder.GetRawOwnedObject("VaultsUserInterfacePreferencesView"))
        {
            // Must come before the checkbox access below, since Autoconnect is what fills the
            // Builder.Object field.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            Name = "vaults";
            Title = Daldevel.RemoteDesktopManager.Properties.UIResources.lblVaults;

            chkDontShowVaultContentTypeSelection.Active = OptionManager.Options.DontShowVaultContentTypeSelection;
        }
        
        public bool Save()
        {
            OptionManager.Options.DontShowVaultContentTypeSelection = chkDontShowVaultContentTypeSelection.Active;
            
            return true;
        }
    }
}
