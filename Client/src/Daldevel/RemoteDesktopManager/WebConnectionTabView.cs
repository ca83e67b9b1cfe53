/*
 * The view class for the web connection tab, registered under its Objective-C name so nib loading
 * and native handles can create it; it adds no behavior to BaseView.
 */
using System;
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("WebConnectionTabView")]
	public class WebConnectionTabView : BaseView
	{
		public WebConnectionTabView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public WebConnectionTabView(NSCoder coder) : base(coder)
		{
		}
	}
}
