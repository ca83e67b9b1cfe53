/*
 * Root view type for the remote desktop credential prompt, registered so nib loading can create
 * it.
 */
using System;
using Client;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register("RDPCredentialPromptView")]
	public class RDPCredentialPromptView : BaseView
	{
		public RDPCredentialPromptView(nint handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public RDPCredentialPromptView(NSCoder coder) : base(coder)
		{
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
