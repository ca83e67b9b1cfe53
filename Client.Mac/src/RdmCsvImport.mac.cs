/*
 * Registers a BaseView subclass with the Objective-C runtime as ImportGenericCsvView, so an
 * archived interface can create it by that name; both constructors just pass their argument to the
 * base class.
 */
using Foundation;
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.UIGrid;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Imports;
using Daldevel.RemoteDesktopManager.Properties;
using AppKit;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ImportGenericCsvView")]
    public class ImportGenericCsvView : BaseView
    {
        #region Constructors

        public ImportGenericCsvView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ImportGenericCsvView(NSCoder coder) : base(coder)
        {
        }

        #endregion
    }
}
