/*
 * Lets the user choose whether a favorite icon appears in the connection list. The constructor
 * loads the current option into the check box, and Save writes the check box back and always
 * succeeds.
 */
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Preferences.UserInterfacePreferences
{
    public class FavoritesUserInterfacePreferencesView : BasePreferencesView, ISettingPage
    {
        #region Widgets

#pragma warning disable CS0649, IDE0044
        [UI] private readonly CheckButton chkShowFavoriteIcon;
#pragma warning restore CS0649

        #endregion Widgets

        public FavoritesUserInterfacePreferencesView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private FavoritesUserInterfacePreferencesView(Builder builder) : base(builder.GetRawOwnedObject(nameof(FavoritesUserInterfacePreferencesView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // Name is the page's key in the paged view's stack, and Title is the label shown in
            // its sidebar.
            Name = "favorites";
            Title = UIResources.lblFavorites;

            chkShowFavoriteIcon.Active = OptionManager.Options.ShowFavoriteInConnectionList;
        }

        public bool Save()
        {
            OptionManager.Options.ShowFavoriteInConnectionList = chkShowFavoriteIcon.Active;
            return true;
        }
    }
}
