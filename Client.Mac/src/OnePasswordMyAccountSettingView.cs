/*
 * Lets AppKit create this view either by wrapping an existing native object or by decoding it from
 * a nib, passing both paths straight to BaseView.
 */
using System;

using AppKit;
using Client;
using CloudConnectors;

using Daldevel.RemoteDesktopManager.Business;

using DaldevelOnePassword;

using Foundation;
using RemoteDesktopManager.Presenter;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;


namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// View class registered for the nib; it adds no behavior to BaseView.
    /// </summary>
    [Register("OnePasswordMyAccountSettingView")]
    public class OnePasswordMyAccountSettingView : BaseView
    {
        /// <summary>
        /// Called when the runtime wraps an existing native object.
        /// </summary>
        public OnePasswordMyAccountSettingView(IntPtr handle) : base(handle) { }

        /// <summary>
        /// The export name lets nib decoding reach this constructor.
        /// </summary>
        [Export("initWithCoder:")]
        public OnePasswordMyAccountSettingView(NSCoder coder) : base(coder) { }
    }
}
