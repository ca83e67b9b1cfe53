/*
 * A native Cocoa view class with no logic of its own; its two constructors only pass the native
 * handle or nib coder to BaseView.
 */
using System;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.DotNet;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using PassMan.Client.Data.OnePassword;
using ImageResources = Daldevel.RemoteDesktopManager.Managers.ImageResources;

namespace Client
{
    [Register ("AdvancedApplicationPasswordView")]
    public class AdvancedApplicationPasswordView : BaseView
    {
        /// <summary>
        /// Used when an existing native object is wrapped in this managed class.
        /// </summary>
        public AdvancedApplicationPasswordView(IntPtr handle)
            : base(handle)
        {
        }

        /// <summary>
        /// Lets the view be created when a nib or storyboard containing it is unarchived.
        /// </summary>
        [Export("initWithCoder:")]
        public AdvancedApplicationPasswordView(NSCoder coder)
            : base(coder)
        {
        }
    }
}
