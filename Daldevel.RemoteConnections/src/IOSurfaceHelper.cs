/*
 * Holds the IOSurface property key names as NSString values, used as dictionary keys when
 * describing a surface's width, height, bytes per element and pixel format.
 */
using Foundation;

namespace Daldevel.RemoteConnections
{
	public static class IOSurfaceHelper
	{
        // https://developer.apple.com/documentation/iosurface/surface_property_keys
		public static readonly NSString kIOSurfaceBytesPerElement = new NSString("IOSurfaceBytesPerElement");
		public static readonly NSString kIOSurfaceHeight = new NSString("IOSurfaceHeight");
		public static readonly NSString kIOSurfacePixelFormat = new NSString("IOSurfacePixelFormat");
		public static readonly NSString kIOSurfaceWidth = new NSString("IOSurfaceWidth");
	}
}
