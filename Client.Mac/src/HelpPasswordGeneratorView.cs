/*
 * Backs the password generator help view and registers it with the Objective-C runtime; its two
 * constructors let the runtime wrap a native handle or decode the view from a nib.
 */
using System;
using AppKit;
using Client;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Frames;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register("HelpPasswordGeneratorView")]
    public class HelpPasswordGeneratorView : BaseView
    {
        public HelpPasswordGeneratorView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public HelpPasswordGeneratorView(NSCoder coder) : base(coder)
        {
        }
    }
}
