/*
 * Registers a view type with the Objective-C runtime and lets it be built from a native object
 * handle or from archived interface data.
 */
using System;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("EmbeddedRemoteProcessesView")]
	public class EmbeddedRemoteProcessesView : Client.BaseView
	{
		public EmbeddedRemoteProcessesView (IntPtr handle) : base (handle)
		{
		}
	
		/// <summary>
		/// Called when the view is unarchived through NSCoding, passing the coder on to the base
		/// view.
		/// </summary>
		[Foundation.Export("initWithCoder:")]
		public EmbeddedRemoteProcessesView (Foundation.NSCoder coder) : base (coder)
		{
		}
		private void ui_connectServerButton_click ()
		{
		}
	}
}
