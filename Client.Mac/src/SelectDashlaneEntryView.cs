/*
 * Registers a view named SelectDashlaneEntryView with the Objective-C runtime. It provides the two
 * constructors the runtime uses and an empty outlet-release method.
 */
using System;
using System.Dynamic;
using AppKit;
using Client;
using Foundation;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("SelectDashlaneEntryView")]
    public class SelectDashlaneEntryView : BaseView
    {
        public SelectDashlaneEntryView(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public SelectDashlaneEntryView(NSCoder coder) : base(coder)
        {

        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
