/*
 * Cocoa view registered with the Objective-C runtime as SelectSecretServerEntryView, created
 * either from a native handle or from an archive through initWithCoder:;
 * SelectSecretServerEntryViewController casts its View to this type.
 */
using System;
using AppKit;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.PasswordManagers;
using Daldevel.RemoteDesktopManager.Business.PasswordManagers.SecretServer;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Foundation.Register("SelectSecretServerEntryView")]
    public class SelectSecretServerEntryView : Client.BaseView
    {
        public SelectSecretServerEntryView (IntPtr handle) : base (handle)
        {
        }


        [Export ("initWithCoder:")]
        public SelectSecretServerEntryView (NSCoder coder) : base (coder)
        {
        }


        /// <summary>
        /// Has no outlets to release, so it does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets ()
        {
        }
    }
}
