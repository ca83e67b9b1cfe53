/*
 * Declares WorkspacesManagerView, a BaseView subclass registered with the Objective-C runtime
 * under that name, adding only the constructors that native code and nib loading need.
 */
using System;
using AppKit;
using BetterCocoa;
using BetterCocoa.DataBinding;
using CoreGraphics;
using Client;
using Drawing = Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Data.DataSource;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Data.Jet;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("WorkspacesManagerView")]
	public class WorkspacesManagerView : BaseView
	{
		public WorkspacesManagerView(IntPtr handle) : base (handle) {}

		/// <summary>
		/// Used when the view is decoded from a nib.
		/// </summary>
		[Export ("initWithCoder:")]
		public WorkspacesManagerView (NSCoder coder) : base (coder) {}
	}
}
