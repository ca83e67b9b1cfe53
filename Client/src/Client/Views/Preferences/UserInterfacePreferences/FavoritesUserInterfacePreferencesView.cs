/*
 * Favorites preference page with one check button that starts from ShowFavoriteInConnectionList
 * and writes its state back on Save, which never fails and never requests a refresh.
 */
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Preferences.UserInterfacePreferences
{
    public class FavoritesUserInterfacePreferencesView : BasePreferencesView, ISettingPage, IEngine
    {
        public FavoritesUserInterfacePreferencesView() : this(BuilderHelper.CreateBuilder())
        {
        }

        FavoritesUserInterfacePreferencesView(Builder builder) : base(builder.GetRawOwnedObject("FavoritesUserInterfacePreferencesView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            Name = "favorites";
            Title = UIResources.lblFavorites;

            // The box reflects the option as it stood when the page was built. Later changes to
            // the option show only once a new page is built.
            chkShowFavoriteIcon.Active = OptionManager.Options.ShowFavoriteInConnectionList;
        }

        [Builder.Object]
        readonly CheckButton chkShowFavoriteIcon;

        public bool Save()
        {
            OptionManager.Options.ShowFavoriteInConnectionList = chkShowFavoriteIcon.Active;
            return true;
        }
    }
}
