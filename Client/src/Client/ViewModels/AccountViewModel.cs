/*
 * Loads a summary of the signed-in account away from the UI thread and publishes it through
 * LiveData. LoadAccountInformation runs SetAccountInformation for identity and role flags and adds
 * the icon drawables. It then moves to the UI thread and stores the result wrapped in a
 * JavaObjectWrapper, since LiveData holds only Java objects. GetModelResult unwraps whatever was
 * last stored, so it returns null until a load has delivered its value.
 */
using Android.Graphics.Drawables;
using AndroidX.Lifecycle;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils.Android;
using System;
using System.Reactive.Linq;

namespace Client.ViewModels;

public class AccountViewModel : ViewModel
{
    private IDisposable subscription;
    private MutableLiveData accountModelMutableLiveData = new MutableLiveData();

    public LiveData AccountModelLiveData
    {
        get
        {
            return accountModelMutableLiveData;
        }
    }

    /// <summary>
    /// Returns null before any load has set a value, or if the stored value is not an account
    /// wrapper.
    /// </summary>
    public AccountModelResult GetModelResult()
    {
        if (AccountModelLiveData.Value is not JavaObjectWrapper<AccountModelResult> javaObject)
            return null;

        return javaObject.obj;
    }

    /// <summary>
    /// The subscription field is replaced on every call; each load disposes only its own
    /// subscription from inside its own callbacks.
    /// </summary>
    public void LoadAccountInformation(bool isPrivateVault, Action onCompleted, Action onError = null)
    {
        // Each callback disposes the subscription captured here, not the shared field, so a newer
        // load started meanwhile keeps its own; the null check covers a callback running before
        // this assignment finishes.
        IDisposable current = null;
        subscription = current = Observable
        .Start(() =>
        {
            AccountModelResult result = SetAccountInformation();
            Drawable datasourceImage = ConnectionManager.DataSource.ImageLarge;
            // A private vault gets the personal-connection icon at size 22; otherwise the
            // repository's large image is used, or null when there is no repository.
            Drawable drawableVault = isPrivateVault ? ImageResources.GetSvgImage(SvgNames.PersonalConnection, ImagePaletteType.MenuSelected, 22) : RepositoryManager.Repository?.LargeImage;
            Drawable favoritesDrawable = ImageResources.GetSvgSmallImage(SvgNames.Favorites2, ImagePaletteType.ToolbarIcon);
            Drawable selroviaDrawable = ImageResources.GetSvgSmallImage(SvgNames.SELROVIA, ImagePaletteType.ToolbarIcon);
            Drawable openedSessionsDrawable = ImageResources.GetSvgSmallImage(SvgNames.OpenedSessions, ImagePaletteType.ToolbarIcon);
            Drawable vaultDrawable = ImageResources.GetSvgSmallImage(SvgNames.Vault, ImagePaletteType.ToolbarIcon);

            result.DatasourceImage = datasourceImage;
            result.ImgVaultDrawable = drawableVault;
            result.FavoritesDrawable = favoritesDrawable;
            result.SelroviaDrawable = selroviaDrawable;
            result.OpenedSessionsDrawable = openedSessionsDrawable;
            result.VaultDrawable = vaultDrawable;

            return result;
        })
        .ObserveOnUIThread()
        .Subscribe(account =>
        {
            JavaObjectWrapper<AccountModelResult> immutable = new JavaObjectWrapper<AccountModelResult>
            {
                obj = account
            };

            accountModelMutableLiveData.SetValue(immutable);
        },
        exception =>
        {
            // On failure nothing is stored and onCompleted is not called; only the optional
            // onError runs.
            onError?.Invoke();
            current?.Dispose();
        },
        () =>
        {
            // Observable.Start emits one value and then completes, so this runs after the value is
            // stored; a null onCompleted throws here.
            onCompleted();
            current?.Dispose();
        });
    }

    /// <summary>
    /// Reads identity from the current data source. When it is not logged in, or is neither a Hub
    /// nor an RDMS source, name, email and image stay null and both flags stay false.
    /// </summary>
    private AccountModelResult SetAccountInformation()
    {
        string Username = null;
        string Email = null;
        Drawable ImageDrawable = null;
        bool IsPriviledge = false;
        bool IsExternal = false;

        if (ConnectionManager.DataSource.IsLogged)
        {
            if (ConnectionManager.DataSource is HubConnectionDataSource or HubPersonalConnectionDataSource)
            {
                AuthenticatedUser user;

                try
                {
                    user = DaldevelHubDataSourceManager.GetAuthenticatedUser(ConnectionManager.DataSource.ID, false);
                }
                catch
                {
                    // Any failure fetching the user is treated as no user, which leaves the
                    // defaults.
                    user = null;
                }

                if (user != null)
                {
                    Username = user.Name;
                    Email = user.Email;

                    Daldevel.Hub.Clients.SystemUserTags systemTags = user.Tags.SystemTags;
                    // HasFlag with the combined value is true only when both ReadOnly and Admin
                    // are set; otherwise exact equality applies, so Admin alone sets IsExternal,
                    // ReadOnly alone sets IsPriviledge, and Admin plus any other bit sets neither.
                    if (systemTags.HasFlag(Daldevel.Hub.Clients.SystemUserTags.ReadOnly | Daldevel.Hub.Clients.SystemUserTags.Admin))
                    {
                        IsPriviledge = true;
                        IsExternal = true;
                    }
                    else
                    {
                        IsExternal = systemTags == Daldevel.Hub.Clients.SystemUserTags.Admin;
                        IsPriviledge = systemTags == Daldevel.Hub.Clients.SystemUserTags.ReadOnly;
                    }

                    ImageDrawable = GravatarManager.GetGravatar(Email);

                    // Falls back to the email as the display name when the Hub user has no name.
                    if (Username == null)
                        Username = Email;
                }
            }
            else
            if (ConnectionManager.DataSource is RDMSConnectionDataSource rdms)
            {
                if (rdms.LoginInfo?.User?.UserAccount != null)
                {
                    Username = rdms.LoginInfo.User.UserAccount.FullName;
                    Email = rdms.LoginInfo.User.UserAccount.Email;

                    var authorization = rdms.LoginInfo.User.UserSecurity.SystemUserTags;
                    // Same mapping as the Hub branch, applied to this source's own tag type.
                    if (authorization.HasFlag(Daldevel.RemoteDesktopManager.SystemUserTags.ReadOnly | Daldevel.RemoteDesktopManager.SystemUserTags.Admin))
                    {
                        IsExternal = true;
                        IsPriviledge = true;
                    }
                    else
                    {
                        IsExternal = authorization == Daldevel.RemoteDesktopManager.SystemUserTags.Admin;
                        IsPriviledge = authorization == Daldevel.RemoteDesktopManager.SystemUserTags.ReadOnly;
                    }

                    ImageDrawable = GravatarManager.GetGravatar(rdms.LoginInfo.User.UserAccount.Email);
                }
            }
        }

        return new AccountModelResult
        {
            Email = Email,
            Username = Username,
            UserImage = ImageDrawable,
            IsPriviledge = IsPriviledge,
            IsExternal = IsExternal
        };
    }
}
