/*
 * Registers a native view class with the Objective-C runtime for import-file selection; its
 * constructors only pass the handle or coder to BaseView.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SelectImportFile")]
	public class SelectImportFile : BaseView
	{
		public SelectImportFile (IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public SelectImportFile (NSCoder coder) : base (coder)
		{
		}

		private void ReleaseDesignerOutlets()
		{
		}
	}
}
