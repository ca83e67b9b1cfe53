/*
 * Native view class registered with the Objective-C runtime so the backup data source nib can
 * create it; both constructors only forward the native handle or archived coder to BaseView.
 */
using System;
namespace Daldevel.RemoteDesktopManager
{
    using Daldevel.RemoteDesktopManager.Managers;
    using Foundation;
    using AppKit;
    using Client;
using Daldevel.RemoteDesktopManager.Data.Models;
    using Daldevel.RemoteDesktopManager.Properties;
using Core.Forms;
    using Core;
    using Newtonsoft.Json;

    [Register ("RDMOSelectBackupDataSourceView")]
    public class RDMOSelectBackupDataSourceView : BaseView
    {
        public RDMOSelectBackupDataSourceView (IntPtr handle) : base (handle) { }

        [Export ("initWithCoder:")]
        public RDMOSelectBackupDataSourceView(NSCoder coder) : base(coder)
        {
        }
    }
}
