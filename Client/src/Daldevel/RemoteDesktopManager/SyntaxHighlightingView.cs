/*
 * A native AppKit view type that the syntax highlighting controller uses as its root view. It is
 * registered with the Objective-C runtime and only forwards its two constructors to BaseView.
 */
using System;
using System.Windows;
using AppKit;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Model = Client.Scaffolds.SyntaxHighlightingItemModel;
using Daldevel.RemoteDesktopManager.Business.Options;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SyntaxHighlightingView")]
	public class SyntaxHighlightingView : BaseView
	{
		#region Constructors
		/// <summary>
		/// Used when the runtime wraps a native instance that already exists.
		/// </summary>
		public SyntaxHighlightingView(IntPtr handle) : base(handle)
		{

		}

		/// <summary>
		/// Called when the view is decoded from a nib.
		/// </summary>
		[Export("initWithCoder:")]
		public SyntaxHighlightingView(NSCoder coder) : base(coder)
		{

		}
		#endregion
	}
}
