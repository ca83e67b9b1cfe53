using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("PromptCmdParametersView")]
	public class PromptCmdParametersView : BaseView
	{
		public PromptCmdParametersView (nint handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public PromptCmdParametersView (NSCoder coder) : base (coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
