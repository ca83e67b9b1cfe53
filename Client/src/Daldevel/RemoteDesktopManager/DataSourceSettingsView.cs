/*
 * Registers the view with the Objective-C runtime as DataSourceSettingsView, so nib files can
 * create it. It adds no behaviour to BaseView.
 */
using System;
using System.Web;
using AppKit;
using Foundation;
using CoreGraphics;
using ObjCRuntime;
using Client;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.General;

using Daldevel.RemoteDesktopManager.Presentation;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DataSourceSettingsView")]
    public partial class DataSourceSettingsView : BaseView
    {
        public DataSourceSettingsView (IntPtr handle) : base (handle)
        {
        }
        /// <summary>
        /// Called when the view is unarchived from a nib; the coder is passed on to BaseView.
        /// </summary>
        [Export ("initWithCoder:")]
        public DataSourceSettingsView (NSCoder coder) : base (coder)
        {
        }
    }
}
