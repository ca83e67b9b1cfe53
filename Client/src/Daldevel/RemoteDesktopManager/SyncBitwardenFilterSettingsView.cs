/*
 * The managed side of the native view registered as SyncBitwardenFilterSettingsView. It adds no
 * behaviour of its own and only supplies the two constructors the Objective-C runtime calls: one
 * from an existing native handle and one when decoding from an archive.
 */
#pragma warning disable 1591,0169

using Foundation;
using AppKit;
using CoreGraphics;
using ObjCRuntime;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.UIGrid;

using RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

using static Daldevel.RemoteDesktopManager.FilterConsts;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SyncBitwardenFilterSettingsView")]
	public class SyncBitwardenFilterSettingsView : NSView
	{
		public SyncBitwardenFilterSettingsView (NativeHandle handle) : base (handle) {}

		[Export ("initWithCoder:")]
		public SyncBitwardenFilterSettingsView (NSCoder coder) : base (coder) {}
	}
}
