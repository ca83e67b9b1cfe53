/*
 * Empty AppKit view subclass for the email data entry settings, registered under its class name
 * for nib loading, with only the handle and coder constructors forwarded to BaseView.
 */
using System;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.RemoteManagement;
using Daldevel.RemoteDesktopManager.Managers;

using Daldevel.RemoteDesktopManager.Business;


using Daldevel.RemoteDesktopManager.Controls;
using Client;
using Daldevel.RemoteDesktopManager.Properties;


namespace Daldevel.RemoteDesktopManager
{
    [Register("EmailDataEntrySettingsView")]
    public class EmailDataEntrySettingsView : BaseView
    {
        public EmailDataEntrySettingsView(nint handle) : base (handle)
        {
        }

        /// <summary>
        /// Called when the view is unarchived from a nib.
        /// </summary>
        [Export ("initWithCoder:")]
        public EmailDataEntrySettingsView (NSCoder coder) : base (coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
