using System;
using Core.Graphics;
using Client;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using CoreGraphics;
using Daldevel.Resources;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Content view for the comparison dialog; it adds no behaviour of its own.
    /// </summary>
    [Register("CompareView")]
    public class CompareView : BaseView
    {
        public CompareView(IntPtr handle) : base(handle)
        { }

        [Export("initWithCoder:")]
        public CompareView(NSCoder coder) : base(coder)
        { }

        /// <summary>
        /// Nothing to release, since the view declares no outlets.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
        }
    }
}
