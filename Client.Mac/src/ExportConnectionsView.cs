/*
 * Defines a nib-registered export connections view that adds no behaviour of its own and only
 * forwards the handle and coder constructors to BaseView.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ExportConnectionsView")]
    public class ExportConnectionsView : BaseView
    {
        #region Constructors

        public ExportConnectionsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ExportConnectionsView(NSCoder coder) : base(coder)
        {
        }

        #endregion
    }

}
