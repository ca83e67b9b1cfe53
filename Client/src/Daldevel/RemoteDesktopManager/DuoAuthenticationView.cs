/*
 * Registers a BaseView subclass under the name the Duo authentication controller casts its view
 * to; it adds no behavior beyond forwarding the native-handle and initWithCoder constructors, plus
 * an empty outlet release hook.
 */
using System;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DuoAuthenticationView")]
    public class DuoAuthenticationView : BaseView
    {
        #region Constructors

        public DuoAuthenticationView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DuoAuthenticationView(NSCoder coder) : base(coder)
        {
        }

        #endregion

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
