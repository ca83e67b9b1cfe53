/*
 * Window type registered for the interface file; both native constructors, from a handle or from a
 * coder, call Initialize, whose body is empty, so its behaviour comes from BaseWindow.
 */
using System;
using Foundation;
using AppKit;
using ObjCRuntime;
using CoreGraphics;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    public partial class WaitProgressWindow : BaseWindow
    {
        public WaitProgressWindow(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public WaitProgressWindow(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        void Initialize()
        {
        }
    }
}
