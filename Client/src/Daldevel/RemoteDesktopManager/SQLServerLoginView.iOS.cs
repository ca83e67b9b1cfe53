/*
 * Registers a BaseView subclass as SQLServerLoginView so nib loading can build it through its
 * handle or coder constructor; it adds no behavior.
 */
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.ViewModels.DataSources;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SQLServerLoginView")]
	public class SQLServerLoginView : BaseView
	{
		public SQLServerLoginView(nint handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SQLServerLoginView(NSCoder coder) : base(coder)
		{
		}

		private void ReleaseDesignerOutlets()
		{
		}
	}
}
