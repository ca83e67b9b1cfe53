/*
 * Empty AppKit view subclass for the credential data entry settings, registered by name so a nib
 * can create it; it only forwards its two native constructors to BaseView.
 */
using System;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.RemoteManagement;


using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Controls;


using Client;


namespace Daldevel.RemoteDesktopManager
{
    [Register("CredentialDataEntrySettingsView")]
    public class CredentialDataEntrySettingsView : BaseView
    {
        public CredentialDataEntrySettingsView(nint handle) : base(handle)
        {
        }

        [Export ("initWithCoder:")]
        public CredentialDataEntrySettingsView (NSCoder coder) : base (coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
