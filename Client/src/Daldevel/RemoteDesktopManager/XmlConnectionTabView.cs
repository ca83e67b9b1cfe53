/*
 * Registers XmlConnectionTabView as a BaseView that can be built from a native handle or decoded
 * from an archive.
 */
using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("XmlConnectionTabView")]
    public class XmlConnectionTabView : BaseView
    {
        public XmlConnectionTabView (IntPtr handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public XmlConnectionTabView (NSCoder coder) : base (coder)
        {
        }

        void UpdateView()
        {
        }
    }
}
