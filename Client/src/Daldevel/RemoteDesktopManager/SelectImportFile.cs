/*
 * Custom AppKit view registered as SelectImportFile; its two constructors let it be created from a
 * native handle or decoded from a nib, adding no behavior.
 */
using System;

using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Client;
using Client.Controls;
using Daldevel.UIGrid;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectImportFile")]
    public class SelectImportFile : BaseView
    {
        public SelectImportFile(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectImportFile(NSCoder coder) : base(coder)
        {
        }
        
    }
}
