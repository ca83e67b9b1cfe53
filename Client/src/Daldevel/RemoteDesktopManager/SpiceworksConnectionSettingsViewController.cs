/*
 * Edits the Spiceworks part of a connection in a macOS settings view. AwakeFromNib binds the
 * password field to ConnectionModel.Spiceworks and sets the radio buttons and link buttons from
 * the stored Mode. Clicking a radio button writes a new Mode from the button's Tag and redraws the
 * buttons through UpdateRadioStates, so Mode is the one state both paths read. The group and
 * device link buttons first check the host URL with CheckHost. They then open a picker sheet with
 * the typed host, username and password, and on OK copy the chosen names and ids into both the
 * text fields and the model.
 */
using System;
using AppKit;
using Foundation;
using Client;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The Register name must match the class name used in the nib, or the nib cannot create this
    /// controller.
    /// </summary>
    [EditorForTypeDescriptor(typeof(Business.SpiceworksConnectionTypeDescriptor))]
    [Register("SpiceworksConnectionSettingsViewController")]
    public class SpiceworksConnectionSettingsViewController : BaseSettingsViewController
    {
        public SpiceworksConnectionSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SpiceworksConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the nib named SpiceworksConnectionSettingsViewController from the main bundle for
        /// the given descriptor. The other two constructors are the ones the runtime uses when it
        /// creates the object from a native handle or an archive.
        /// </summary>
        public SpiceworksConnectionSettingsViewController(Daldevel.RemoteDesktopManager.Business.IConnectionTypeDescriptor descriptor) : base(descriptor, "SpiceworksConnectionSettingsViewController", NSBundle.MainBundle)
        {
        }

        public SpiceworksConnectionSettingsView View
        {
            // Casts the base view, so the nib's top view must be a
            // SpiceworksConnectionSettingsView or this getter throws InvalidCastException.
            get { return (SpiceworksConnectionSettingsView)base.View; }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            pvPassword.ShowOptionButton = true;
            pvPassword.ShowToggleButton = true;

            // Binds the field's stringValue to the model's password key, so typed text reaches
            // ConnectionModel.Spiceworks without a separate save step here; the empty dictionary
            // means no binding options.
            pvPassword.TextField.Bind(new NSString("stringValue"), ConnectionModel.Spiceworks, "password", new NSDictionary());

            // Sets the radio buttons and link buttons from the stored Mode when the view is first
            // loaded.
            UpdateRadioStates();
        }

        /// <summary>
        /// Turns exactly one radio button On to match Mode and enables only the link button that
        /// mode needs. Group enables butGroupLink, Device enables butDeviceLink, and Dashboard and
        /// HelpDesk enable neither. A Mode value not listed falls into the Dashboard case.
        /// </summary>
        private void UpdateRadioStates()
        {
            switch (ConnectionModel.Spiceworks.Mode)
            {
                case SpiceworksMode.Dashboard:
                default:
                    rbDashboard.State = NSCellStateValue.On;
                    rbGroup.State = NSCellStateValue.Off;
                    rbDevice.State = NSCellStateValue.Off;
                    rbHelpDesk.State = NSCellStateValue.Off;

                    butGroupLink.Enabled = false;
                    butDeviceLink.Enabled = false;
                    break;
                case SpiceworksMode.Group:
                    rbDashboard.State = NSCellStateValue.Off;
                    rbGroup.State = NSCellStateValue.On;
                    rbDevice.State = NSCellStateValue.Off;
                    rbHelpDesk.State = NSCellStateValue.Off;

                    butGroupLink.Enabled = true;
                    butDeviceLink.Enabled = false;
                    break;
                case SpiceworksMode.Device:
                    rbDashboard.State = NSCellStateValue.Off;
                    rbGroup.State = NSCellStateValue.Off;
                    rbDevice.State = NSCellStateValue.On;
                    rbHelpDesk.State = NSCellStateValue.Off;

                    butGroupLink.Enabled = false;
                    butDeviceLink.Enabled = true;
                    break;
                case SpiceworksMode.HelpDesk:
                    rbDashboard.State = NSCellStateValue.Off;
                    rbGroup.State = NSCellStateValue.Off;
                    rbDevice.State = NSCellStateValue.Off;
                    rbHelpDesk.State = NSCellStateValue.On;

                    butGroupLink.Enabled = false;
                    butDeviceLink.Enabled = false;
                    break;
            }
        }

        private bool CheckHost(ref string host)
        {
            if (txtHost.StringValue.ToLower().StartsWith("http://") || txtHost.StringValue.ToLower().StartsWith("https://"))
            {
                if (!txtHost.StringValue.EndsWith("/"))
                {
                    host = txtHost.StringValue + "/";
                }
                else
                {
                    host = txtHost.StringValue;
                }
                return true;
            }
            else
            {
                bool dialogresult = Kernel.UIService.ShowErrorMessage(Properties.MsgResources.TheHostRequiresAValidHttpOrHttpsUrl);
                return false;
            }
        }

        [Outlet]
        private NSButton butDeviceLink { get; set; }

        [Outlet]
        private NSButton butGroupLink { get; set; }

        [Outlet]
        private RDMPasswordView pvPassword { get; set; }

        [Outlet]
        private NSButton rbDashboard { get; set; }

        [Outlet]
        private NSButton rbDevice { get; set; }

        [Outlet]
        private NSButton rbGroup { get; set; }

        [Outlet]
        private NSButton rbHelpDesk { get; set; }

        [Outlet]
        private NSTextField txtDevice { get; set; }

        [Outlet]
        private NSTextField txtGroup { get; set; }

        [Outlet]
        private NSTextField txtHost { get; set; }

        [Outlet]
        private NSTextField txtUsername { get; set; }

        [Action("butDeviceLink_Click:")]
        private void butDeviceLink_Click(NSObject sender)
        {
            // CheckHost replaces this value with the slash-terminated host, so the picker never
            // gets the raw text.
            string host = txtHost.StringValue;

            if (!CheckHost(ref host))
                return;

            string username = txtUsername.StringValue;
            string password = pvPassword.TextField.StringValue;

            var view = new SpiceworksSelectDeviceViewController(host, username, password);

            // The sheet result decides everything: only OK changes the fields and the model, so
            // cancelling keeps the saved device and group.
            var dr = DialogHelper.RunSheetForController(view);
            if (dr == System.Windows.Forms.DialogResult.OK)
            {
                var choice = view.SelectedObject;

                txtDevice.StringValue = choice;
                // A device is stored together with the group it was picked from, so GroupName and
                // GroupId are overwritten too, and txtGroup shows that group.
                txtGroup.StringValue = view.SelectedGroup.Name;
                ConnectionModel.Spiceworks.GroupName = view.SelectedGroup.Name;
                ConnectionModel.Spiceworks.GroupId = view.SelectedGroup.Id;
                ConnectionModel.Spiceworks.DeviceName = choice;
                // The device name comes from SelectedObject, while its id comes from
                // SelectedDevice.
                ConnectionModel.Spiceworks.DeviceId = view.SelectedDevice.Id;
            }
        }

        [Action("butGroupLink_Click:")]
        private void butGroupLink_Click(NSObject sender)
        {
            string host = txtHost.StringValue;

            if (!CheckHost(ref host))
                return;

            string username = txtUsername.StringValue;
            string password = pvPassword.TextField.StringValue;

            var view = new SpiceworksSelectGroupController(host, username, password);

            // As with devices, only an OK result writes the choice back.
            var dr = DialogHelper.RunSheetForController(view);
            if (dr == System.Windows.Forms.DialogResult.OK)
            {
                var choice = view.SelectedObject;

                txtGroup.StringValue = choice;
                ConnectionModel.Spiceworks.GroupName = choice;
                // Only the group fields change here, so a previously stored device name and id are
                // kept.
                ConnectionModel.Spiceworks.GroupId = view.SelectedGroup.Id;
            }
        }

        [Action("rbType_Click:")]
        private void rbType_Click(NSObject sender)
        {
            // Each radio button's Tag in the nib picks the mode: 0 is Dashboard, 1 Group, 2 Device
            // and 3 HelpDesk; any other tag falls back to Dashboard.
            long tag = ((NSButton)sender).Tag;

            switch (tag)
            {
                case 0:
                default:
                    ConnectionModel.Spiceworks.Mode = SpiceworksMode.Dashboard;
                    break;
                case 1:
                    ConnectionModel.Spiceworks.Mode = SpiceworksMode.Group;
                    break;
                case 2:
                    ConnectionModel.Spiceworks.Mode = SpiceworksMode.Device;
                    break;
                case 3:
                    ConnectionModel.Spiceworks.Mode = SpiceworksMode.HelpDesk;
                    break;
            }

            // Redraws so the other radio buttons turn Off and the link buttons match the new mode.
            UpdateRadioStates();
        }

        /// <summary>
        /// Disposes each outlet's managed wrapper and sets it to null. The null checks let this run
        /// when an outlet was never connected or was already released.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (butDeviceLink != null)
            {
                butDeviceLink.Dispose();
                butDeviceLink = null;
            }

            if (butGroupLink != null)
            {
                butGroupLink.Dispose();
                butGroupLink = null;
            }

            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }

            if (rbDashboard != null)
            {
                rbDashboard.Dispose();
                rbDashboard = null;
            }

            if (rbDevice != null)
            {
                rbDevice.Dispose();
                rbDevice = null;
            }

            if (rbGroup != null)
            {
                rbGroup.Dispose();
                rbGroup = null;
            }

            if (rbHelpDesk != null)
            {
                rbHelpDesk.Dispose();
                rbHelpDesk = null;
            }

            if (txtDevice != null)
            {
                txtDevice.Dispose();
                txtDevice = null;
            }

            if (txtGroup != null)
            {
                txtGroup.Dispose();
                txtGroup = null;
            }

            if (txtHost != null)
            {
                txtHost.Dispose();
                txtHost = null;
            }

            if (txtUsername != null)
            {
                txtUsername.Dispose();
                txtUsername = null;
            }
        }
    }
}
