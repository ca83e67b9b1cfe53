/*
 * Delegate signatures for certificate checks, display changes, updated regions and server
 * clipboard text, each taking an IntPtr context first.
 */
using System;

namespace Daldevel.RemoteDesktopManager
{
	public delegate int VncVerifyCertificateCallback(IntPtr context, IntPtr data, int size);

	public delegate void VncDisplayChangeCallback(IntPtr context, IntPtr updateRect);

	public delegate void RegionUpdatedCallback(IntPtr context, int x, int y, int width, int height);

	public delegate void ServerClipboardCallback(IntPtr context, IntPtr text, int length);
}
