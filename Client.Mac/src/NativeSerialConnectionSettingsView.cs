using Client;
using Client.Presenters;
using System;
using AppKit;
using Foundation;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Registered under this name so the nib and Objective-C runtime can create the class; it adds
    /// no members beyond the two base constructors.
    /// </summary>
    [Register("NativeSerialConnectionSettingsView")]
    public class NativeSerialConnectionSettingsView : BaseView
    {
        // Called when created from unmanaged code
        public NativeSerialConnectionSettingsView(IntPtr handle) : base(handle)
        {

        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public NativeSerialConnectionSettingsView(NSCoder coder) : base(coder)
        {
        }
    }
}
