/*
 * Registers a view under the Objective-C name DuoConfigurationView and supplies the handle and
 * coder constructors AppKit uses to create or decode it, adding no behavior to BaseView.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DuoConfigurationView")]
    public class DuoConfigurationView : BaseView
    {
        #region Constracotrs

        public DuoConfigurationView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DuoConfigurationView(NSCoder coder) : base(coder)
        {
        }

        #endregion

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
