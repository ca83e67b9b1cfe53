/*
 * Three classes connect business-layer service contracts to the Mac client's static managers: one
 * for images, one for formatting and one for data-source state. None of them has fields, so every
 * member reads the managers or resources each time it is called. Most members pass straight
 * through. The image service also builds fallback chains: a repository image tries a named custom
 * image, then stored image bytes, then a generated initials badge, and a user image tries a
 * gravatar before falling back to the same kind of badge. Badges are drawn with AppKit on a fixed
 * canvas, then repackaged at the caller's size with a double-resolution representation for retina
 * screens.
 */
using System;
using System.Linq;

using Daldevel.RemoteDesktopManager.Business.Api;

namespace A
{
    /// <summary>
    /// Class implementing an interface by returning image object from Managers
    /// </summary>
    class BusinessImageService : Daldevel.RemoteDesktopManager.Services.IBusinessImageService
    {
        /// <summary>
        /// Each overlay and status image getter reads its ImageResources property on every access,
        /// so callers see whatever that property returns at that moment.
        /// </summary>
        public Daldevel.Drawing.Image FavoriteBothOverlayImage
        {
            get
            {
                return Daldevel.RemoteDesktopManager.Managers.ImageResources.FavoriteBothOverlaySmall;
            }
        }
        public Daldevel.Drawing.Image FavoriteLocalOverlayImage
        {
            get
            {
                return Daldevel.RemoteDesktopManager.Managers.ImageResources.FavoriteLocalOverlaySmall;
            }
        }
        public Daldevel.Drawing.Image FavoriteOverlayImage
        {
            get
            {
                return Daldevel.RemoteDesktopManager.Managers.ImageResources.FavoriteOverlaySmall;
            }
        }
        /// <summary>
        /// Reads DpiManager.IsHDPI on each access instead of caching it, so it follows any later
        /// change to that flag.
        /// </summary>
        public bool IsHighDpi
        {
            get
            {
                return Daldevel.RemoteDesktopManager.Managers.DpiManager.IsHDPI;
            }
        }
        public Daldevel.Drawing.Image RunningImageLarge
        {
            get
            {
                return Daldevel.RemoteDesktopManager.Managers.ImageResources.StatusConnectedLarge;
            }
        }
        public Daldevel.Drawing.Image RunningImageSmall
        {
            get
            {
                return Daldevel.RemoteDesktopManager.Managers.ImageResources.StatusConnectedSmall;
            }
        }
        public Daldevel.Drawing.Image StatusImageLarge
        {
            get
            {
                return Daldevel.RemoteDesktopManager.Managers.ImageResources.RibbonStatusLarge;
            }
        }
        public Daldevel.Drawing.Image StatusImageSmall
        {

            get
            {
                return Daldevel.RemoteDesktopManager.Managers.ImageResources.RibbonStatusSmall;
            }
        }
        public Daldevel.Drawing.Image DisabledImageLarge
        {
            get
            {
                return Daldevel.RemoteDesktopManager.Managers.ImageResources.StatusDisabledLarge;
            }
        }
        public Daldevel.Drawing.Image DisabledImageSmall
        {
            get
            {
                return Daldevel.RemoteDesktopManager.Managers.ImageResources.StatusDisabledSmall;
            }
        }
        public Daldevel.Drawing.Image ExpiredImageLarge
        {
            get
            {
                return Daldevel.RemoteDesktopManager.Managers.ImageResources.StatusExpiredLarge;
            }
        }
        public Daldevel.Drawing.Image ExpiredImageSmall
        {
            get
            {
                return Daldevel.RemoteDesktopManager.Managers.ImageResources.StatusExpiredSmall;
            }
        }
        public Daldevel.Drawing.Image LockedImageLarge
        {
            get
            {
                return Daldevel.RemoteDesktopManager.Managers.ImageResources.StatusLockedLarge;
            }
        }
        public Daldevel.Drawing.Image LockedImageSmall
        {
            get
            {
                return Daldevel.RemoteDesktopManager.Managers.ImageResources.StatusLockedSmall;
            }
        }
        public Daldevel.Drawing.Image WarningImageLarge
        {
            get
            {
                return Daldevel.RemoteDesktopManager.Managers.ImageResources.StatusWarningLarge;
            }
        }
        public Daldevel.Drawing.Image WarningImageSmall
        {
            get
            {
                return Daldevel.RemoteDesktopManager.Managers.ImageResources.StatusWarningSmall;
            }
        }
        /// <summary>
        /// Comes from Properties.Resources, unlike the other images here, which come from
        /// ImageResources.
        /// </summary>
        public Daldevel.Drawing.Image TransparentImageSmall
        {
            get
            {
                return Daldevel.RemoteDesktopManager.Properties.Resources.TransparentSmall;
            }
        }

        /// <summary>
        /// Always returns a square initials badge from the display name, with no gravatar lookup;
        /// compare GetUserImage, which tries a gravatar first.
        /// </summary>
        public Daldevel.Drawing.Image GetAvatarImage(string displayName, int size)
        {
            return CreateInitialsImage(displayName, false, size);
        }
        /// <summary>
        /// The manager returns an IImage, which is wrapped into a Drawing.Image through FromIImage;
        /// GetLargeImage and GetSmallImage do the same.
        /// </summary>
        public Daldevel.Drawing.Image GetDefaultLargeImage(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType)
        {
            return Daldevel.Drawing.Image.FromIImage(Daldevel.RemoteDesktopManager.Managers.ImageManager.GetDefaultLargeImage(connectionType, connectionSubType));
        }
        public Daldevel.Drawing.Image GetDefaultSmallImage(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType)
        {
            return Daldevel.Drawing.Image.FromIImage(Daldevel.RemoteDesktopManager.Managers.ImageManager.GetDefaultSmallImage(connectionType, connectionSubType));
        }
        public string GetImageNameFromDefaultDirectory(string fileName)
        {
            return Daldevel.RemoteDesktopManager.Managers.FileManager.GetImageNameFromDefaultDirectory(fileName);
        }
        public Daldevel.RemoteDesktopManager.Managers.ImagePaletteType GetImagePaletteType(Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            return Daldevel.RemoteDesktopManager.Managers.ImageManager.GetImagePaletteType(connection);
        }
        public Daldevel.RemoteDesktopManager.Managers.ImagePaletteType GetImagePaletteType(Daldevel.RemoteDesktopManager.ConnectionType connectionType)
        {
            return Daldevel.RemoteDesktopManager.Managers.ImageManager.GetImagePaletteType(connectionType);
        }
        public Daldevel.Drawing.Image GetLargeImage(Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            return Daldevel.Drawing.Image.FromIImage(Daldevel.RemoteDesktopManager.Managers.ImageManager.GetLargeImage(connection));
        }
        /// <summary>
        /// Builds the image in a fixed order: the named custom image first, then the entity's
        /// stored ImageBytes, then a circular initials badge from the entity's Name. A null entity
        /// returns null instead of a badge.
        /// </summary>
        public Daldevel.Drawing.Image GetRepositoryImage(Daldevel.RemoteDesktopManager.Business.Entities.RepositoryEntity entity, int size)
        {
            if (entity == null)
            {
                return null;
            }

            if (!string.IsNullOrEmpty(entity.ImageName))
            {
                Daldevel.Drawing.Image image;
                // Only a size of exactly 16 loads the small custom image; any other value, such as
                // 24 or 32, loads the large one.
                if (size == 16)
                {
                    image = Daldevel.RemoteDesktopManager.Managers.CustomImageManager.LoadCustomSmallImage(entity.ImageName);
                }
                else
                {
                    image = Daldevel.RemoteDesktopManager.Managers.CustomImageManager.LoadCustomLargeImage(entity.ImageName);
                }
                // A null load result, for example when the name cannot be resolved, drops through
                // to the stored bytes instead of returning null.
                if (image != null)
                {
                    return image;
                }
            }
            // The requested size is passed along with the bytes; a null result moves on to the
            // initials badge, so this overload returns a non-null image for every non-null entity
            // as long as badge creation succeeds.
            Daldevel.Drawing.Image imageFromImageBytes = Daldevel.RemoteDesktopManager.Managers.ImageManager.GetImageFromImageBytes(entity.ImageBytes, size);
            if (imageFromImageBytes != null){
                return imageFromImageBytes;
            }

            return CreateInitialsImage(entity.Name, true, size);
        }
        /// <summary>
        /// Skips every stored image and always draws the circular badge, while GetAvatarImage draws
        /// a square one.
        /// </summary>
        public Daldevel.Drawing.Image GetRepositoryImage(string displayName, int size) 
        {
            return CreateInitialsImage(displayName, true, size);
        }
        public Daldevel.Drawing.Image GetRepositoryPrivateVaultImage(int size)
        {
            // Draws the private vault SVG in the palette's default color at the requested size.
            return Daldevel.RemoteDesktopManager.Managers.ImageResources.GetSvgImage(Daldevel.RemoteDesktopManager.Managers.SvgNames.PrivateVaultRepository, Daldevel.RemoteDesktopManager.Managers.ImagePaletteManager.DefaultColor, size);
        }
        public Daldevel.Drawing.Image GetSmallImage(Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            return Daldevel.Drawing.Image.FromIImage(Daldevel.RemoteDesktopManager.Managers.ImageManager.GetSmallImage(connection));
        }
        /// <summary>
        /// The default repository ID is answered from PrivateConnectionManager without searching
        /// the repository list. Any other ID is matched against IDString with ordinary string
        /// equality, so case must match exactly, and an unknown ID returns null.
        /// </summary>
        public Daldevel.Drawing.Image GetSmallRepositoryImage(string repositoryId)
        {
            if (repositoryId == Daldevel.RemoteDesktopManager.Managers.PrivateConnectionManager.DEFAULT_REPOSITORY_ID)
            {
                return Daldevel.RemoteDesktopManager.Managers.PrivateConnectionManager.RepositoryImage;
            }

            var repository = Daldevel.RemoteDesktopManager.Managers.RepositoryManager.Repositories.FirstOrDefault(candidate => candidate.IDString == repositoryId);
            if (repository == null)
            {
                return null;
            }
            return repository.SmallImage;
        }
        public string GetSvgName(Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            return Daldevel.RemoteDesktopManager.Managers.ImageManager.GetSvgName(connection);
        }
        public string GetSvgName(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType, string connectionMasterSubType)
        {
            return Daldevel.RemoteDesktopManager.Managers.ImageManager.GetDefaultSvgName(connectionType, connectionSubType, connectionMasterSubType);
        }

        /// <summary>
        /// A null entity returns null. A role gets the roles SVG in the Vault palette, small when
        /// size is 16 and large otherwise. Any other user goes through the string overload below.
        /// </summary>
        public Daldevel.Drawing.Image GetUserImage(Daldevel.RemoteDesktopManager.Business.Entities.UserEntity entity, int size)
        {
            if (entity == null)
            {
                return null;
            }
            else if (entity is Daldevel.RemoteDesktopManager.Business.Entities.RoleEntity)
            {
                if (size == 16)
                {
                    return Daldevel.RemoteDesktopManager.Managers.ImageResources.GetSvgSmallImage(Daldevel.RemoteDesktopManager.Managers.SvgNames.Roles, Daldevel.RemoteDesktopManager.Managers.ImagePaletteType.Vault);
                }
                else
                {
                    return Daldevel.RemoteDesktopManager.Managers.ImageResources.GetSvgLargeImage(Daldevel.RemoteDesktopManager.Managers.SvgNames.Roles, Daldevel.RemoteDesktopManager.Managers.ImagePaletteType.Vault);
                }
            }
            else
            {
                // When the entity's DisableUserGravatar flag is set, both addresses are passed as
                // null, so the overload below falls back to the initials badge.
                return GetUserImage(entity.Display, size, entity.DisableUserGravatar ? null : entity.UserProfile.GravatarEmail, entity.DisableUserGravatar ? null : entity.UserAccount.Email);
            }
        }
        /// <summary>
        /// The last argument replaces email when it is not empty. A gravatar is fetched only when
        /// an address remains and the global DisableUserGravatar option is off. Otherwise, or when
        /// the fetch or resize yields null, a square initials badge is returned.
        /// </summary>
        public Daldevel.Drawing.Image GetUserImage(string display, int size, string email = null, string gravatarEmail = null)
        {
            if(!string.IsNullOrEmpty(gravatarEmail)){
                email=gravatarEmail;
            }
            Daldevel.Drawing.Image avatarImage = null;
            if (!string.IsNullOrEmpty(email))
            {
                if (!Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.DisableUserGravatar)
                {
                    //We resize the image since we want a higher resolution to match on retina
                    int width = size * 2;
                    avatarImage = Daldevel.RemoteDesktopManager.Managers.GravatarManager.GetGravatar(email, display);
                    // For size 32 the gravatar is resized to 64 by 64. The returned image is not
                    // packaged at the requested size the way the initials badge is.
                    avatarImage = Daldevel.Utils.ImageUtils.ResizeImage(avatarImage, width, width);
                }
            }

            if (avatarImage != null)
            {
                return avatarImage;
            }

            return CreateInitialsImage(display, false, size);
        }

        /// <summary>
        /// Draws a badge of one or two capital initials on a colored square or circle, then returns
        /// it at the requested size with two representations.
        /// </summary>
        private Daldevel.Drawing.Image CreateInitialsImage(string displayName, bool isCircle, int size)
        {
            var colArray = Daldevel.RemoteDesktopManager.Managers.GravatarManager.AvatarBackgroundColors;
            // The color is picked from the sum of the name's character codes modulo the number of
            // colors. For "Ab" the sum is 65 + 98 = 163, so with eight colors the index would be
            // 163 % 8 = 3. A null name sums to 0 and gets the first color, and the same name
            // always gets the same color.
            var avatarBackgroundColor = colArray[(displayName ?? string.Empty).Sum(character => character) % Daldevel.RemoteDesktopManager.Managers.GravatarManager.AvatarBackgroundColors.Length];

            string avatarInitial = string.Empty;
            if (!string.IsNullOrEmpty(displayName))
            {
                // Words are split on spaces, with empty entries dropped. Two or more words give
                // the first letter of each of the first two, so "jane doe" becomes "JD". A
                // one-character name gives that character. Any other name gives its first two
                // characters, so "admin" becomes "AD". Null or empty leaves the text empty and
                // draws only the background.
                var nameArray = displayName.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (nameArray.Length >= 2)
                {
                    avatarInitial = string.Format("{0}{1}", nameArray[0][0], nameArray[1][0]).ToUpper();
                }
                else if (displayName.Length == 1)
                {
                    avatarInitial = string.Format("{0}", displayName[0]).ToUpper();
                }
                else
                {
                    avatarInitial = string.Format("{0}{1}", displayName[0], displayName[1]).ToUpper();
                }
            }

            // The badge is always drawn on a 192 by 192 canvas whatever size is asked for, and the
            // resizes below scale it to the final size.
            var image = new AppKit.NSImage(new CoreGraphics.CGSize(192, 192));
            // The color entries are parsed as hexadecimal. Prefixing "FF" sets a fully opaque
            // alpha byte in front of the RGB value before converting to NSColor.
            var nsColor = (AppKit.NSColor)Daldevel.Drawing.Color.FromArgb(int.Parse("FF" + avatarBackgroundColor, System.Globalization.NumberStyles.HexNumber));

            // LockFocus makes the image the drawing target for the fill and text calls that
            // follow. It must be matched by UnlockFocus before the image is resized, or the
            // drawing would not be finished.
            image.LockFocus();
            nsColor.SetFill();

            if (isCircle)
            {
                //circle
                AppKit.NSBezierPath.FromOvalInRect(new CoreGraphics.CGRect(0, 0, image.Size.Width, image.Size.Height)).Fill();
            }
            else
            {
                //square
                AppKit.NSBezierPath.FromRect(new CoreGraphics.CGRect(0, 0, image.Size.Width, image.Size.Height)).Fill();
            }


            // The shared default paragraph style is copied so that centering the text does not
            // change the default for other users.
            var paragraphStyle = (AppKit.NSMutableParagraphStyle)AppKit.NSParagraphStyle.DefaultParagraphStyle.MutableCopy();
            paragraphStyle.Alignment=AppKit.NSTextAlignment.Center;

            var attributedString = new Foundation.NSAttributedString(avatarInitial, Foundation.NSDictionary.FromObjectsAndKeys(new Foundation.NSObject[] { AppKit.NSFont.FromFontName("SF Pro Rounded Semibold", 72), AppKit.NSColor.White, paragraphStyle }, new Foundation.NSObject[] { Client.AppkitConstants.NSFontAttributeName, Client.AppkitConstants.NSForegroundColorAttributeName, Client.AppkitConstants.NSParagraphStyleAttributeName }));
            // The text is centered vertically by placing its rectangle at (canvas height minus
            // text height) / 2. For a text height of 86 that is (192 − 86) / 2 = 53.
            AppKit.NSStringDrawing_NSAttributedString.DrawInRect(attributedString, new CoreGraphics.CGRect(0, (image.Size.Height - attributedString.Size.Height) / 2, image.Size.Width, attributedString.Size.Height));

            image.UnlockFocus();

            // The returned image has a logical size of size by size points. For size 32 it holds a
            // 64-pixel representation and a 32-pixel one, so AppKit can pick the one that fits the
            // screen's scale.
            var retinaNSImage = new AppKit.NSImage(new CoreGraphics.CGSize(size, size));

            var retinaImg = (AppKit.NSImage)Daldevel.Utils.ImageUtils.ResizeImage((Daldevel.Drawing.Image)image, size * 2, size * 2);
            // Only the first representation of each resized image is carried over into the
            // combined image.
            retinaNSImage.AddRepresentation(retinaImg.Representations()[0]);

            var normalImg = (AppKit.NSImage)Daldevel.Utils.ImageUtils.ResizeImage((Daldevel.Drawing.Image)image, size, size);
            retinaNSImage.AddRepresentation(normalImg.Representations()[0]);

            return (Daldevel.Drawing.Image)retinaNSImage;
        }
    }

    class BusinessFormatService : Daldevel.RemoteDesktopManager.Services.BusinessFormatServiceBase
    {
       public override string FormatByteToString(int size)
        {
            return Daldevel.RemoteDesktopManager.Managers.FormatManager.FormatByteToString(size, false, false);
        }

        public override string FormatDate(DateTime? dateTime)
        {
            return Daldevel.RemoteDesktopManager.Managers.FormatManager.FormatDate(dateTime, false);
        }

        /// <summary>
        /// A null duration returns an empty string without calling FormatManager, which only
        /// receives a non-null value.
        /// </summary>
        public override string FormatTimeSpan(int? timeSpan)
        {
            if(timeSpan == null){
                return string.Empty;
            }
            return Daldevel.RemoteDesktopManager.Managers.FormatManager.FormatTimeSpan(timeSpan.Value);
        }

        public override string GetDurationText(DateTime? start, DateTime? end)
        {
            return Daldevel.RemoteDesktopManager.Managers.FormatManager.GetDurationText(start, end);
        }
    }

    class BusinessDataSourceService : Daldevel.RemoteDesktopManager.Services.IBusinessDataSourceService
    {
        /// <summary>
        /// Null when DataSourceManager has no current data source. This reads DataSourceManager,
        /// while MustResolveSensitiveProperties below reads ConnectionManager.DataSource.
        /// </summary>
        public Guid? DataSourceID
        {
            get 
            {
                return Daldevel.RemoteDesktopManager.Managers.DataSourceManager.DataSource?.ID;
            }
        }

        public Daldevel.RemoteDesktopManager.Business.DataSourceSettings DataSourceSettings 
        {
            get
            {
                return Daldevel.RemoteDesktopManager.Managers.ConnectionManager.DataSourceSettings;
            }
        }

        public bool IsOffline
        {
            get
            {
                return Daldevel.RemoteDesktopManager.Managers.OfflineManager.IsOffline;
            }
        }

        public bool MustResolveSensitiveProperties
        {
            get
            {
                // Returns false when ConnectionManager has no data source, instead of failing.
                return Daldevel.RemoteDesktopManager.Managers.ConnectionManager.DataSource?.MustResolveSensitiveProperties ?? false;
            }
        }

        public string RepositoryID
        {
            get
            {
                return Daldevel.RemoteDesktopManager.Managers.RepositoryManager.RepositoryID;
            }
        }

        /// <summary>
        /// An empty string means the private connection manager is not current. Null means it is
        /// current but has no private data source. Callers can tell these two cases apart.
        /// </summary>
        public string PrivateRepositoryID
        {
            get
            {
                if(!Daldevel.RemoteDesktopManager.Managers.PrivateConnectionManager.IsCurrent){
                    return string.Empty;
                }

                return Daldevel.RemoteDesktopManager.Managers.PrivateConnectionManager.PrivateDataSource?.RepositoryID;
            }
        }

        public TimeZoneInfo TimeZoneInfo
        {
            get
            {
                // Goes through the DataSourceSettings property above, so the time zone always
                // comes from ConnectionManager.DataSourceSettings.
                return DataSourceSettings.SelectedTimeZone;
            }
        }

        public bool SupportRemoteTRPRecording
        {
            get
            {
                // Reads the flag from DataSourceManager's current data source on each access.
                return Daldevel.RemoteDesktopManager.Managers.DataSourceManager.DataSource.SupportRemoteTRPRecording;
            }
        }
    }
}
