using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Plain view for the Secret Server account dialog; it has no outlets of its own to release.
	/// </summary>
	[Register ("SecretServerMyAccountSettingsView")]
    /// <summary>
    /// Represents the view for customizing your Secret Server account.
    /// </summary>
	public class SecretServerMyAccountSettingsView : Client.BaseView
	{
        #region Constructors

        // Called when created from unmanaged code
        public SecretServerMyAccountSettingsView (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public SecretServerMyAccountSettingsView (NSCoder coder) : base (coder)
		{
		}
		
		#endregion		

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
