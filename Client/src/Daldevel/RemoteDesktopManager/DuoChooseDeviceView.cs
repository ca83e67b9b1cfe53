/*
 * Registers a BaseView subclass under the name the device chooser controller casts its view to; it
 * only forwards the native-handle and initWithCoder constructors and has an empty outlet release
 * hook.
 */
using System;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DuoChooseDeviceView")]
    public class DuoChooseDeviceView : BaseView
    {
        #region Constructors

        public DuoChooseDeviceView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DuoChooseDeviceView(NSCoder coder) : base(coder)
        {
        }

        #endregion

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
