/*
 * Declares an empty registered view type with the two native constructors; it has no outlets of
 * its own to release.
 */
namespace Daldevel.RemoteDesktopManager
{
	using AppKit;
	using Client;
	using Foundation;
	using System;

    [Register (nameof(ForbiddenPasswordView))]
	public class ForbiddenPasswordView : BaseView
	{
		public ForbiddenPasswordView (IntPtr handle) : base (handle) { }
		[Export ("initWithCoder:")]
		public ForbiddenPasswordView (NSCoder coder) : base (coder) { }

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
