/*
 * A native-backed view registered with the Objective-C runtime, created from an existing native
 * handle or unarchived from a XIB through initWithCoder:.
 */
using AppKit;
using Foundation;
using System;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("SelectKeePassCredentialsView")]
    public partial class SelectKeePassCredentialsView : BaseView
    {
        public SelectKeePassCredentialsView (nint handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public SelectKeePassCredentialsView (NSCoder coder) : base (coder)
        {
            
        }
    }
}
