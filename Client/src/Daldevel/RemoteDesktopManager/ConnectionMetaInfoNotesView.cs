/*
 * Declares a view type that Cocoa can create by name. Both constructors hand their arguments
 * unchanged to Client.BaseView, and the class adds no state or overrides.
 */
using System;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Resources;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionMetaInfoNotesView")]
    public class ConnectionMetaInfoNotesView : global::Client.BaseView
    {
        public ConnectionMetaInfoNotesView(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Without this export, decoding the view from an archive would find no managed
        /// initWithCoder: to call, and building the view that way would fail.
        /// </summary>
        [Export("initWithCoder:")]
        public ConnectionMetaInfoNotesView(NSCoder coder) : base(coder)
        {
        }
    }
}
