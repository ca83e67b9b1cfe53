/*
 * Pairs a view and its controller for one tab of connection overrides. Both are registered with
 * the Objective-C runtime so a nib can create them, and the controller's only added member narrows
 * View to the tab's view type.
 */
using System;
using Client;
using Client.Controls;
using System.Dynamic;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Caching;
using Daldevel.RemoteDesktopManager.Business;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionOverrideMoreTabView")]
    public class ConnectionOverrideMoreTabView : BaseView
    {
        /// <summary>
        /// The handle constructor wraps a native object that already exists; the NSCoder
        /// constructor is used when the view is unarchived from a nib.
        /// </summary>
        public ConnectionOverrideMoreTabView(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public ConnectionOverrideMoreTabView(NSCoder coder) : base(coder)
        {

        }
    }

    [Register("ConnectionOverrideMoreTabViewController")]
    public class ConnectionOverrideMoreTabViewController : BaseOverrideController
    {
        public ConnectionOverrideMoreTabViewController(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public ConnectionOverrideMoreTabViewController(NSCoder coder) : base(coder)
        {
        }

        public ConnectionOverrideMoreTabViewController() : base("ConnectionOverrideMoreTabViewController")
        {
        }

        /// <summary>
        /// Hides the base View behind an explicit cast, which throws InvalidCastException if the
        /// loaded view is of another type.
        /// </summary>
        public new ConnectionOverrideMoreTabView View
        {
            get
            {
                return (ConnectionOverrideMoreTabView)base.View;
            }
        }
    }
}
