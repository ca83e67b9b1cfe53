/*
 * Registers a view class with the Objective-C runtime for a connection override tab; it only
 * passes both native construction paths to BaseView.
 */
using System;

using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("ConnectionOverrideMoreTabView")]
	public class ConnectionOverrideMoreTabView : BaseView {
		public ConnectionOverrideMoreTabView(IntPtr handle) : base (handle) { } 
		
		[Export ("initWithCoder:")]
		public ConnectionOverrideMoreTabView(NSCoder coder) : base (coder) { }

		#region Event Handlers

		#endregion
	}
}
