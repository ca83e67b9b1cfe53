/*
 * Plain Cocoa view registered as PlayListSelectorView. It adds only the constructors used when
 * native code or a nib creates it, and an empty outlet cleanup method.
 */
using System;
using Core;
using Client;
using Foundation;
using AppKit;
using Client.Scaffolds;
using Core.Graphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PlayListSelectorView")]
	public partial class PlayListSelectorView : BaseView
	{

		[Export("initWithCoder:")]
		public PlayListSelectorView(Foundation.NSCoder coder) : base(coder)
		{

		}

		public PlayListSelectorView(IntPtr handle)
			: base(handle)
		{
		}


		private void ReleaseDesignerOutlets()
		{

		}
	}
}
