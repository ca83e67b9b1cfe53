/*
 * Native-backed AppKit view that can be created from an existing handle or unarchived from a nib.
 */
using System;

using Client;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	public partial class PackDataSourceView : BaseView
	{
		public PackDataSourceView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public PackDataSourceView (NSCoder coder) : base(coder)
		{
		}
	}
}
