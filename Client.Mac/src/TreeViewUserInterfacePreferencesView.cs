/*
 * Registers TreeViewUserInterfacePreferencesView with the Objective-C runtime as a BaseView
 * subclass that adds no behavior; the IntPtr constructor wraps an existing native instance, and
 * the initWithCoder: one serves nib loading.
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
using Daldevel.RemoteDesktopManager.Business.Settings.Presentation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("TreeViewUserInterfacePreferencesView")]
    public class TreeViewUserInterfacePreferencesView : BaseView
    {
        public TreeViewUserInterfacePreferencesView(IntPtr handle) : base(handle)
        {
        }


        [Export("initWithCoder:")]
        public TreeViewUserInterfacePreferencesView(NSCoder coder) : base(coder)
        {
            
        }

    }
}
