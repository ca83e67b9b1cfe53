/*
 * Backs the GoToAssist settings nib. It adds no state, and its two constructors forward the native
 * handle or the decoder to Client.BaseView.
 */
using System;
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("GoToAssistConnectionSettingsView")]
    public partial class GoToAssistConnectionSettingsView : Client.BaseView
    {
        #region Constructors

        public GoToAssistConnectionSettingsView (IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public GoToAssistConnectionSettingsView (NSCoder coder) : base (coder)
        {
        }

        #endregion
    }
}
