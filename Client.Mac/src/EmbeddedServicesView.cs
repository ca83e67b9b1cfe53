/*
 * Registers a view under the Objective-C name EmbeddedRemoteServicesView, with the constructors
 * the runtime uses to create or unarchive it.
 */
using System;
using Foundation;
using AppKit;
using Client;

namespace Daldevel.RemoteDesktopManager
{


	[Register("EmbeddedRemoteServicesView")]
	public class EmbeddedRemoteServicesView : BaseView
	{
		public EmbeddedRemoteServicesView(IntPtr handle) : base(handle){
		}

		[Export("initWithCoder:")]
		public EmbeddedRemoteServicesView(NSCoder coder) : base(coder){
		}

		private void ReleaseDesignerOutlets()
		{
		}

	}

}
