/*
 * Declares a view derived from BaseView and registers it with the Objective-C runtime under its
 * class name; both constructors only pass a native handle or an NSCoder to the base.
 */
using System;

using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.UIGrid;
using Daldevel.RemoteDesktopManager.Properties;
using DaldevelCommon.Extensions;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register(nameof(APIKeyCredentialsSettingsView))]
    public class APIKeyCredentialsSettingsView : BaseView
    {
        public APIKeyCredentialsSettingsView(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public APIKeyCredentialsSettingsView(NSCoder coder) : base(coder)
        {
            
        }
    }
}
