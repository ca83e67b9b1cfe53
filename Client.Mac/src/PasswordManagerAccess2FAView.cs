/*
 * Native view for the two-factor code dialog. It adds only the handle and coder constructors to
 * the base view.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PasswordManagerAccess2FAView")]
    public class PasswordManagerAccess2FAView : Client.BaseView
    {
        #region Constructors
        
        public PasswordManagerAccess2FAView (IntPtr handle) : base (handle)
        {
        }

		[Export("initWithCoder:")]
		public PasswordManagerAccess2FAView(NSCoder coder) : base(coder)
		{ }

		#endregion Constructors
	}
}
