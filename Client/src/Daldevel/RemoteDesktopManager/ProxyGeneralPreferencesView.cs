/*
 * Gives the native runtime the two constructors it needs, one from an existing native handle and
 * one from an archived interface description.
 */
using System;
using AppKit;
using CoreGraphics;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ProxyGeneralPreferencesView")]
	public class ProxyGeneralPreferencesView : BaseView
	{
		public ProxyGeneralPreferencesView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ProxyGeneralPreferencesView(NSCoder coder) : base(coder)
		{
		}
	}
}
