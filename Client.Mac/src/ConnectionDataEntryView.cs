/*
 * Registers the view class used by the data entry editor and marks it as an IFittedView; apart
 * from that it only supplies BaseView's two native constructors.
 */
using System;
using Client;
using Foundation;
using AppKit;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("ConnectionDataEntryView")]
    public class ConnectionDataEntryView : BaseView, IFittedView
	{

		public ConnectionDataEntryView (IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public ConnectionDataEntryView (NSCoder coder) : base (coder)
		{
		}

		private void ReleaseDesignerOutlets()
		{

		}
	}
}
