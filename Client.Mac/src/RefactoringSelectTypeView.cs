/*
 * A bare view registered under RefactoringSelectTypeView, which the type-selection controller
 * loads from its nib and casts its View to.
 */
using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("RefactoringSelectTypeView")]
	public class RefactoringSelectTypeView : BaseView
	{
		public RefactoringSelectTypeView (IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public RefactoringSelectTypeView (NSCoder coder) : base (coder)
		{
		}
	}
}
