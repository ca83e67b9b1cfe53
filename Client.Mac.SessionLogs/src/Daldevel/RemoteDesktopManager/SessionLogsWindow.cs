/*
 * Registers a BaseWindow subclass as SessionLogsWindow, adding only the native-handle and archive
 * constructors the runtime uses to create it.
 */
using System;
using Client;
using Client.RemoteDesktopManager;

using AppKit;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SessionLogsWindow")]
    public class SessionLogsWindow : BaseWindow
    {
        #region Constructors

        public SessionLogsWindow(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SessionLogsWindow(NSCoder coder) : base(coder)
        {
        }
        #endregion
    }
}
