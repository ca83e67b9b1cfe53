/*
 * Exposes the Android bitmap that backs an image to client code.
 */
using Android.Graphics;

namespace Daldevel.RemoteDesktopManager.Client
{
	public interface INativeImage
	{
		global::Android.Graphics.Bitmap NativeImage { get; }
	}
}
