/*
 * Empty AppKit view for the contact dashboard; its two constructors, from a handle or from a XIB
 * coder, pass straight through to RDMBaseView.
 */
using System;
using Client.Controls;
using Client;
using Daldevel.RemoteDesktopManager.Properties;
using System.Linq;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    public partial class DashboardContactView : RDMBaseView
    {
        public DashboardContactView(IntPtr handle) : base(handle)
        {
        }

        #region Constructors

        // Called when created directly from a XIB file
        [Foundation.Export("initWithCoder:")]
        public DashboardContactView(Foundation.NSCoder coder) : base(coder)
        {
        }



        #endregion
    }
}
