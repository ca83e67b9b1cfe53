/*
 * AppKit view for repository details, created from a native handle or decoded from a nib through
 * initWithCoder.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	public partial class RepositoryInfoView : BaseView
	{
		public RepositoryInfoView(nint handle) : base(handle) { }

		[Export("initWithCoder:")]
		public RepositoryInfoView(NSCoder coder) : base(coder) { }
	}
}
