/*
 * Declares a nib-loadable view with no behaviour of its own: the handle constructor wraps an
 * existing native object, and the initWithCoder: export lets the nib loader build it from an
 * archive.
 */
using AppKit;
using Foundation;
using Client;
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("TemporaryAccessManagementView")]
    public class TemporaryAccessManagementView : BaseView
    {
        #region Constructors

        public TemporaryAccessManagementView(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public TemporaryAccessManagementView(NSCoder coder) : base(coder)
        {
        }

        #endregion
    }
}
