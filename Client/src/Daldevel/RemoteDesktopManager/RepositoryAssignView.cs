/*
 * Registers a view class by its Objective-C name so a nib can create it, either from a native
 * handle or by decoding.
 */
using AppKit;
using CoreGraphics;
using System;

namespace Daldevel.RemoteDesktopManager
{
	[Foundation.Register("RepositoryAssignView")]
    public class RepositoryAssignView : Client.BaseView
	{
		#region Constructors

		public RepositoryAssignView(IntPtr handle) : base(handle)
		{
		}

		[Foundation.Export("initWithCoder:")]
		public RepositoryAssignView(Foundation.NSCoder coder) : base(coder)
		{
		}

		#endregion
	}
}
