/*
 * View registered as PortForwardConnectionSettingsView that adds no behaviour to BaseView.
 * PortForwardConnectionSettingsViewController casts its base View to this type. The two
 * constructors cover creation from a native handle and decoding from a nib.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;
using MSTSCLib;
using System.Windows.Forms;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using PortForward = Daldevel.RemoteDesktopManager.Business.PortForward;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PortForwardConnectionSettingsView")]
	public class PortForwardConnectionSettingsView : BaseView
	{
		public PortForwardConnectionSettingsView(IntPtr handle) : base(handle)
		{

		}

		[Export("initWithCoder:")]
		public PortForwardConnectionSettingsView(NSCoder coder) : base(coder)
		{

		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
