/*
 * The view class registered with the Objective-C runtime as DebugLevelView. Both constructors only
 * pass a native handle or an archive coder to BaseView, so it adds no state or behavior.
 */
using System;
using Foundation;
using AppKit;

using System.Resources;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DebugLevelView")]
    public class DebugLevelView : BaseView
    {
        #region Constructor

        public DebugLevelView(nint handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DebugLevelView(NSCoder coder) : base(coder)
        {
        }
        #endregion


    }
}
