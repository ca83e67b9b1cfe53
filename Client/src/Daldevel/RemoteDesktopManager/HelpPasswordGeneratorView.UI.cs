/*
 * Declares an empty registered view type for the password generator help page, built from a native
 * handle or a coder.
 */
namespace Daldevel.RemoteDesktopManager
{
	using AppKit;
	using Client;
	using Foundation;
	using System;

    [Register (nameof(HelpPasswordGeneratorView))]
	public class HelpPasswordGeneratorView : BaseView
	{
		public HelpPasswordGeneratorView (IntPtr handle) : base (handle) { }
		[Export ("initWithCoder:")]
		public HelpPasswordGeneratorView (NSCoder coder) : base (coder) { }

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
