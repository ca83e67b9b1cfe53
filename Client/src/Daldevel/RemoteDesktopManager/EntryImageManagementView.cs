/*
 * Declares an AppKit view registered with the Objective-C runtime as EntryImageManagementView that
 * adds no behaviour to BaseView. Its two constructors let the runtime create it from a native
 * handle or from an archive.
 */
using System.CodeDom.Compiler;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.Images;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.Mini.Cells;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Foundation;
using ObjCRuntime;
using RemoteDesktopManager.Business.Images;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("EntryImageManagementView")]
	public class EntryImageManagementView : BaseView
	{
		/// <summary>
		/// Called when the runtime wraps an existing native instance by its handle.
		/// </summary>
		public EntryImageManagementView (NativeHandle handle) : base (handle)
		{
		}

		/// <summary>
		/// Exported as initWithCoder: so that an archived nib or storyboard can create this view.
		/// </summary>
		[Export("initWithCoder:")]
		public EntryImageManagementView(NSCoder coder) : base(coder)
		{
		}
	}
}
