/*
 * Registers a BaseView subclass under a native class name for the runtime and nib loading; both
 * constructors only forward to BaseView.
 */
using System;
using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("XenServerConnectionSettingsView")]
    public class XenServerConnectionSettingsView : BaseView
    {
        #region Constructors

        public XenServerConnectionSettingsView(IntPtr handle) : base(handle)
        {   
        }

        [Export("initWithCoder:")]
        public XenServerConnectionSettingsView(NSCoder coder) : base(coder)
        {
        }
        #endregion
    }

}
