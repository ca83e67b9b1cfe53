using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace SessionLogs
{
	/// <summary>
	/// Represents the edit view for a port forward.
	/// </summary>
	[Register("EditPortForwardView")]
	public sealed class EditPortForwardView : SettingsViewBase
    {
        #region Constructors

        /// <summary>
        /// Used when the native object already exists; do not touch outlets here.
        /// </summary>
        public EditPortForwardView (IntPtr handle) : base (handle)
        {
            // Note: this .ctor should not contain any initialization logic.
        }

        /// <summary>
        /// Used when unarchived from the nib, before outlets are connected.
        /// </summary>
        [Export ("initWithCoder:")]
        public EditPortForwardView (NSCoder aCoder) : base (aCoder)
        {
            // Note: this .ctor should not contain any initialization logic.
        }

        #endregion
    }
}
