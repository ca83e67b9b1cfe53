/*
 * Registers a settings view with the Objective-C runtime, with constructors for wrapping a native
 * handle and for unarchiving from a nib.
 */
using System;
using CoreGraphics;
using Foundation;
using AppKit;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	[Register("RemoteDesktopConnectionExperienceTabView")]
	public class RemoteDesktopConnectionExperienceTabView : Client.BaseView
	{        
		public RemoteDesktopConnectionExperienceTabView (IntPtr handle) : base (handle)
		{
        }

		[Export("initWithCoder:")]
		public RemoteDesktopConnectionExperienceTabView (NSCoder coder) : base (coder)
		{
			
		}
    }
}
