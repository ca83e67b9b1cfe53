/*
 * Declares a view class registered with the runtime so a nib can create it from a native handle or
 * a coder.
 */
using Foundation;
using AppKit;
using System;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("WaykChallengeQuestionView")]
	public class WaykChallengeQuestionView : Client.BaseView
	{
		public WaykChallengeQuestionView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public WaykChallengeQuestionView (NSCoder coder) : base (coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
