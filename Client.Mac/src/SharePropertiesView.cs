/*
 * Registers SharePropertiesView with Objective-C so a nib can instantiate it; both constructors
 * only forward to BaseView.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Client.Classes;
using Daldevel.RemoteDesktopManager.Managers;
using Kernel = Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SharePropertiesView")]
	public class SharePropertiesView : BaseView
	{
		/// <summary>
		/// Used by the runtime when wrapping an existing native instance from its handle.
		/// </summary>
		public SharePropertiesView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SharePropertiesView (NSCoder coder) : base (coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
