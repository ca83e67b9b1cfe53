/*
 * A nib-backed view that hosts the connection events editor; ConnectionEventsViewController
 * supplies all of its behaviour.
 */
namespace Daldevel.RemoteDesktopManager
{
    using System;

    using AppKit;

    using Foundation;

    [Register("ConnectionEventsView")]
    public class ConnectionEventsView : Client.BaseView
    {
        #region Constructors

        public ConnectionEventsView(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ConnectionEventsView(NSCoder coder)
            : base(coder)
        {
        }

        #endregion

        /// <summary>
        /// No outlets are declared on this view, so there is nothing to release.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
        }
    }
}
