/*
 * Backs the registered SelectComputerView class with a BaseView subclass, providing the handle and
 * coder constructors the runtime calls to create it.
 */
using Foundation;
using System;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("SelectComputerView")]
    public class SelectComputerView : BaseView
    {
        public SelectComputerView (IntPtr handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectComputerView(NSCoder coder)
            : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
