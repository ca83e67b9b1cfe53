/*
 * A view registered with the Objective-C runtime so the interface file can create it; it adds no
 * behaviour to BaseView and has no outlets to release.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;

	using Foundation;
	using AppKit;

    using Core.Graphics;
    
	using RemoteDesktopManager.Business;

	using Client;

	[Foundation.Register("SelectFromObjectListView")]
	public class SelectFromObjectListView : BaseView
	{
		public SelectFromObjectListView(IntPtr handle) : base(handle)
		{

		}
		
		[Foundation.Export("initWithCoder:")]
		public SelectFromObjectListView(NSCoder coder) : base(coder)
		{
		}

		private void ReleaseDesignerOutlets()
		{
		}
	}
}
