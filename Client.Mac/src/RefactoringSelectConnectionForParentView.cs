/*
 * A nib-loaded view with both native constructors; its AwakeFromNib only defers to the base class
 * and adds no setup of its own.
 */
using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("RefactoringSelectConnectionForParentView")]
	public class RefactoringSelectConnectionForParentView : BaseView
	{
		public RefactoringSelectConnectionForParentView (IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public RefactoringSelectConnectionForParentView (NSCoder coder) : base (coder)
		{
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
		}
	}
}
