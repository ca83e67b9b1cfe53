/*
 * Registers a view with the Objective-C runtime as "SelectTerminalAlgorithmSupportSettingsView",
 * providing only the handle and initWithCoder: constructors needed to create it natively or from a
 * nib, both passing straight to BaseView.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using AppKit;

namespace Client
{
	#region TerminalAlgorithmSupportWindow

	[Register ("SelectTerminalAlgorithmSupportSettingsView")]
	public class SelectTerminalAlgorithmSupportSettingsView : BaseView
	{
		#region Constructors

		public SelectTerminalAlgorithmSupportSettingsView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SelectTerminalAlgorithmSupportSettingsView (NSCoder coder) : base (coder)
		{
		}


		#endregion
    }
    #endregion


}
