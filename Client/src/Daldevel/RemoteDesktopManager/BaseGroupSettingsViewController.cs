/*
 * Abstract settings view controller, registered with the Objective-C runtime by name, that adds
 * nothing to BaseSettingsViewController; each of its three constructors passes its arguments
 * straight to the base.
 */
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    [Register("BaseGroupSettingsViewController")]
    public abstract class BaseGroupSettingsViewController : BaseSettingsViewController
    {

        #region Constructors

        public BaseGroupSettingsViewController(IntPtr handle) : base(handle)
        {}

        /// <summary>
        /// Export binds this constructor to initWithCoder:, which runs when the controller is
        /// loaded from an archived nib.
        /// </summary>
        [Export("initWithCoder:")]
        public BaseGroupSettingsViewController(NSCoder coder) : base(coder)
        {}

        public BaseGroupSettingsViewController(IConnectionTypeDescriptor descriptor, string nibName, NSBundle bundle) : base(descriptor, nibName, bundle)
        {}

        #endregion
    }
}
