/*
 * Provides entry icons. It exposes small and large image lists and maps each entry-type enum and
 * subtype string to a default small or large image. It also resolves images from a connection, an
 * index, a file, a website favicon or raw bytes. The default-image lookups have one overload per
 * type enum, so a new type enum needs a matching small and a matching large overload here.
 */
using Core.Graphics;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Image = Daldevel.Drawing.Image;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IImageService : IService
    {
        ImageList LargeImageList { get; }

        int RunningImageIndex { get; }

        ImageList SmallImageList { get; }

        Color GetColorFromImageName(string imageName);

        /// <summary>
        /// The subtype string is passed alongside every type enum in these overloads.
        /// </summary>
        Image GetDefaultLargeImage(ConnectionType connectionType, string connectionSubType);

        Image GetDefaultLargeImage(ContactConnectionType connectionType, string connectionSubType);

        Image GetDefaultLargeImage(DataEntryConnectionType connectionType, string connectionSubType);

        Image GetDefaultLargeImage(GroupConnectionType connectionType, string connectionSubType);

        Image GetDefaultLargeImage(CredentialResolverConnectionType connectionType, string connectionSubType);

        Image GetDefaultLargeImage(SessionToolConnectionType connectionType, string connectionSubType);

        Image GetDefaultLargeImage(DocumentConnectionType connectionType, string connectionSubType);

        Image GetDefaultLargeImage(VPNApplication connectionType, string connectionSubType);

        Image GetDefaultSmallImage(ConnectionType connectionType, string connectionSubType);

        Image GetDefaultSmallImage(ContactConnectionType connectionType, string connectionSubType);

        Image GetDefaultSmallImage(DataEntryConnectionType connectionType, string connectionSubType);

        Image GetDefaultSmallImage(DocumentConnectionType connectionType, string connectionSubType);

        Image GetDefaultSmallImage(GroupConnectionType connectionType, string connectionSubType);

        Image GetDefaultSmallImage(CredentialResolverConnectionType connectionType, string connectionSubType);

        Image GetDefaultSmallImage(SessionToolConnectionType connectionType, string connectionSubType);

        Image GetDefaultSmallImage(VPNApplication connectionType, string connectionSubType);

        /// <summary>
        /// Unlike the image overloads, this covers only ConnectionType, takes an extra master
        /// subtype string and returns a name instead of an image.
        /// </summary>
        string GetDefaultSvgName(ConnectionType connectionType, string connectionSubType, string connectionMasterSubType);

        /// <summary>
        /// The caller supplies defaultImage; timeout defaults to 2000 when omitted.
        /// </summary>
        Image GetFavicon(string website, Image defaultImage, int timeout = 2000);

        Image GetImage(string fileName, int defaultWidth);

        Image GetImageByConnectionID(string connectionID);

        /// <summary>
        /// deviceDPI is optional and is null when omitted.
        /// </summary>
        Image GetImageFromImageBytes(byte[] imageBytes, int size, int? deviceDPI = null);

        ImagePaletteType GetImagePaletteType(Connection connection);

        ImagePaletteType GetImagePaletteType(ConnectionType connectionType);

        byte[] GetImageBytes(Image image);

        /// <summary>
        /// selected defaults to false, so callers pass true only to get the index for the selected
        /// state.
        /// </summary>
        int GetImageIndex(Connection connection, bool selected = false);

        Image GetLargeImage(Connection connection);

        /// <summary>
        /// Takes an int index, the same kind of value GetImageIndex returns.
        /// </summary>
        Image GetLargeImage(int index);

        Image GetSmallImage(Connection connection);

        Image GetSmallImage(int index);

        string GetSvgName(Connection connection);

        bool IsDefaultColoredImage(Connection connection);

        void LoadConnectionImages();
    }
}
