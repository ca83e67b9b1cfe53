/*
 * Registers a DevOSAScriptView subclass under the Objective-C name RDMOSAScriptView so nib files
 * can instantiate it; it adds no behaviour of its own.
 */
using System;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Webp;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Controls;
using Client.RemoteDesktopManager;
using Daldevel.NativeHelper;

namespace Client.Controls
{
    [Register("RDMOSAScriptView")]
    public class RDMOSAScriptView : DevOSAScriptView
    {
        public RDMOSAScriptView (IntPtr handle) : base(handle)
        {
        }
    }
}
