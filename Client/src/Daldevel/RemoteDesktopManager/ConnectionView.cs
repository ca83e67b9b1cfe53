/*
 * Registers an AppKit view that can be created from a native handle or unarchived through
 * initWithCoder:, with an InitUI method that currently does nothing.
 */
using System;
using AppKit;
using Client;
using Client.Scaffolds;
using CoreGraphics;
using Daldevel.MMTabBarDotNet;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionView")]
    public class ConnectionView : BaseView
    {
        public ConnectionView(nint handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ConnectionView(NSCoder coder) : base(coder)
        {
        }

        void InitUI()
        {			
		}
   }
}
