using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The favourite an imported entry carries (the GTK import, SessionMenuManager.TemplatesAndImport.cs, hands it on to
    /// FavoriteManager.AddToFavorite, then clears both before the entry is saved).
    /// </summary>
    public partial class Connection
    {
        [DefaultValue(false)]
        public bool IsFavorite
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string FavoritePath
        {
            get;
            set;
        } = string.Empty;
    }
}
