/*
 * Edits a BeyondTrust Password Safe console connection on macOS. It turns on the reveal and option
 * buttons of two password views and binds their text to the Password and APIKey values of the
 * connection model's BeyondTrust settings. It keeps no account or system lists and adds no
 * observers or validation of its own.
 */
using Client;
using Client.Scaffolds;
using Client.ViewControllers;
using Daldevel.RemoteDesktopManager.Business;
using System;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Managers;
using SettingsView = Daldevel.RemoteDesktopManager.BeyondTrustPasswordSafeConsoleConnectionSettingsView;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(BeyondTrustPasswordSafeConsoleConnectionTypeDescriptor))]
    [Register("BeyondTrustPasswordSafeConsoleConnectionSettingsViewController")]
    public partial class BeyondTrustPasswordSafeConsoleConnectionSettingsViewController : BaseSettingsViewController
    {
        public BeyondTrustPasswordSafeConsoleConnectionSettingsViewController(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public BeyondTrustPasswordSafeConsoleConnectionSettingsViewController(NSCoder coder) : base(coder) { }

        /// <summary>
        /// Loads the nib named after this class from the main bundle; nameof keeps that name in
        /// step with the class name.
        /// </summary>
        public BeyondTrustPasswordSafeConsoleConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, nameof(BeyondTrustPasswordSafeConsoleConnectionSettingsViewController), NSBundle.MainBundle) { }

        [Outlet]
        Client.Controls.RDMPasswordView pvAPIKey { get; set; }

        [Outlet]
        Client.Controls.RDMPasswordView pvPassword { get; set; }

        /// <summary>
        /// Disposes each outlet and sets it to null, so a second call skips it.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }

            if (pvAPIKey != null)
            {
                pvAPIKey.Dispose();
                pvAPIKey = null;
            }
        }

        public new SettingsView View
        {
            get { return (SettingsView)base.View; }
        }

        /// <summary>
        /// Outlets are connected only once the nib has loaded, so the views are set up here rather
        /// than in a constructor.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            pvPassword.ShowToggleButton = true;
            pvPassword.ShowOptionButton = true;

            pvAPIKey.ShowToggleButton = true;
            pvAPIKey.ShowOptionButton = true;

            // These bindings keep the text fields and the model in step, so this controller copies
            // no values itself.
            pvPassword.TextField.Bind(@"value", ConnectionModel.BeyondTrust, "Password", null);
            pvAPIKey.TextField.Bind(@"value", ConnectionModel.BeyondTrust, "APIKey", null);
        }
    }

    /// <summary>
    /// View class registered under this name so the nib can create it; it holds no state of its
    /// own.
    /// </summary>
    [Register("BeyondTrustPasswordSafeConsoleConnectionSettingsView")]
    public class BeyondTrustPasswordSafeConsoleConnectionSettingsView : BaseView
    {
        public BeyondTrustPasswordSafeConsoleConnectionSettingsView(IntPtr handle) : base (handle) { }

        [Export("initWithCoder:")]
        public BeyondTrustPasswordSafeConsoleConnectionSettingsView(NSCoder coder) : base(coder) { }

        void ReleaseDesignerOutlets()
        {
        }
    }


}
