/*
 * Registers a gateway credentials view under an Objective-C name, so it can be created by handle
 * or from a nib; its behavior comes from GatewayViewBase.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Foundation;
using AppKit;

namespace SessionLogs
{
	[Register ("RemoteDesktopConnectionGatewayCredentialsView")]
	public sealed class RemoteDesktopConnectionGatewayCredentialsView : GatewayViewBase
	{
		public RemoteDesktopConnectionGatewayCredentialsView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public RemoteDesktopConnectionGatewayCredentialsView (NSCoder coder) : base (coder)
		{
		}
	}
}
