/*
 * Registers the native view VaultLoginView and passes both the handle and NSCoder construction
 * paths to BaseView; it adds no behavior of its own.
 */
using System;
using AppKit;
using Daldevel.Utils;
using Foundation;
using MarkdownSharp;

using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;

namespace Client
{
    [Register ("VaultLoginView")]
    public class VaultLoginView : BaseView
    {
        public VaultLoginView (IntPtr handle) : base(handle)
        {
        }
        [Export("initWithCoder:")]
        public VaultLoginView(NSCoder coder) : base(coder)
        {
        }
    }
}
