using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace SessionLogs
{
	/// <summary>
	/// Represents the port forwarding settings view.
	/// </summary>
	[Register("PortForwardConnectionSettingsView")]
    public sealed class PortForwardConnectionSettingsView : SettingsViewBase
	{

        #region Constructors

        /// <summary>
        /// Used when the native object already exists and only its managed wrapper is created, so
        /// the view must not assume any outlets are connected here.
        /// </summary>
        public PortForwardConnectionSettingsView (IntPtr handle) : base (handle)
        {
            // Note: this .ctor should not contain any initialization logic.
        }

        /// <summary>
        /// Used when the view is unarchived from the nib; outlets are not yet connected at this
        /// point.
        /// </summary>
        [Export ("initWithCoder:")]
        public PortForwardConnectionSettingsView (NSCoder aCoder) : base (aCoder)
        {
            // Note: this .ctor should not contain any initialization logic.
        }

        #endregion
    }
}
