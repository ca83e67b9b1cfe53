/*
 * Declares the AppKit view behind the share-properties page, registered with the runtime as
 * SharePropertiesView. It adds only the native-handle and coder constructors and has no outlets to
 * release.
 */
using System;

using Foundation;
using AppKit;

using ObjCRuntime;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Tunning;
using Daldevel.Shell.Core;
using Daldevel.Kernel.Core;
using Client;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("SharePropertiesView")]
    public class SharePropertiesView : BaseView
    {
		public SharePropertiesView (IntPtr handle) : base (handle)
		{

		}

		/// <summary>
		/// Nib and storyboard decoding reach the view through this initWithCoder: export.
		/// </summary>
		[Export("initWithCoder:")]
		public SharePropertiesView (NSCoder coder) : base (coder)
		{

		}

		void ReleaseDesignerOutlets ()
		{
		}
    }
}
