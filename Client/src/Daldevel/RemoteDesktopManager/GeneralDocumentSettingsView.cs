/*
 * Registers a BaseView subclass with the Objective-C runtime and supplies the handle and NSCoder
 * constructors that native code or a nib uses to create it.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;
	using Foundation;
  using Client;

	[Register ("GeneralDocumentSettingsView")]
	public class GeneralDocumentSettingsView : BaseView
    {
		#region Constructors

		public GeneralDocumentSettingsView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public GeneralDocumentSettingsView (NSCoder coder) : base (coder)
        {
		}

		#endregion

    }
}
