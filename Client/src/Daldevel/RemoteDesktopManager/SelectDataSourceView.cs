/*
 * An empty AppKit view registered as SelectDataSourceView for nib loading. Its constructors only
 * forward to BaseView.
 */
using AppKit;
using Client;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectDataSourceView")]
    public class SelectDataSourceView : BaseView
    {
        #region Constructors


        public SelectDataSourceView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectDataSourceView(NSCoder coder) : base(coder)
        {

        }
        #endregion

        void ReleaseDesignerOutlets()
        {
        }
    }
}
