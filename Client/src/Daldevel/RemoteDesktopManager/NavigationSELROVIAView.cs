/*
 * Registers a view class with the Objective-C runtime, with one constructor for wrapping an
 * existing native instance and one for loading it from a nib archive.
 */
using System;
using System.CodeDom.Compiler;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Forms;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("NavigationSELROVIAView")]
	public class NavigationSELROVIAView : Client.BaseView
	{
		public NavigationSELROVIAView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public NavigationSELROVIAView (NSCoder coder) : base (coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
