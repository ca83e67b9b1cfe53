using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Core.Graphics;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Image = Daldevel.Drawing.Image;

// In the macOS namespace, not in Services: under its Kernel property's name in Services, it would make that
// name ambiguous in the files that import both Services and Kernel's members.
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The image service Kernel hands out. An entry's image is its own bytes, else the image its name or custom
    /// image ID points at (a "[colour]" name: the kind's art in that colour), else its kind's default art from
    /// its descriptor. The image lists hold each distinct entry image once, small and large at the same index,
    /// after the running overlay. It calls ImageManager nowhere (ImageManager hands on to it).
    /// </summary>
    public partial class ImageService : IImageService
    {
        private readonly Dictionary<string, int> indexes = new Dictionary<string, int>();

        public string ServiceName => "ImageService";

        public ImageList LargeImageList { get; } = new ImageList();

        public ImageList SmallImageList { get; } = new ImageList();

        public int RunningImageIndex { get; private set; }

        /// <summary>
        /// The colour a "[colour]" image name stands for, as the custom images define it; empty when none does.
        /// </summary>
        public Color GetColorFromImageName(string imageName)
        {
            var hex = Kernel.CustomImageService?.GetCustomImageColorHex(imageName?.Trim('[', ']'));
            return string.IsNullOrEmpty(hex) ? Color.Empty : ColorTranslator.FromHtml(hex);
        }

        public Image GetDefaultLargeImage(ConnectionType connectionType, string connectionSubType) => ConnectionTypeManager.Find(connectionType, connectionSubType)?.GetLargeImage(connectionSubType);

        public Image GetDefaultLargeImage(ContactConnectionType connectionType, string connectionSubType) => Kernel.ContactTypeService?.Find(connectionType, connectionSubType)?.GetLargeImage(connectionSubType);

        public Image GetDefaultLargeImage(DataEntryConnectionType connectionType, string connectionSubType) => DataEntryConnectionTypeManager.Find(connectionType, connectionSubType)?.GetLargeImage(connectionSubType);

        public Image GetDefaultLargeImage(GroupConnectionType connectionType, string connectionSubType) => GroupConnectionTypeManager.Find(connectionType, connectionSubType)?.GetLargeImage(connectionSubType);

        public Image GetDefaultLargeImage(CredentialResolverConnectionType connectionType, string connectionSubType) => CredentialTypeManager.Find(connectionType, connectionSubType)?.GetLargeImage(connectionSubType);

        public Image GetDefaultLargeImage(SessionToolConnectionType connectionType, string connectionSubType) => Kernel.SessionToolTypeService?.Find(connectionType, connectionSubType)?.GetLargeImage(connectionSubType);

        public Image GetDefaultLargeImage(DocumentConnectionType connectionType, string connectionSubType) => DocumentTypeManager.Find(connectionType, connectionSubType)?.GetLargeImage(connectionSubType);

        public Image GetDefaultLargeImage(VPNApplication connectionType, string connectionSubType) => VPNManager.Find(connectionType, connectionSubType)?.GetLargeImage(connectionSubType);

        public Image GetDefaultSmallImage(ConnectionType connectionType, string connectionSubType) => ConnectionTypeManager.Find(connectionType, connectionSubType)?.GetSmallImage(connectionSubType);

        public Image GetDefaultSmallImage(ContactConnectionType connectionType, string connectionSubType) => Kernel.ContactTypeService?.Find(connectionType, connectionSubType)?.GetSmallImage(connectionSubType);

        public Image GetDefaultSmallImage(DataEntryConnectionType connectionType, string connectionSubType) => DataEntryConnectionTypeManager.Find(connectionType, connectionSubType)?.GetSmallImage(connectionSubType);

        public Image GetDefaultSmallImage(DocumentConnectionType connectionType, string connectionSubType) => DocumentTypeManager.Find(connectionType, connectionSubType)?.GetSmallImage(connectionSubType);

        public Image GetDefaultSmallImage(GroupConnectionType connectionType, string connectionSubType) => GroupConnectionTypeManager.Find(connectionType, connectionSubType)?.GetSmallImage(connectionSubType);

        public Image GetDefaultSmallImage(CredentialResolverConnectionType connectionType, string connectionSubType) => CredentialTypeManager.Find(connectionType, connectionSubType)?.GetSmallImage(connectionSubType);

        public Image GetDefaultSmallImage(SessionToolConnectionType connectionType, string connectionSubType) => Kernel.SessionToolTypeService?.Find(connectionType, connectionSubType)?.GetSmallImage(connectionSubType);

        public Image GetDefaultSmallImage(VPNApplication connectionType, string connectionSubType) => VPNManager.Find(connectionType, connectionSubType)?.GetSmallImage(connectionSubType);

        /// <summary>
        /// The kind's art name for the sub type (the master sub type names no art of its own here).
        /// </summary>
        public string GetDefaultSvgName(ConnectionType connectionType, string connectionSubType, string connectionMasterSubType) => ConnectionTypeManager.Find(connectionType, connectionSubType)?.GetSvgName(connectionSubType);

        /// <summary>
        /// The site's icon (favicon.ico at the root of its address), or defaultImage when none comes within the
        /// timeout.
        /// </summary>
        public Image GetFavicon(string website, Image defaultImage, int timeout = 2000)
        {
            try
            {
                var address = website?.Contains("://") == true ? website : "https://" + website;
                var uri = new Uri(new Uri(address), "/favicon.ico");
                using var cancel = new CancellationTokenSource(timeout);
                var bytes = Kernel.WebBrowserService.HttpClient.GetByteArrayAsync(uri, cancel.Token).Result;
                return bytes.Length > 0 ? new Image(bytes) : defaultImage;
            }
            catch (Exception)
            {
                return defaultImage;
            }
        }

        /// <summary>
        /// The image file's bytes (the view draws it at the width); null when the file isn't there.
        /// </summary>
        public Image GetImage(string fileName, int defaultWidth) => File.Exists(fileName) ? new Image(File.ReadAllBytes(fileName)) : null;

        public Image GetImageByConnectionID(string connectionID)
        {
            var connection = EngineCurrencyManager.DataSourceEngine?.FindConnection(connectionID);
            return connection == null ? null : GetLargeImage(connection);
        }

        /// <summary>
        /// The encoded bytes as an image; the view scales it to the size.
        /// </summary>
        public Image GetImageFromImageBytes(byte[] imageBytes, int size, int? deviceDPI = null) => imageBytes == null || imageBytes.Length == 0 ? null : new Image(imageBytes);

        public ImagePaletteType GetImagePaletteType(Connection connection) => (connection == null ? null : ConnectionTypeManager.GetDescriptor(connection))?.ImagePaletteType ?? ImagePaletteType.None;

        public ImagePaletteType GetImagePaletteType(ConnectionType connectionType) => ConnectionTypeManager.Find(connectionType, null)?.ImagePaletteType ?? ImagePaletteType.None;

        /// <summary>
        /// The entry image's index in the lists, added on first use. A selected entry shows the same image.
        /// </summary>
        public int GetImageIndex(Connection connection, bool selected = false)
        {
            if (connection == null)
            {
                return -1;
            }

            lock (indexes)
            {
                if (SmallImageList.Images.Count == 0)
                {
                    LoadConnectionImages();
                }

                var key = connection.HasImage ? connection.ImageMD5 : string.Join("|", connection.CustomImageID, connection.ImageName, connection.ConnectionType, connection.ConnectionSubType, GetSvgName(connection));
                if (!indexes.TryGetValue(key, out var index))
                {
                    index = SmallImageList.Images.Count;
                    SmallImageList.Images.Add(GetSmallImage(connection));
                    LargeImageList.Images.Add(GetLargeImage(connection));
                    indexes[key] = index;
                }

                return index;
            }
        }

        public Image GetLargeImage(Connection connection) => GetImage(connection, true);

        public Image GetLargeImage(int index) => index < 0 ? null : LargeImageList[index];

        public Image GetSmallImage(Connection connection) => GetImage(connection, false);

        public Image GetSmallImage(int index) => index < 0 ? null : SmallImageList[index];

        public string GetSvgName(Connection connection) => connection == null ? null : ConnectionTypeManager.GetDescriptor(connection)?.GetSvgName(connection.ConnectionSubType);

        /// <summary>
        /// True when the entry's image name is a "[colour]" name: its kind's art in a colour.
        /// </summary>
        public bool IsDefaultColoredImage(Connection connection)
        {
            var name = connection?.ImageName;
            return !string.IsNullOrEmpty(name) && name.StartsWith("[") && name.EndsWith("]");
        }

        /// <summary>
        /// Empties the lists; the running overlay comes first.
        /// </summary>
        public void LoadConnectionImages()
        {
            lock (indexes)
            {
                indexes.Clear();
                SmallImageList.Images.Clear();
                LargeImageList.Images.Clear();
                RunningImageIndex = 0;
                SmallImageList.Images.Add(ImageResources.RunningOverlaySmall);
                LargeImageList.Images.Add(ImageResources.RunningOverlaySmall);
            }
        }

        private Image GetImage(Connection connection, bool large)
        {
            if (connection == null)
            {
                return null;
            }

            if (connection.HasImage)
            {
                return new Image(connection.Image);
            }

            if (!string.IsNullOrEmpty(connection.CustomImageID))
            {
                var bytes = CustomImageManager.Images?.FirstOrDefault(image => image.ID.ToString() == connection.CustomImageID)?.CustomImage?.Image;
                if (bytes?.Length > 0)
                {
                    return new Image(bytes);
                }
            }

            var name = connection.ImageName;
            if (IsDefaultColoredImage(connection))
            {
                var color = GetColorFromImageName(name);
                return ImageResources.GetSvgImage(GetSvgName(connection), color, large ? ImageResources.LargeSize : ImageResources.SmallSize);
            }

            if (!string.IsNullOrEmpty(name))
            {
                return GetImage(name, large ? ImageResources.LargeSize : ImageResources.SmallSize)
                    ?? (large ? Kernel.CustomImageService?.LoadCustomLargeImage(name) : Kernel.CustomImageService?.LoadCustomSmallImage(name))
                    ?? (large ? ImageResources.GetLargeImage(name) : ImageResources.GetSmallImage(name));
            }

            var descriptor = ConnectionTypeManager.GetDescriptor(connection);
            return large ? descriptor?.GetLargeImage(connection.ConnectionSubType) : descriptor?.GetSmallImage(connection.ConnectionSubType);
        }
    }
}
