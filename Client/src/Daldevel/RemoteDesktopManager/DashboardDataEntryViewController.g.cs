using System;

using AppKit;
using Client;
using Client.Controls;
using Client.Controls.Table;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using static Daldevel.RemoteDesktopManager.Kernel;
using System.IO.MemoryMappedFiles;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("DashboardDataEntryView")]
	public class DashboardDataEntryView : RDMBaseView
	{
		public DashboardDataEntryView (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public DashboardDataEntryView (NSCoder coder) : base (coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
		
	}
}
