/*
 * Designer-backed native view for the offline cache diagnostic screen. Interface Builder fills its
 * two outlets, a header and a scrolling output area, and ReleaseDesignerOutlets disposes them.
 */
using System;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using Client;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DiagnoseMCDFOfflineCacheView")]
    public class DiagnoseMCDFOfflineCacheView : BaseView
    {
        /// <summary>
        /// Called by the runtime when it wraps an existing native instance.
        /// </summary>
        public DiagnoseMCDFOfflineCacheView(IntPtr handle) : base(handle) { }

        /// <summary>
        /// Used when the view is unarchived from a nib or storyboard.
        /// </summary>
        [Export("initWithCoder:")]
        public DiagnoseMCDFOfflineCacheView(NSCoder coder) : base(coder)
        {
        }

        #region Outlets

        [Outlet]
        private HeaderView hvHeader { get; set; }

        [Outlet]
        private NSScrollView svOutput { get; set; }

        #endregion

        /// <summary>
        /// Disposes and nulls each outlet only if it is set, so a second call does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (hvHeader != null)
            {
                hvHeader.Dispose();
                hvHeader = null;
            }
            if (svOutput != null)
            {
                svOutput.Dispose();
                svOutput = null;
            }
        }
    }
}
