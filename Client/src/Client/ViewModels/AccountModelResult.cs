/*
 * Plain data holder for one account summary: name, email and two role flags set by
 * AccountViewModel, plus the drawables a view shows beside them. Every property is settable.
 */
using Android.Graphics.Drawables;

namespace Client.ViewModels;

public class AccountModelResult
{
    public string Email { get; set; }
    public string Username { get; set; }
    public bool IsExternal { get; set; }
    public bool IsPriviledge { get; set; }
    public Drawable DatasourceImage { get; set; }
    public Drawable ImgVaultDrawable { get; set; }
    public Drawable FavoritesDrawable { get; set; }
    public Drawable SelroviaDrawable { get; set; }
    public Drawable OpenedSessionsDrawable { get; set; }
    public Drawable VaultDrawable { get; set; }
    public Drawable UserImage { get; set; }
}
