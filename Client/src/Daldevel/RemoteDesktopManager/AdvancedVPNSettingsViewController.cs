/*
 * A VPN settings panel, loaded from the main bundle under its own class name, that holds the
 * existing-session wait time and close-after time. Its save step copies those two values from the
 * bound model's underlying connection onto the connection being saved; it is embedded as the
 * advanced tab by the custom and existing-session VPN editors.
 */
namespace Daldevel.RemoteDesktopManager
{
    using Business;
    using Foundation;
    using System;

    public partial class AdvancedVPNSettingsViewController : VPNSettingsViewController
    {
        public AdvancedVPNSettingsViewController(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public AdvancedVPNSettingsViewController(NSCoder coder)
            : base(coder)
        {
        }

        /// <summary>
        /// Both code-built constructors pass the class name as the nib name, so the matching nib in
        /// the main bundle supplies the view.
        /// </summary>
        public AdvancedVPNSettingsViewController(IConnectionTypeDescriptor descriptor) :
            base(descriptor, $"{nameof(AdvancedVPNSettingsViewController)}", NSBundle.MainBundle)
        {
        }

        public AdvancedVPNSettingsViewController(Managers.ConnectionEngine engine, IConnectionTypeDescriptor descriptor) :
            base(engine, descriptor, $"{nameof(AdvancedVPNSettingsViewController)}", NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// Reads from ConnectionModel.Connection.VPN, the wrapped connection, rather than a
        /// model-level VPN object.
        /// </summary>
        public override void SaveConnectionFromControls(Connection connection)
        {
            connection.VPN.ExistingSessionWaitTime = this.ConnectionModel.Connection.VPN.ExistingSessionWaitTime;
            connection.VPN.CloseConnectionAfterTime = this.ConnectionModel.Connection.VPN.CloseConnectionAfterTime;
        }

        public override void SetToDefault()
        {
        }
    }
}
