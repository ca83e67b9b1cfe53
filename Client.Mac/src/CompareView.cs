/*
 * Registers an empty nib-backed view for the compare dialog, with only the handle and coder
 * constructors used for native creation and nib loading, and no outlets to release.
 */
using System;
using Core.Enums;
using Core.Graphics;
using Client;
using Foundation;
using SharpGL;
using Core.Events;
using AppKit;
using Daldevel.Utils.Mac;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using CoreGraphics;
using Daldevel.Resources;

namespace Daldevel.RemoteDesktopManager
{
    [Register("CompareView")]
    public class CompareView : BaseView
    {
        public CompareView(IntPtr handle) : base(handle)
        { }

        [Export("initWithCoder:")]
        public CompareView(NSCoder coder) : base(coder)
        { }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
