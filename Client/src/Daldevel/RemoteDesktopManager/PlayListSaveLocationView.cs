/*
 * Declares the native view class for the playlist save location screen, giving AppKit the handle
 * and NSCoder constructors it uses to recreate the view; it keeps no outlets to release.
 */
using System;

using Foundation;
using AppKit;

using Client;
using Client.Controls;

using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("PlayListSaveLocationView")]
    public class PlayListSaveLocationView : BaseView
    {
        #region Constructors

        public PlayListSaveLocationView (IntPtr handle) : base (handle) { }

        [Export("initWithCoder:")]
        public PlayListSaveLocationView(NSCoder coder) : base(coder)
        {
        }


        #endregion

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
