/*
 * Registers a GatewayViewBase subclass under an Objective-C name so nibs can create it; beyond its
 * constructors it adds no behavior.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;

namespace SessionLogs
{
	[Register ("CiscoAnyConnectVPNSettingsView")]
	public sealed class CiscoAnyConnectVpnSettingsView : GatewayViewBase
	{
		public CiscoAnyConnectVpnSettingsView (IntPtr handle) : base (handle) { }

		[Export ("initWithCoder:")]
		public CiscoAnyConnectVpnSettingsView (NSCoder coder) : base (coder) { }

		private void DoDisposeOutlets ()
		{

		}
	}
}
