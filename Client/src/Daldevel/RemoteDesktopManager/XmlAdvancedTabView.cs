/*
 * Registers XmlAdvancedTabView as a BaseView that can be built from a native handle or decoded
 * from an archive.
 */
using System;

using Foundation;
using AppKit;

using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("XmlAdvancedTabView")]
    public class XmlAdvancedTabView : BaseView
    {
        public XmlAdvancedTabView (IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public XmlAdvancedTabView (NSCoder coder) : base (coder)
        {
        }
    }
}
