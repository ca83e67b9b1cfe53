/*
 * Registers RemoteToolsToolsPreferencesView with the Objective-C runtime as a BaseView subclass
 * that adds no behavior; the IntPtr constructor wraps an existing native instance, and the
 * initWithCoder: one serves loading from an archived nib.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;
using CoreAnimation;
using RemoteDesktopManager.Mac;
using Client;
using Client.Interfaces;
using Daldevel.MacMMTabBar;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RemoteToolsToolsPreferencesView")]
    public class RemoteToolsToolsPreferencesView : BaseView
    {
        public RemoteToolsToolsPreferencesView(IntPtr handle) : base(handle)
        {
        }


        [Export("initWithCoder:")]
        public RemoteToolsToolsPreferencesView(NSCoder coder) : base(coder)
        {
            
        }

        /// <summary>
        /// The class declares no outlets, so there is nothing to release here.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
        }
    }
}
