/*
 * Backing view class registered as RegistrationFreeOptionsView so interface files can instantiate
 * it; its constructors only forward to BaseView, and it has no outlets.
 */
using System;

using AppKit;
using CoreGraphics;
using Foundation;

using Client;
using Client.Controls;

using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;


namespace Daldevel.RemoteDesktopManager
{
	[Register("RegistrationFreeOptionsView")]
	public class RegistrationFreeOptionsView : BaseView
	{
		public RegistrationFreeOptionsView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public RegistrationFreeOptionsView(NSCoder coder) : base(coder)
		{
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
