/*
 * Registers a BaseView subclass with the Objective-C runtime, adding only the two constructors
 * that native code uses to create it.
 */
using System;

using Foundation;
using Client.Scaffolds;
using Client;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmbeddedS3View")]
    public partial class EmbeddedS3View : BaseView
    {
        public EmbeddedS3View (IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public EmbeddedS3View(NSCoder coder) : base(coder)
        {

        }

    }    
}
