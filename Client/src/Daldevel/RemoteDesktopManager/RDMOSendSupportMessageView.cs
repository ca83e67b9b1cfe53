/*
 * The view class registered as RDMOSendSupportMessageView for the support message dialog. Both
 * constructors simply hand the native handle or nib coder to BaseView, and the class holds no
 * state or logic of its own.
 */
using System;

using System.Resources;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Managers;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RDMOSendSupportMessageView")]
    public class RDMOSendSupportMessageView : BaseView
    {
        #region Constructor

        public RDMOSendSupportMessageView(nint handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RDMOSendSupportMessageView(NSCoder coder) : base(coder)
        {
        }
        #endregion
    }
}
