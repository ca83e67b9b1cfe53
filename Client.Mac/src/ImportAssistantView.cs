/*
 * Declares the import assistant view and registers it with the Objective-C runtime; it adds
 * nothing to its base apart from constructors for native handle wrapping and nib decoding.
 */
using System;
using AppKit;
using Client;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Connectors;
using Daldevel.RemoteDesktopManager.Frames;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ImportAssistantView")]
    public class ImportAssistantView : BaseView
    {
        public ImportAssistantView (IntPtr handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public ImportAssistantView(NSCoder coder) : base(coder)
        {
        }
    }
}
