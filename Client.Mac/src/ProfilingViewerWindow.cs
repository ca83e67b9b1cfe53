/*
 * Window class registered with the Objective-C runtime as ProfilingViewerWindow so the xib can
 * create it; it only passes both native constructors on to BaseWindow.
 */
using AppKit;
using Client;
using System;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
    [Foundation.Register("ProfilingViewerWindow")]
    public class ProfilingViewerWindow : BaseWindow
    {

        public ProfilingViewerWindow(IntPtr handle) : base(handle)
        {
        }

        /// <summary>Used when loading from the xib.</summary>
        [Foundation.Export("initWithCoder:")]
        public ProfilingViewerWindow(Foundation.NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
