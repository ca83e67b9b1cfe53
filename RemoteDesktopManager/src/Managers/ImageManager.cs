using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Gateway to the image service for entry icons.
    /// </summary>
    static class ImageManager
    {
        public static Image ApplicationLarge => ImageResources.ApplicationLarge;

        public static Image ApplicationSmall => ImageResources.ApplicationSmall;

        /// <summary>
        /// The entry images that image indexes refer to, in the small size.
        /// </summary>
        public static Core.Graphics.ImageList SmallImageList => Kernel.ImageService.SmallImageList;

        public static Image DashboardApplicationLarge => ImageResources.DashboardApplicationLarge;

        /// <summary>
        /// Small tree icons given as base64 PNG. Their art is not in the first commit: each is a blank
        /// (transparent) 16x16 placeholder.
        /// </summary>
        public const string DashboardCredentialsyncPasswordstateSampleListTree = BlankPng16;

        public const string VaultOpen16 = BlankPng16;

        private const string BlankPng16 = "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAEklEQVR42mNgGAWjYBSMAggAAAQQAAGvRYgsAAAAAElFTkSuQmCC";

        /// <summary>
        /// A null deviceDPI is passed through, so the service picks the scaling.
        /// </summary>
        public static Image GetImageFromImageBytes(byte[] imageBytes, int size, int? deviceDPI = null) => Kernel.ImageService.GetImageFromImageBytes(imageBytes, size, deviceDPI);

        /// <summary>
        /// Two overloads: one resolves the palette from an entry, the other from a bare connection
        /// type.
        /// </summary>
        public static ImagePaletteType GetImagePaletteType(Connection connection) => Kernel.ImageService.GetImagePaletteType(connection);

        public static ImagePaletteType GetImagePaletteType(ConnectionType connectionType) => Kernel.ImageService.GetImagePaletteType(connectionType);

        public static Image GetImageByConnectionID(string connectionID, int? deviceDpi = null) => Kernel.ImageService.GetImageByConnectionID(connectionID);
        
        internal static Image GetLargeImage(Connection connection) => Kernel.ImageService.GetLargeImage(connection);

        /// <summary>
        /// The image service finds the entry's image from the entry itself; the engine adds nothing.
        /// </summary>
        internal static Image GetLargeImage(ConnectionEngine engine, Connection connection) => GetLargeImage(connection);

        /// <summary>
        /// The entry's index in the small image list, or its selected image's.
        /// </summary>
        internal static int GetImageIndex(Connection connection, bool selected = false) => Kernel.ImageService.GetImageIndex(connection, selected);

        internal static Image GetSmallImage(Connection connection) => Kernel.ImageService.GetSmallImage(connection);

        internal static Image GetSmallImage(ConnectionEngine engine, Connection connection) => GetSmallImage(connection);

        internal static Image GetDefaultLargeImage(ConnectionType connectionType, string connectionSubType) => Kernel.ImageService.GetDefaultLargeImage(connectionType, connectionSubType);

        internal static Image GetDefaultSmallImage(ConnectionType connectionType, string connectionSubType) => Kernel.ImageService.GetDefaultSmallImage(connectionType, connectionSubType);

        /// <summary>
        /// The web site's icon, or defaultImage when none comes within the timeout (milliseconds).
        /// </summary>
        internal static Image GetFavicon(string website, Image defaultImage = null, int timeout = 2000) => Kernel.ImageService.GetFavicon(website, defaultImage, timeout);

        internal static Task<Image> GetFaviconAsync(string website) => Task.Run(() => GetFavicon(website));

        internal static bool IsDefaultColoredImage(Connection connection) => Kernel.ImageService.IsDefaultColoredImage(connection);

        /// <summary>
        /// The same test on an image name alone, as the image pickers hold it.
        /// </summary>
        internal static bool IsDefaultColoredImage(string imageName) => Kernel.ImageService.IsDefaultColoredImage(new Connection { ImageName = imageName });

        /// <summary>
        /// Resolves the default SVG name from type, sub type and master sub type, with no entry
        /// needed.
        /// </summary>
        internal static string GetDefaultSvgName(ConnectionType connectionType, string connectionSubType, string connectionMasterSubType) => Kernel.ImageService.GetDefaultSvgName(connectionType, connectionSubType, connectionMasterSubType);

        internal static string GetSvgName(Connection connection) => Kernel.ImageService.GetSvgName(connection);

        /// <summary>
        /// The entry's default SVG name, from its type, sub type and master sub type.
        /// </summary>
        internal static string GetDefaultSvgName(Connection connection) => connection == null ? null : GetDefaultSvgName(connection.ConnectionType, connection.ConnectionSubType, connection.ConnectionMasterSubType);

        /// <summary>
        /// Whether the engine's data source lets entries have custom images: its own setting, or its default
        /// (AllowCustomImageDefaultValue) while the setting is left to the data source.
        /// </summary>
        internal static bool AllowCustomImage(ConnectionEngine engine)
        {
            var dataSource = engine?.DataSource;
            if (dataSource == null)
            {
                return false;
            }

            switch (dataSource.AllowCustomImage)
            {
                case DefaultBoolean.Yes:
                    return true;
                case DefaultBoolean.No:
                    return false;
                default:
                    return dataSource.AllowCustomImageDefaultValue;
            }
        }

        /// <summary>
        /// Loads the entry images through the service; it has no parameters and returns nothing.
        /// </summary>
        internal static void LoadConnectionImages() => Kernel.ImageService.LoadConnectionImages();

        /// <summary>
        /// The SVG text as an image of the given size, drawn by the image service.
        /// </summary>
        public static Image ConvertSvgToImage(string svg, int size) => ConvertSvgToImage(System.Text.Encoding.UTF8.GetBytes(svg ?? string.Empty), size);

        public static Image ConvertSvgToImage(byte[] svgBytes, int size) => GetImageFromImageBytes(svgBytes, size);

        /// <summary>
        /// The image file scaled to the width.
        /// </summary>
        public static Image GetImage(string fileName, int size) => Kernel.ImageService.GetImage(fileName, size);

        /// <summary>
        /// The engine plays no part; the overload keeps the engine-first call form.
        /// </summary>
        public static Image GetImage(ConnectionEngine engine, string fileName, int size) => GetImage(fileName, size);

        /// <summary>
        /// The encoded bytes as an image of their own size.
        /// </summary>
        public static Image GetImage(byte[] imageBytes) => imageBytes == null ? null : new Image(imageBytes);

        public static byte[] GetImageBytes(Image image) => Kernel.ImageService.GetImageBytes(image);

        /// <summary>
        /// True when the bytes are SVG text: an svg element within their first kilobyte.
        /// </summary>
        public static bool IsSvgBytes(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return false;
            }

            var head = System.Text.Encoding.UTF8.GetString(bytes, 0, System.Math.Min(bytes.Length, 1024));
            return head.IndexOf("<svg", System.StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// True when no image is set or the image has the same bytes as the default large image that
        /// one of the descriptors gives for the sub type, so the entry has no image of its own.
        /// </summary>
        public static bool IsDefaultLargeImage(Image image, string connectionSubType, System.Collections.Generic.IEnumerable<IConnectionTypeDescriptor> descriptors)
        {
            if (image == null)
            {
                return true;
            }

            var bytes = GetImageBytes(image);
            if (bytes == null || descriptors == null)
            {
                return false;
            }

            foreach (var descriptor in descriptors)
            {
                var defaultImage = descriptor?.GetLargeImage(connectionSubType);
                if (defaultImage != null && System.Linq.Enumerable.SequenceEqual(bytes, GetImageBytes(defaultImage) ?? System.Array.Empty<byte>()))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The converter of SVG art to images that the start hands to ImageResources. The first commit holds none of
        /// its conversions (ImageResources draws SVG names as blank placeholders), so it has no members yet.
        /// </summary>
        public sealed class SvgConverterService
        {
        }
    }
}
