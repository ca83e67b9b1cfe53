using System;
using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{

	/// <summary>
	/// The nib refers to this registered name; keep the two in step.
	/// </summary>
	[Register("EmbeddedRemoteRegistryView")]
	public class EmbeddedRemoteRegistryView : BaseView
	{
		public EmbeddedRemoteRegistryView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public EmbeddedRemoteRegistryView(NSCoder coder) : base(coder)
		{
		}


	}
}
