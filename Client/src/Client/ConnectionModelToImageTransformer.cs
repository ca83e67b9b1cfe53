/*
 * A binding value transformer that turns a ConnectionModel into the large image for its
 * connection, returned as an NSImage.
 */
using AppKit;
using CoreGraphics;
using Client.Helpers;
using Client.Localization;
using Client.Scaffolds;
using Daldevel.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Client
{
    [Foundation.Register("ConnectionModelToImageTransformer")]
    public class ConnectionModelToImageTransformer : NSValueTransformer
    {
        public ConnectionModelToImageTransformer()
        {
        }

        public override NSObject TransformedValue(NSObject value)
        {
            var connection = value as ConnectionModel;
            if (connection != null)
            {
                var nativeImage = ImageService.GetLargeImage(connection.Connection);
                if (nativeImage != null)
                {
                    return nativeImage.ToNSImage();
                }
            }

            // This fallback is reached for input that is not a ConnectionModel, including null,
            // and when the image service returns no image, so the binding always gets some image.
            return ImageResources.DashboardHomeLarge.ToNSImage();
        }
    }
}
