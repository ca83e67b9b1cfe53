/*
 * An empty AppKit view that is registered with the Objective-C runtime as BackupDataSourceView, so
 * that a nib can create it. Both constructors only forward to BaseView, and it has no outlets to
 * release.
 */
using System;

using Foundation;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using CoreData;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    [Register("BackupDataSourceView")]
    public class BackupDataSourceView : BaseView
    {
        #region Constructors


        /// <summary>
        /// The runtime uses this constructor when it wraps an existing native instance.
        /// </summary>
        public BackupDataSourceView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public BackupDataSourceView(NSCoder coder) : base(coder)
        {

        }
        #endregion

        void ReleaseDesignerOutlets()
        {
        }
    }
}
