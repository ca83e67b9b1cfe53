/*
 * Registers a window class under the Objective-C name SessionLogsWindow, so it can be created from
 * a native handle or loaded from an archive through initWithCoder:; its behaviour comes from
 * BaseWindow.
 */
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Data.Models;
using Daldevel.RemoteDesktopManager.Data.Utils;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Structures;
using Daldevel.UIGrid;
using Daldevel.Utils;
using Foundation;
using System;
using static Daldevel.RemoteDesktopManager.Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SessionLogsWindow")]
    public class SessionLogsWindow : BaseWindow
    {
        public SessionLogsWindow(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SessionLogsWindow(NSCoder coder) : base(coder) 
        {
        }
    }
}
