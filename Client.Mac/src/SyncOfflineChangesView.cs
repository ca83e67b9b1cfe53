/*
 * Registers an empty nib-backed view for syncing offline changes, with only the handle and coder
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

namespace Daldevel.RemoteDesktopManager
{
    [Register("SyncOfflineChangesView")]
    public class SyncOfflineChangesView : BaseView
    {
        public SyncOfflineChangesView(IntPtr handle) : base(handle)
        { }

        [Export("initWithCoder:")]
        public SyncOfflineChangesView(NSCoder coder) : base(coder)
        { }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
