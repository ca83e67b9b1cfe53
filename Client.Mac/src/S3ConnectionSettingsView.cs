/*
 * Registers the view class that S3ConnectionSettingsViewController casts its View to; it adds
 * nothing beyond BaseView and the two native constructors.
 */
using System;

using Foundation;
using AppKit;
using Client.Scaffolds;
using Client;
using Daldevel.RemoteDesktopManager.Business;


namespace Daldevel.RemoteDesktopManager
{
    [Register("S3ConnectionSettingsView")]
    public partial class S3ConnectionSettingsView : BaseView
    {
        
        public S3ConnectionSettingsView (IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public S3ConnectionSettingsView(NSCoder coder) : base(coder)
        {

        }

    }    
}
